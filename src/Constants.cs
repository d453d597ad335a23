/*
 * Holds the shared string constants used by the file operations code: file dialog filters, header
 * field labels, metadata key names and the list of supported extensions. Each filter string
 * alternates a description and its pattern, separated by '|', and a segment holding several
 * patterns separates them with ';'. The supported extension list is filled in by the static
 * constructor rather than inline.
 */
using System;
using System.IO;

namespace Keysight.Wfe.FileOperations
{
    public class Constants
    {
        /// <summary>
        /// The full open filter covers waveform, sequence and workspace files. All Files comes
        /// first, followed by a combined waveform entry at the end.
        /// </summary>
        public const string OPEN_FILE_FORMATS = "All Files(*.*)|*.*|IntuiLink Waveform(*.wvf)|*.wvf|3352X Series Arb(*.arb)|*.arb|3352X Series BinaryArb(*.barb)|*.barb|3362X Series Arb(*.arb)|*.arb|3362X Series BinaryArb(*.barb)|*.barb|Sequence(*.seq)|*.seq|Sequence(*.dseq)|*.dseq|Workspace(*.wsp)|*.wsp|All Waveform Files(*.wvf; *.arb; *.barb)|*.wvf;*.arb;*.barb";
        /// <summary>
        /// Same entries as the full open filter, minus the two sequence entries and the workspace
        /// entry.
        /// </summary>
        public const string OPEN_FILE_FORMATS_FREE = "All Files(*.*)|*.*|IntuiLink Waveform(*.wvf)|*.wvf|3352X Series Arb(*.arb)|*.arb|3352X Series BinaryArb(*.barb)|*.barb|3362X Series Arb(*.arb)|*.arb|3362X Series BinaryArb(*.barb)|*.barb|All Waveform Files(*.wvf; *.arb; *.barb)|*.wvf;*.arb;*.barb";

        /// <summary>
        /// This filter and the next have the same patterns and differ only in the series named in
        /// the arb and barb descriptions.
        /// </summary>
        public const string SAVE_FILE_FORMATS_GARFIELD = "IntuiLink Waveform(*.wvf)|*.wvf|3352X Series Arb(*.arb)|*.arb|3352X Series BinaryArb(*.barb)|*.barb";
        public const string SAVE_FILE_FORMATS_ARLENE = "IntuiLink Waveform(*.wvf)|*.wvf|3362X Series Arb(*.arb)|*.arb|3362X Series BinaryArb(*.barb)|*.barb";
        public const string SAVE_FILE_FORMATS_WVF = "IntuiLink Waveform(*.wvf)|*.wvf";
        /// <summary>
        /// Identical in content to SAVE_FILE_FORMATS_WVF, so dual-channel saves offer only the wvf
        /// format.
        /// </summary>
        public const string SAVE_FILE_FORMATS_DUAL_CHANNEL_GARFIELD = "IntuiLink Waveform(*.wvf)|*.wvf";


        public const string OPEN_SEQUENCE_FILE_FORMATS = "All Sequence Waveform Files(*.wvf; *.arb; *.barb)|*.wvf;*.arb;*.barb|IntuiLink Waveform(*.wvf)|*.wvf|3352X Series Arb(*.arb)|*.arb|3352X Series BinaryArb(*.barb)|*.barb";
        public const string SAVE_SEQUENCE_FILE_FORMATS = "Sequence(*.seq)|*.seq";
        public const string SAVE_DSEQUENCE_FILE_FORMATS = "Sequence(*.dseq)|*.dseq";

        /// <summary>
        /// Header field labels. DATA is the only one that ends with a colon.
        /// </summary>
        public const string FILE_FORMAT = "File Format";
        public const string CHECKSUM = "Checksum";
        public const string CHANNEL_COUNT = "Channel Count";
        public const string COLUMN_CHAR = "Column Char";
        public const string SAMPLE_RATE = "Sample Rate";
        public const string HIGH_LEVEL = "High Level";
        public const string LOW_LEVEL = "Low Level";
        public const string DATA_TYPE = "Data Type";
        public const string FILTER = "Filter";
        public const string THUMBNAIL_POINTS = "Thumbnail Points";
        public const string ARB_DATA_POINTS = "Data Points";
        public const string DATA = "Data:";

        public const string STR_ROOT = "Root";
        public const string STR_VERSION = "Version";
        public const string STR_SAMPLE_RATE = "SampleRate";
        public const string STR_INSTRUMENT_NAME = "Instrument";

        /// <summary>
        /// Starts null and is assigned in the static constructor, which runs before any static
        /// member of Constants is first accessed, so readers see the filled array.
        /// </summary>
        public static readonly string[] SUPPORTED_FILE_FORMATS = null;


        /// <summary>
        /// Not const or readonly, so any code can reassign it. Because it starts with a backslash,
        /// concatenating it onto a directory path gives a subfolder, while Path.Combine would treat
        /// it as rooted.
        /// </summary>
        public static string TEMP_DIR_NAME = "\\#temp123";

        static Constants()
        {
            // Extensions are lowercase and include the leading dot.
            SUPPORTED_FILE_FORMATS = new string[] { ".wvf", ".arb", ".barb", ".seq", ".dseq", ".wsp" };
        }
    }
}
