/*
 * Reads and writes waveform description files that list signal segments per output channel, in a
 * comma-separated text layout (version 1.00.00) and an XML layout (versions 2.00.00 and 2.01.00).
 * Every public read path goes through ReadSegmentsList, which sniffs the version, rejects files
 * newer than the writer's version, hands off to the matching parser and then refreshes the channel
 * and sample counts in MetaData. Two private fields steer the parsers and are set by the public
 * entry points just before that call: _ReadSegmentData decides whether arbitrary-sample data is
 * decoded, and _mapCh2DataArray, when set, makes each segment render its samples straight into
 * caller-supplied arrays at a running offset. Version 2.00.00 files are scanned for commas in
 * numeric fields first, which can switch the parsing culture for the rest of the instance's life.
 * WriteSegments always emits the latest XML layout with invariant-culture numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Keysight.Wfe.WaveformLibrary;
using System.Xml;
using System.Globalization;
using Keysight.Wfe.Common;
using Keysight.Wfe.Diagnostic;
using Keysight.Wfe.Resources;

namespace Keysight.Wfe.FileOperations
{

    /// <summary>
    /// Each instance is bound to one file path and keeps its MetaData dictionary and parsing
    /// culture across calls, so values from one read remain visible to the next read or write on
    /// the same object.
    /// </summary>
    internal class WVF_File : IWVF_File, IData_File, IFile
    {

        /// <summary>
        /// Written by WriteSegments and used by ReadSegmentsList as the highest version it accepts;
        /// GetFileVersionValue turns it into 2.01.
        /// </summary>
        string WVF_FILE_VERSION_LATEST = "2.01.00";//Latest file version
        string WVF_FILE_VERSION_02_00_00 = "2.00.00";
        string WVF_OLD_FILE_VERSION_01_00_00 = "1.00.00";
        /// <summary>
        /// Element and attribute names shared by the XML parser, the comma scanner and the writer;
        /// a value written under one name is only read back if the parser uses the same constant,
        /// so renaming any of them makes existing files unreadable.
        /// </summary>
        string STR_CHANNEL = "Channel";
        string STR_NAME = "Name";
        string STR_SEGMENT = "Segment";
        string STR_TOTAL_SAMPLES = "TotalSamples";
        string STR_AMPLITUDE = "Amplitude";
        string STR_OFFSET = "Offset";
        string STR_CYCLES = "Cycles";
        string STR_PHASE = "Phase";
        string STR_SYMMETRY = "Symmetry";
        string STR_DUTY_CYCLE = "DutyCycle";
        string STR_RISE_SAMPLES = "RiseSamples";
        string STR_FALL_SAMPLES = "FallSamples";
        string STR_RISE_TRANSITION_TYPE = "RiseTransitionType";
        string STR_FALL_TRANSITION_TYPE = "FallTransitionType";
        string STR_PULSE_WIDTH = "PulseWidth";
        string STR_DAMP_FACTOR = "DampFactor";
        string STR_DECAY_CONSTANT = "DecayConstant";
        string STR_ZERO_CROSSING = "ZeroCrossing";
        string STR_START_FREQUENCY = "StartFrequency";
        string STR_END_FREQUENCY = "EndFrequency";
        string STR_SWEEP_TYPE = "SweepType";
        string STR_RISE_DAMP = "RiseDamp";
        string STR_FALL_DAMP = "FallDamp";
        string STR_SURGE_FACTOR = "SurgeFactor";
        string STR_CREST_FACTOR = "CrestFactor";
        string STR_FULL_WIDTH = "FullWidth";
        string STR_CENTER_FREQUENCY = "CenterFrequency";
        string STR_NO_OF_TONES = "NoOfTones";
        string STR_TONE_PHASE = "TonePhase";
        string STR_TONE_PHASE_TYPE = "TonePhaseType";
        string STR_TONE_SPACING = "ToneSpacing";
        string STR_NODE_LENGTH = "NodeLength";
        string STR_TONE_NUMBER = "ToneNumber";
        string STR_TONE_FREQ = "ToneFreq";
        string STR_TONENODE_PHASE = "ToneNodePhase";
        string STR_TONE_ONOFF = "ToneOnOff";
        string STR_MULTITONENODE = "MultiToneNode";
        string STR_HALF_WIDTH = "HalfWidth";
        string STR_STEP_COUNT = "StepCount";
        string STR_HOLD_SAMPLES = "HoldSamples";
        string STR_DELAY_SAMPLES = "DelaySamples";
        string STR_USER_DATA = "UserData";

        /// <summary>
        /// Lower and upper cut-off passed to nearly every segment constructor; the base64
        /// arbitrary-data path passes the same numbers as literals.
        /// </summary>
        const int _minCutOff = -30;
        const int _maxCutOff = +30;
        /// <summary>
        /// When false, arbitrary-sample data is not decoded and such segments are built only as an
        /// index range sized from the file. ReadMetaData and ReadSegmentsDescription clear it
        /// around their call to ReadSegmentsList and set it back to true once that call returns.
        /// </summary>
        private bool _ReadSegmentData;
        private string _fileName;
        /// <summary>
        /// Non-null only while LoadSegmentData runs; maps each channel to the array its segments
        /// are rendered into, at an offset that grows by each segment's sample count.
        /// </summary>
        private IDictionary<enumChannelID, SubArray<float>> _mapCh2DataArray = null;
        /// <summary>
        /// Filled by the parsers (sampling rate, instrument) and by UpdateMetaData (channel and
        /// point counts); WriteSegments reads the instrument as a string and the sampling rate as a
        /// boxed double, so both must be present with those types before writing.
        /// </summary>
        private IDictionary<enumMetaDataParams, Object> _metaData;
        /// <summary>
        /// Invariant by default; UpdateCultureForReading may replace it for 2.00.00 files, and
        /// nothing here sets it back, so later reads on the same instance keep the replaced
        /// culture.
        /// </summary>
        CultureInfo _cultureToUse = CultureInfo.InvariantCulture;

        /// <summary>
        /// Touches no file; MetaData starts empty, so a caller that writes without reading first
        /// must supply the instrument name and sampling rate itself.
        /// </summary>
        public WVF_File(string strfilePath)
        {
            _ReadSegmentData = true;
            _mapCh2DataArray = null;
            FileName = strfilePath;
            MetaData = new Dictionary<enumMetaDataParams, Object>();
        }

        /// <summary>
        /// Called after every parse. The channel count is the number of keys; the point count sums
        /// only the Channel1 segments, so a file without Channel1 throws KeyNotFoundException here.
        /// Example: Channel1 segments of 1000 and 500 samples give 1500.
        /// </summary>
        private void UpdateMetaData(IDictionary<enumChannelID, IList<ISegment>> oDictionary)
        {
            //Hard cord few values as of now
            MetaData[enumMetaDataParams.eChannelcount] = oDictionary.Keys.Count;
            int pos = 0;
            foreach (ISegment s in oDictionary[enumChannelID.Channel1])
            {
                // checked makes a total above int.MaxValue throw OverflowException instead of
                // wrapping to a negative count, which would later become a negative array length.
                pos = checked(pos + s.DataSamplesCount);
            }
            MetaData[enumMetaDataParams.eDataPointCount] = pos;
            // A name read from the file is kept; the literal default is used only when the file
            // carried no Instrument element, as with every 1.00.00 file.
            if (!MetaData.ContainsKey(enumMetaDataParams.eInstrumentName))
            {
                MetaData[enumMetaDataParams.eInstrumentName] = "33220A";
            }
        }

        /// <summary>
        /// Detects the layout in two passes: if the first text line equals "1.00.00" exactly
        /// (surrounding spaces make it fail), it is the text layout; otherwise the file is reopened
        /// as XML and the content of the first Version element is returned. A non-XML file that is
        /// not 1.00.00 makes the XML reader throw, and XML with no Version element ends in the
        /// exception below.
        /// </summary>
        private string GetFileVersion()
        {
            using (FileStream fReadFile = new FileStream(FileName, FileMode.Open, FileAccess.Read))
            using (StreamReader sReadFile = new StreamReader(fReadFile))
            {
                char[] sep = { ',' };

                string sReadLine = sReadFile.ReadLine();
                // The text streams are closed before the XML reader opens the same file a second
                // time.
                sReadFile.Close();
                fReadFile.Close();
                if (sReadLine == WVF_OLD_FILE_VERSION_01_00_00)
                {
                    return WVF_OLD_FILE_VERSION_01_00_00;
                }
                using (XmlTextReader reader = new XmlTextReader(this.FileName))
                {
                    // DTD declarations are skipped rather than processed, so a document type
                    // section neither expands entities nor stops the scan.
                    reader.DtdProcessing = DtdProcessing.Ignore;

                    while (reader.Read())
                    {
                        XmlNodeType nType = reader.NodeType;
                        // Only element nodes can carry the version; declarations, whitespace and
                        // text are passed over.
                        if (nType != XmlNodeType.Element)
                            continue;
                        if (reader.Name.Equals("Version"))
                        {
                            return reader.ReadElementContentAsString();
                        }
                    }
                }
            }
            // Reached only when the XML was read to its end without a Version element.
            throw new Exception("File version conflict");
        }

        /// <summary>
        /// Drops everything from the last dot and parses the rest with the invariant culture:
        /// "2.01.00" becomes "2.01" and 2.01f, "1.00.00" becomes 1.0f. The last component never
        /// affects the value, and a string with no dot makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private float GetFileVersionValue(string strVersion)
        {
            return float.Parse(strVersion.Substring(0, strVersion.LastIndexOf('.')), System.Globalization.CultureInfo.InvariantCulture);
        }

        private float GetLatestFileVersionValue()
        {
            return GetFileVersionValue(WVF_FILE_VERSION_LATEST);
        }

        /// <summary>
        /// Text layout: line one is the version, line two a channel header, then one line per
        /// segment of the form Prefix.TypeName,samples,amplitude,offset,cycles,phase[,extra]; an
        /// arbitrary segment is followed by a line of comma-separated integers. All segments go to
        /// Channel1 and the sampling rate is fixed at 1000.
        /// </summary>
        private IDictionary<enumChannelID, IList<ISegment>> ReadFileVersion_WVF_OLD_FILE_VERSION_01_00_00()
        {
            IDictionary<enumChannelID, IList<ISegment>> oSegmentsListDictionary = new Dictionary<enumChannelID, IList<ISegment>>();
            // Running sample offset into the Channel1 render array; every segment advances it by
            // its own length so segments land back to back.
            int startIndex = 0;
            using (FileStream fReadFile = new FileStream(FileName, FileMode.Open, FileAccess.Read))
            using (StreamReader sReadFile = new StreamReader(fReadFile))
            {
                char[] sep = { ',' };

                //file version
                string sReadLine = sReadFile.ReadLine();

                //Should be version number
                if (!sReadLine.Equals(WVF_OLD_FILE_VERSION_01_00_00))
                {
                    throw new Exception("File version conflict error reading  version " + WVF_OLD_FILE_VERSION_01_00_00 + " file");
                }
                else MetaData[enumMetaDataParams.eSamplingRate] = 1000d; //Harcord for old version

                //Read channel
                sReadLine = sReadFile.ReadLine();
                string[] lines = sReadLine.Split(sep[0]);
                IList<ISegment> oSegments = new List<ISegment>();
                // The loop body runs before the end-of-stream test, so at least one segment line
                // must follow the header; with none, ReadLine returns null and Split throws
                // NullReferenceException.
                do
                {
                    sReadLine = sReadFile.ReadLine();
                    lines = sReadLine.Split(sep[0]);
                    string[] splitSegment = lines[0].Split(new char[] { '.' });
                    ISegment oNewSegment = null;
                    // The type is the text after the first dot of the first field, so
                    // "A.SineSegment" selects SineSegment; a field without a dot throws
                    // IndexOutOfRangeException and an unknown name makes Enum.Parse throw
                    // ArgumentException.
                    enumOldSegments oSegmentType = (enumOldSegments)Enum.Parse(typeof(enumOldSegments), splitSegment[1]);
                    // The second field is the segment length in samples; it is parsed before the
                    // type branch so every branch and the offset update below share it.
                    int DataSampleCount = Convert.ToInt32(lines[1], _cultureToUse);
                    if (DataSampleCount < 0)
                    {
                        throw new Exception("Invalid number of samples in segment");
                    }
                    switch (oSegmentType)
                    {
                        case enumOldSegments.SineSegment:
                            {
                                // For these wave types the stored amplitude is doubled before use,
                                // so 0.5 in the file becomes 1.0; the exponential branches pass
                                // the stored value unchanged and DC reads no amplitude.
                                double amp = 2 * Convert.ToDouble(lines[2], _cultureToUse);
                                double offset = Convert.ToDouble(lines[3], _cultureToUse);
                                double cycles = Convert.ToDouble(lines[4], _cultureToUse);
                                double phase = Convert.ToDouble(lines[5], _cultureToUse);


                                oNewSegment = new WaveformLibrary.SineSegment(cycles, DataSampleCount, amp, offset, phase, _minCutOff, _maxCutOff);
                            }
                            break;
                        case enumOldSegments.TriangleSegment:
                            {
                                double amp = 2 * Convert.ToDouble(lines[2], _cultureToUse);
                                double offset = Convert.ToDouble(lines[3], _cultureToUse);
                                double cycles = Convert.ToDouble(lines[4], _cultureToUse);
                                double phase = Convert.ToDouble(lines[5], _cultureToUse);

                                oNewSegment = new WaveformLibrary.TriangleSegment(cycles, DataSampleCount, amp, offset, phase, _minCutOff, _maxCutOff);
                            }
                            break;
                        case enumOldSegments.SquareSegment:
                            {
                                double amp = 2 * Convert.ToDouble(lines[2], _cultureToUse);
                                double offset = Convert.ToDouble(lines[3], _cultureToUse);
                                double cycles = Convert.ToDouble(lines[4], _cultureToUse);
                                double phase = Convert.ToDouble(lines[5], _cultureToUse);
                                double DutyCycle = Convert.ToDouble(lines[6], _cultureToUse);
                                // The stored duty cycle is multiplied by 100 before it reaches the
                                // constructor, so 0.25 becomes 25.
                                oNewSegment = new WaveformLibrary.SquareSegment(cycles, DataSampleCount, amp, offset, phase, DutyCycle * 100, _minCutOff, _maxCutOff);
                                //Create Square segment
                            }
                            break;
                        case enumOldSegments.SawToothSegment:
                            {
                                double amp = 2 * Convert.ToDouble(lines[2], _cultureToUse);
                                double offset = Convert.ToDouble(lines[3], _cultureToUse);
                                double cycles = Convert.ToDouble(lines[4], _cultureToUse);
                                double phase = Convert.ToDouble(lines[5], _cultureToUse);

                                // Both sawtooth kinds become a ramp built with 100 as its symmetry
                                // argument; the Symmetry property is then set to 1 here and to 0
                                // for the negative kind, and that assignment is all that tells the
                                // two apart.
                                oNewSegment = new WaveformLibrary.RampSegment(cycles, DataSampleCount, amp, offset, phase, 100, _minCutOff, _maxCutOff);
                                (oNewSegment as IRampSegment).Symmetry = 1;
                            }
                            break;
                        case enumOldSegments.NegativeSawToothSegment:
                            {
                                double amp = 2 * Convert.ToDouble(lines[2], _cultureToUse);
                                double offset = Convert.ToDouble(lines[3], _cultureToUse);
                                double cycles = Convert.ToDouble(lines[4], _cultureToUse);
                                double phase = Convert.ToDouble(lines[5], _cultureToUse);

                                oNewSegment = new WaveformLibrary.RampSegment(cycles, DataSampleCount, amp, offset, phase, 100, _minCutOff, _maxCutOff);
                                (oNewSegment as IRampSegment).Symmetry = 0;
                            }
                            break;
                        case enumOldSegments.SincSegment:
                            {
                                double amp = 2 * Convert.ToDouble(lines[2], _cultureToUse);
                                double offset = Convert.ToDouble(lines[3], _cultureToUse);
                                double cycles = Convert.ToDouble(lines[4], _cultureToUse);
                                double phase = Convert.ToDouble(lines[5], _cultureToUse);
                                double crestFactor = Convert.ToDouble(lines[6], _cultureToUse);

                                oNewSegment = new WaveformLibrary.SincSegment(cycles, DataSampleCount, amp, offset, phase, crestFactor, _minCutOff, _maxCutOff);
                            }
                            break;
                        case enumOldSegments.ExpRiseSegment:
                            {
                                double amp = Convert.ToDouble(lines[2], _cultureToUse);
                                double offset = Convert.ToDouble(lines[3], _cultureToUse);
                                double cycles = Convert.ToDouble(lines[4], _cultureToUse);
                                double phase = Convert.ToDouble(lines[5], _cultureToUse);
                                double dampFactor = Convert.ToDouble(lines[6], _cultureToUse);

                                oNewSegment = new WaveformLibrary.ExpRiseSegment(cycles, DataSampleCount, amp, offset, phase, dampFactor, _minCutOff, _maxCutOff);
                            }
                            break;
                        case enumOldSegments.ExpFallSegment:
                            {
                                double amp = Convert.ToDouble(lines[2], _cultureToUse);
                                double offset = Convert.ToDouble(lines[3], _cultureToUse);
                                double cycles = Convert.ToDouble(lines[4], _cultureToUse);
                                double phase = Convert.ToDouble(lines[5], _cultureToUse);
                                double dampFactor = Convert.ToDouble(lines[6], _cultureToUse);

                                oNewSegment = new WaveformLibrary.ExpFallSegment(cycles, DataSampleCount, amp, offset, phase, dampFactor, _minCutOff, _maxCutOff);
                            }
                            break;
                        case enumOldSegments.NoiseSegment:
                            {
                                double amp = 2 * Convert.ToDouble(lines[2], _cultureToUse);
                                double offset = Convert.ToDouble(lines[3], _cultureToUse);

                                oNewSegment = new WaveformLibrary.NoiseSegment(DataSampleCount, amp, offset, _minCutOff, _maxCutOff);
                            }
                            break;
                        case enumOldSegments.DCSegment:
                            {
                                // For DC the third field is the offset, not an amplitude.
                                double offset = Convert.ToDouble(lines[2], _cultureToUse);
                                oNewSegment = new WaveformLibrary.DCSegment(DataSampleCount, offset);

                            }
                            break;
                        case enumOldSegments.ArbitrarySegment:
                            {
                                // The sample values sit on the next line, which is always consumed
                                // so that the following iteration starts on the next segment line
                                // whichever branch runs.
                                sReadLine = sReadFile.ReadLine();
                                lines = sReadLine.Split(sep[0]);
                                if (_ReadSegmentData)
                                {
                                    if (_mapCh2DataArray != null)
                                    {
                                        // Render mode: the integers are scaled into the Channel1
                                        // array at the current offset, and the segment holds only
                                        // an index range; with 4 values the range is 0..3 and the
                                        // offset moves on by 4.
                                        LoadArbDataInCanvasArray(lines, startIndex);
                                        oNewSegment = new WaveformLibrary.ARBSegment(0, lines.Length - 1, _minCutOff, _maxCutOff);
                                        startIndex += lines.Length;
                                        // Releases the split values once they are stored.
                                        lines = null;
                                    }
                                    else
                                    {
                                        // No render target: every value is parsed as an integer
                                        // and the converted array becomes the segment's own data.
                                        int[] iArray = new int[lines.Length];
                                        for (int i = 0; i < iArray.Length; i++)
                                        {
                                            iArray[i] = Convert.ToInt32(lines[i], _cultureToUse);
                                        }
                                        oNewSegment = new WaveformLibrary.ARBSegment(FileUtility.ConvertIntToFloat(iArray), _minCutOff, _maxCutOff);
                                        lines = null;
                                    }
                                }
                                else
                                {
                                    // Description-only mode: the values are not parsed, and their
                                    // count alone sizes the index range.
                                    oNewSegment = new WaveformLibrary.ARBSegment(0, lines.Length - 1, _minCutOff, _maxCutOff);
                                    lines = null;
                                }

                            }
                            break;
                    }
                    // Arbitrary segments already wrote their data and moved the offset, so only
                    // generated wave types are rendered here; UpdateTheCanvasArray does nothing
                    // when no render target is set, but the offset still advances.
                    if (oNewSegment != null)
                    {
                        if (oNewSegment.WaveType != enumWaveType.ARBWAVE)
                        {
                            UpdateTheCanvasArray(enumChannelID.Channel1, oNewSegment, startIndex);
                            startIndex += DataSampleCount;
                        }
                    }
                    oSegments.Add(oNewSegment);
                } while (!sReadFile.EndOfStream);
                oSegmentsListDictionary.Add(enumChannelID.Channel1, oSegments);
                sReadFile.Close();
                fReadFile.Close();
            }

            return oSegmentsListDictionary;
        }

        /// <summary>
        /// Walks the XML node by node. A Channel element starts a new segment list and resets the
        /// per-channel offset, and its end tag stores the list under that channel's name. Segment
        /// elements must sit inside a Channel, since the list is null outside one, and SampleRate
        /// must come before the first Segment, which reads it from MetaData.
        /// </summary>
        private IDictionary<enumChannelID, IList<ISegment>> ReadFileVersion_WVF_FILE_VERSION_02_01_00()
        {
            IDictionary<enumChannelID, IList<ISegment>> oSegmentsListDictionary = new Dictionary<enumChannelID, IList<ISegment>>();
            using (XmlTextReader reader = new XmlTextReader(this.FileName))
            {
                reader.DtdProcessing = DtdProcessing.Ignore;
                string strName;
                // Holds the TotalSamples attribute, the segment length in samples.
                int sampleRate;
                double amplitude, offset, cycles, phase;
                IList<ISegment> oSegments = null;
                ISegment oNewSegment = null;

                enumChannelID eChannelName = enumChannelID.Channel1;

                // Offset of the next segment within the current channel's render array; advanced
                // by every segment, generated or arbitrary.
                int nArbDataPosition = 0;
                while (reader.Read())
                {

                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element: // The node is an element.
                            {
                                if (reader.LocalName.Equals(STR_CHANNEL))
                                {
                                    strName = reader.GetAttribute(STR_NAME);
                                    // The Name attribute must spell an enumChannelID value
                                    // exactly, or Enum.Parse throws ArgumentException.
                                    eChannelName = (enumChannelID)Enum.Parse(typeof(enumChannelID), strName);
                                    nArbDataPosition = 0;
                                    oSegments = new List<ISegment>();
                                }
                                else if (reader.Name.Equals("Version"))
                                {
                                    string strVersion = reader.ReadElementContentAsString();
                                    // Both 2.x versions are accepted because the 2.00.00 reader
                                    // calls this method after fixing the culture.
                                    if (!strVersion.Equals(WVF_FILE_VERSION_02_00_00) && !strVersion.Equals(WVF_FILE_VERSION_LATEST))
                                    {
                                        throw new Exception("File version conflict for version 2.0x.00");
                                    }
                                }
                                else if (reader.Name.Equals("SampleRate"))
                                {
                                    // Parsed with the culture chosen for this file, so a 2.00.00
                                    // file written with a comma decimal separator reads correctly
                                    // after UpdateCultureForReading.
                                    MetaData[enumMetaDataParams.eSamplingRate] = Convert.ToDouble(reader.ReadElementContentAsString(), _cultureToUse);
                                }
                                else if (reader.Name.Equals("Instrument"))
                                {
                                    string str = reader.ReadElementContentAsString();
                                    MetaData[enumMetaDataParams.eInstrumentName] = str;
                                }
                                else if (reader.Name.Equals(STR_SEGMENT))
                                {
                                    // The sampling rate must already be in MetaData as a boxed
                                    // double; a missing SampleRate element before the first
                                    // Segment throws KeyNotFoundException here. The value feeds
                                    // the pulse, sweep and multi-tone constructors.
                                    double nSampleTime = (double)MetaData[enumMetaDataParams.eSamplingRate];
                                    strName = reader.GetAttribute(STR_NAME);
                                    enumWaveType eSegment = (enumWaveType)Enum.Parse(typeof(enumWaveType), strName);
                                    string str = reader.GetAttribute(STR_TOTAL_SAMPLES);
                                    sampleRate = Convert.ToInt32(str, _cultureToUse);
                                    // A negative length is rejected before it can size a buffer or
                                    // move the offset backwards.
                                    if (sampleRate < 0)
                                    {
                                        throw new Exception("Invalid number of samples in segment");
                                    }
                                    str = reader.GetAttribute(STR_AMPLITUDE);
                                    amplitude = Convert.ToDouble(str, _cultureToUse);
                                    str = reader.GetAttribute(STR_OFFSET);
                                    offset = Convert.ToDouble(str, _cultureToUse);
                                    str = reader.GetAttribute(STR_CYCLES);
                                    cycles = Convert.ToDouble(str, _cultureToUse);
                                    str = reader.GetAttribute(STR_PHASE);
                                    phase = Convert.ToDouble(str, _cultureToUse);
                                    switch (eSegment)
                                    {
                                        case enumWaveType.DCWave:
                                            oNewSegment = new WaveformLibrary.DCSegment(sampleRate, offset);
                                            break;
                                        case enumWaveType.SineWave:
                                            oNewSegment = new WaveformLibrary.SineSegment(cycles, sampleRate, amplitude, offset, phase, _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.TriangleWave:
                                            oNewSegment = new WaveformLibrary.TriangleSegment(cycles, sampleRate, amplitude, offset, phase, _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.RampWave:
                                            // The Symmetry attribute is multiplied by 100 before
                                            // construction, so a stored 0.5 reaches the
                                            // constructor as 50; duty cycle and Lorentz half width
                                            // are scaled the same way, pulse width is not.
                                            oNewSegment = new WaveformLibrary.RampSegment(cycles, sampleRate, amplitude, offset, phase, Convert.ToDouble(reader.GetAttribute(STR_SYMMETRY), _cultureToUse) * 100, _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.SquareWave:
                                            oNewSegment = new WaveformLibrary.SquareSegment(cycles, sampleRate, amplitude, offset, phase, Convert.ToDouble(reader.GetAttribute(STR_DUTY_CYCLE), _cultureToUse) * 100, _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.PulseWave:
                                            // Rise and fall lengths are read as doubles; the two
                                            // transition types must be enumTransitionType names,
                                            // since Enum.Parse throws ArgumentNullException if
                                            // either attribute is missing.
                                            oNewSegment = new WaveformLibrary.PulseSegment(
                                                cycles, sampleRate, amplitude, offset, phase, Convert.ToDouble(reader.GetAttribute(STR_PULSE_WIDTH), _cultureToUse),
                                                Convert.ToDouble(reader.GetAttribute(STR_RISE_SAMPLES), _cultureToUse), Convert.ToDouble(reader.GetAttribute(STR_FALL_SAMPLES), _cultureToUse),
                                                (enumTransitionType)Enum.Parse(typeof(enumTransitionType), reader.GetAttribute(STR_RISE_TRANSITION_TYPE)), (enumTransitionType)Enum.Parse(typeof(enumTransitionType), reader.GetAttribute(STR_FALL_TRANSITION_TYPE)),
                                                _minCutOff, _maxCutOff, nSampleTime);
                                            break;
                                        case enumWaveType.NoiseWave:
                                            oNewSegment = new WaveformLibrary.NoiseSegment(sampleRate, amplitude, offset, _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.ExpoRiseWave:
                                            oNewSegment = new WaveformLibrary.ExpRiseSegment(cycles, sampleRate, amplitude, offset, phase, Convert.ToDouble(reader.GetAttribute(STR_DAMP_FACTOR), _cultureToUse), _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.ExpoFallWave:
                                            oNewSegment = new WaveformLibrary.ExpFallSegment(cycles, sampleRate, amplitude, offset, phase, Convert.ToDouble(reader.GetAttribute(STR_DAMP_FACTOR), _cultureToUse), _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.LogarithmicWave:
                                            oNewSegment = new WaveformLibrary.LogSegment(cycles, sampleRate, amplitude, offset, phase, _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.DampOscillationWave:
                                            oNewSegment = new WaveformLibrary.DampedSegment(cycles, sampleRate, amplitude, offset, phase,
                                                Convert.ToDouble(reader.GetAttribute(STR_ZERO_CROSSING), _cultureToUse), Convert.ToDouble(reader.GetAttribute(STR_DECAY_CONSTANT), _cultureToUse), _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.DiSineWave:
                                            oNewSegment = new WaveformLibrary.DisSineSegment(
                                                cycles, sampleRate, amplitude, offset,
                                                phase, Convert.ToDouble(reader.GetAttribute(STR_CREST_FACTOR), _cultureToUse),
                                                _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.SincWave:
                                            oNewSegment = new WaveformLibrary.SincSegment(cycles, sampleRate, amplitude, offset, phase, Convert.ToDouble(reader.GetAttribute(STR_ZERO_CROSSING), _cultureToUse), _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.SweepWave:
                                            oNewSegment = new WaveformLibrary.SweepSegment(
                                                cycles, sampleRate, amplitude, offset, phase, Convert.ToDouble(reader.GetAttribute(STR_START_FREQUENCY), _cultureToUse),
                                                Convert.ToDouble(reader.GetAttribute(STR_END_FREQUENCY), _cultureToUse),
                                                (enumChirpType)Enum.Parse(typeof(enumChirpType), reader.GetAttribute(STR_SWEEP_TYPE)), _minCutOff, _maxCutOff, nSampleTime);
                                            break;
                                        case enumWaveType.SurgeWave:
                                            oNewSegment = new WaveformLibrary.SurgeSegment(cycles, sampleRate, amplitude, offset, phase, Convert.ToDouble(reader.GetAttribute(STR_RISE_DAMP), _cultureToUse), Convert.ToDouble(reader.GetAttribute(STR_FALL_DAMP), _cultureToUse), Convert.ToDouble(reader.GetAttribute(STR_SURGE_FACTOR), _cultureToUse), _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.HaverSineWave:
                                            oNewSegment = new WaveformLibrary.HaverSineSegment(cycles, sampleRate, amplitude, offset, phase, _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.GaussianWave:
                                            oNewSegment = new WaveformLibrary.GaussianSegment(cycles, sampleRate, amplitude, offset, phase, Convert.ToDouble(reader.GetAttribute(STR_FULL_WIDTH), _cultureToUse), _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.LorentzWave:
                                            oNewSegment = new WaveformLibrary.LorentzSegment(cycles, sampleRate, amplitude, offset, phase, Convert.ToDouble(reader.GetAttribute(STR_HALF_WIDTH), _cultureToUse) * 100, _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.MultiTone:
                                            {
                                                str = reader.GetAttribute(STR_NODE_LENGTH);
                                                // NodeLength tells how many MultiToneNode children
                                                // follow; unlike the other fields it is parsed with
                                                // the thread's current culture.
                                                int nodeCount = Convert.ToInt32(str);
                                                IList<IToneNode> oNodeList =
                                                    new List<IToneNode>(nodeCount);
                                                enumTonePhaseType enumTonePhase = (enumTonePhaseType)Enum.Parse(typeof(enumTonePhaseType), reader.GetAttribute(STR_TONE_PHASE_TYPE));
                                                double tPhase = Convert.ToDouble(reader.GetAttribute(STR_TONE_PHASE), _cultureToUse);
                                                double tSpace = Convert.ToDouble(reader.GetAttribute(STR_TONE_SPACING), _cultureToUse);
                                                int nPFTones = Convert.ToInt32(reader.GetAttribute(STR_NO_OF_TONES), _cultureToUse);
                                                double cFreq = Convert.ToDouble(reader.GetAttribute(STR_CENTER_FREQUENCY), _cultureToUse);
                                                // The counter moves only when a MultiToneNode
                                                // element is found, so whitespace and other nodes
                                                // between the children are read past; the outer loop
                                                // then resumes after the last child read here.
                                                for (int i = 0; i < nodeCount; )
                                                {
                                                    reader.Read();
                                                    if (reader.NodeType == XmlNodeType.Element && reader.LocalName.Equals(STR_MULTITONENODE))
                                                    {
                                                        ToneNode node = new ToneNode();
                                                        str = reader.GetAttribute(STR_TONE_NUMBER);
                                                        node.ToneNumber = Convert.ToInt32(str, _cultureToUse);
                                                        str = reader.GetAttribute(STR_TONE_FREQ);
                                                        node.CenterFreq = Convert.ToDouble(str, _cultureToUse);
                                                        str = reader.GetAttribute(STR_TONENODE_PHASE);
                                                        node.Phase = Convert.ToDouble(str, _cultureToUse);
                                                        str = reader.GetAttribute(STR_TONE_ONOFF);
                                                        // Convert.ToBoolean accepts "True" or "False" in any
                                                        // letter case, which is how WriteSegments stores the
                                                        // flag.
                                                        node.ToneOnOff = Convert.ToBoolean(str);
                                                        oNodeList.Add(node);
                                                        i++;
                                                    }
                                                }

                                                oNewSegment = new WaveformLibrary.MultiToneSegment(cycles, sampleRate, amplitude, offset, phase,
                                                                 cFreq,
                                        nPFTones,
                                                    tSpace, tPhase, enumTonePhase, oNodeList, _minCutOff, _maxCutOff, nSampleTime);
                                                break;
                                            }
                                        case enumWaveType.StairStep:
                                            oNewSegment = new WaveformLibrary.StairStepSegment(cycles, sampleRate, amplitude, offset, phase, Convert.ToInt32(reader.GetAttribute(STR_STEP_COUNT), _cultureToUse), _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.HalfSineWave:
                                            oNewSegment = new WaveformLibrary.HalfSineSegment(cycles, sampleRate, amplitude, offset, phase, _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.TrapezoidalWave:
                                            oNewSegment = new WaveformLibrary.TrapezoidalSegment(
                                                cycles, sampleRate, amplitude, offset, phase, Convert.ToDouble(reader.GetAttribute(STR_RISE_SAMPLES), _cultureToUse),
                                                Convert.ToDouble(reader.GetAttribute(STR_FALL_SAMPLES), _cultureToUse), Convert.ToDouble(reader.GetAttribute(STR_HOLD_SAMPLES), _cultureToUse),
                                                 Convert.ToDouble(reader.GetAttribute(STR_DELAY_SAMPLES), _cultureToUse), _minCutOff, _maxCutOff);
                                            break;
                                        case enumWaveType.SerialDataWave:
                                            oNewSegment = new WaveformLibrary.SerialDataSegment(
                                                sampleRate, amplitude, offset, reader.GetAttribute(STR_USER_DATA), _minCutOff, _maxCutOff);
                                            break;
                                        // Three modes, as in the text layout: render the base64
                                        // samples into the channel array, decode them into the
                                        // segment itself, or read nothing and keep only an index
                                        // range of TotalSamples entries.
                                        case enumWaveType.ARBWAVE:
                                            {

                                                if (_ReadSegmentData)
                                                {
                                                    if (_mapCh2DataArray != null)
                                                    {
                                                        // Decodes TotalSamples floats of 4 bytes each into
                                                        // the channel array at the current offset; the
                                                        // segment becomes the range 0..count-1 and the
                                                        // offset moves on by count.
                                                        LoadArbDataInCanvasArray(reader, eChannelName, sampleRate, nArbDataPosition);
                                                        oNewSegment = new WaveformLibrary.ARBSegment(0, sampleRate - 1, _minCutOff, _maxCutOff);
                                                        nArbDataPosition += sampleRate;
                                                    }
                                                    else
                                                    {
                                                        // Four bytes per sample, so 1000 samples need 4000
                                                        // bytes; checked throws OverflowException when the
                                                        // byte count exceeds int.MaxValue.
                                                        byte[] arr = new byte[checked(sampleRate * sizeof(float))];
                                                        reader.ReadBase64(arr, 0, arr.Length);
                                                        float[] bitm = FileUtility.BytesToFloat(arr);

                                                        oNewSegment = new WaveformLibrary.ARBSegment(bitm, -30, 30);

                                                    }
                                                }
                                                else
                                                {
                                                    // The base64 content is left unread here, so the
                                                    // main loop meets it as a text node.
                                                    oNewSegment = new WaveformLibrary.ARBSegment(0, sampleRate - 1, _minCutOff, _maxCutOff);
                                                }
                                            }
                                            break;
                                        case enumWaveType.LineWave:
                                            oNewSegment = new WaveformLibrary.LineSegment(sampleRate, amplitude, offset, _minCutOff, _maxCutOff);
                                            break;
                                    }
                                    if (oNewSegment != null)
                                    {
                                        // Generated segments render into the channel array at the
                                        // current offset when a target is set, and the offset
                                        // advances by their length whether or not one is set.
                                        if (oNewSegment.WaveType != enumWaveType.ARBWAVE)
                                        {
                                            UpdateTheCanvasArray(eChannelName, oNewSegment, nArbDataPosition);
                                            nArbDataPosition += sampleRate;
                                        }
                                    }
                                    oSegments.Add(oNewSegment);
                                }
                            break;
                        }

                    case XmlNodeType.Text: //Display the text in each element.
                        {
                            // Text content not already consumed by the element handling above,
                            // such as unread base64 data, is written to the console and otherwise
                            // ignored.
                            Console.WriteLine(reader.Value);
                            break;
                        }

                    case XmlNodeType.EndElement:
                        {
                            if (reader.Name.Equals(STR_CHANNEL))
                            {
                                // The finished list is stored under the channel parsed from the
                                // opening tag; a second Channel with the same name makes
                                // Dictionary.Add throw ArgumentException.
                                oSegmentsListDictionary.Add(eChannelName, oSegments);
                                oSegments = null;
                            }
                            break;
                        }
                    case XmlNodeType.Attribute:
                        {
                            break;
                        }
                }
            }
            reader.Close();
            }
            return oSegmentsListDictionary;
        }

        /// <summary>
        /// Chooses the number culture by scanning the file first, then parses with the shared 2.x
        /// reader.
        /// </summary>
        private IDictionary<enumChannelID, IList<ISegment>> ReadFileVersion_WVF_FILE_VERSION_02_00_00()
        {
            UpdateCultureForReading();
            return ReadFileVersion_WVF_FILE_VERSION_02_01_00();
        }

        /// <summary>
        /// Renders one generated segment into the caller's array for that channel: a window over
        /// the channel's Source array starting at nStartIndex and as long as the segment is handed
        /// to GenerateData. Does nothing without a render target or for arbitrary segments; a
        /// channel missing from the map throws KeyNotFoundException.
        /// </summary>
        private void UpdateTheCanvasArray(enumChannelID oChannel, ISegment oSegment, int nStartIndex)
        {
            if (_mapCh2DataArray != null && oSegment.WaveType != enumWaveType.ARBWAVE)
            {
                SubArray<float> arrayCanvas = _mapCh2DataArray[oChannel];
                SubArray<float> arrayForSegment = new SubArray<float>(arrayCanvas.Source, nStartIndex, oSegment.DataSamplesCount);
                oSegment.GenerateData(arrayForSegment);
            }
        }

        /// <summary>
        /// Decodes DataSamplesCount floats from the element's base64 content, 4 bytes per call,
        /// into the channel's Source array from nStartIndex on. BitConverter.ToSingle reads the
        /// bytes in the machine's byte order; 3 samples consume 12 decoded bytes.
        /// </summary>
        private void LoadArbDataInCanvasArray(XmlTextReader reader, enumChannelID oChannel, int DataSamplesCount, int nStartIndex)
        {
            if (_mapCh2DataArray != null)
            {
                SubArray<float> arrayCanvas = _mapCh2DataArray[oChannel];
                SubArray<float> arrayForSegment = new SubArray<float>(arrayCanvas.Source, nStartIndex, DataSamplesCount);
                int nSize = 4;
                byte[] bytes = new byte[nSize];
                for (int i = 0; i < DataSamplesCount; i++)
                {
                    reader.ReadBase64(bytes, 0, nSize);
                    arrayForSegment[i] = BitConverter.ToSingle(bytes, 0);
                }
                bytes = null;
            }
        }

        /// <summary>
        /// Text-layout counterpart that always targets Channel1: each value is parsed as an integer
        /// and divided by Int32.MaxValue, so 2147483647 becomes 1.0 and -1073741824 about -0.5.
        /// </summary>
        private void LoadArbDataInCanvasArray(string[] strArray, int nStartIndex)
        {
            if (_mapCh2DataArray != null)
            {
                SubArray<float> arrayCanvas = _mapCh2DataArray[enumChannelID.Channel1];
                SubArray<float> arrayForSegment = new SubArray<float>(arrayCanvas.Source, nStartIndex, strArray.Length);
                for (int i = 0; i < strArray.Length; i++)
                {
                    int iData = Convert.ToInt32(strArray[i], _cultureToUse);
                    arrayForSegment[i] = (float)(Convert.ToDouble(iData) / (Int32.MaxValue));
                }
            }
        }

        /// <summary>
        /// Throws CommaExistsException to stop the scan at the first comma; a null string throws
        /// NullReferenceException instead, which UpdateCultureForReading lets through, so every
        /// attribute ScanFile checks must be present.
        /// </summary>
        private void DoesCommaExists(string str)
        {
            if (str.Contains(","))
                throw new CommaExistsException();
        }
        /// <summary>
        /// Reads and consumes the element's text content, moving the reader past the element.
        /// </summary>
        private void DoesCommaExists(XmlTextReader reader)
        {
            if (reader.ReadElementContentAsString().Contains(","))
                throw new CommaExistsException();
        }


        /// <summary>
        /// If ScanFile finds a comma in any checked field, parsing switches to the culture with
        /// identifier 1031; if it finds none, the current culture stays. Any other exception from
        /// the scan propagates to the caller.
        /// </summary>
        private void UpdateCultureForReading()
        {
            try
            {
                ScanFile();
            }
            catch (CommaExistsException)
            {
                _cultureToUse = new CultureInfo(1031);
            }
        }
        /// <summary>
        /// Walks the XML the same way the 2.x parser does, but only checks selected numeric fields
        /// for a comma: SampleRate, Amplitude and Offset on every segment, plus each type's extra
        /// attributes listed below. Cycles, Phase and the integer fields are not checked.
        /// </summary>
        private void ScanFile()
        {
            using (var reader = new XmlTextReader(this.FileName))
            {
                reader.DtdProcessing = DtdProcessing.Ignore;
                string strName;

                while (reader.Read())
                {

                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element: // The node is an element.
                            {
                                if (reader.LocalName.Equals(STR_CHANNEL))
                                {
                                    //Not delimeted character
                                }
                                else if (reader.Name.Equals("Version"))
                                {
                                    //Not delimeted character
                                }
                                else if (reader.Name.Equals("SampleRate"))
                                {
                                    DoesCommaExists(reader);
                                }
                                else if (reader.Name.Equals("Instrument"))
                                {
                                }
                                else if (reader.Name.Equals(STR_SEGMENT))
                                {
                                    strName = reader.GetAttribute(STR_NAME);
                                    // Unknown segment names throw here just as they would in the
                                    // parser, before any field is checked.
                                    enumWaveType eSegment = (enumWaveType)Enum.Parse(typeof(enumWaveType), strName);
                                    string str = reader.GetAttribute(STR_AMPLITUDE);
                                    DoesCommaExists(str);
                                    str = reader.GetAttribute(STR_OFFSET);
                                    DoesCommaExists(str);
                                    switch (eSegment)
                                    {
                                        case enumWaveType.DCWave:
                                            break;
                                        case enumWaveType.SineWave:
                                            break;
                                        case enumWaveType.TriangleWave:
                                            break;
                                        case enumWaveType.RampWave:
                                            DoesCommaExists(reader.GetAttribute(STR_SYMMETRY));
                                            break;
                                        case enumWaveType.SquareWave:
                                            DoesCommaExists(reader.GetAttribute(STR_DUTY_CYCLE));
                                            break;
                                        case enumWaveType.PulseWave:
                                            DoesCommaExists(reader.GetAttribute(STR_PULSE_WIDTH));
                                            reader.GetAttribute(STR_RISE_SAMPLES);
                                            reader.GetAttribute(STR_FALL_SAMPLES);
                                            break;
                                        case enumWaveType.NoiseWave:
                                            break;
                                        case enumWaveType.ExpoRiseWave:
                                            DoesCommaExists(reader.GetAttribute(STR_DAMP_FACTOR));
                                            break;
                                        case enumWaveType.ExpoFallWave:
                                            DoesCommaExists(reader.GetAttribute(STR_DAMP_FACTOR));
                                            break;
                                        case enumWaveType.LogarithmicWave:
                                            break;
                                        case enumWaveType.DampOscillationWave:
                                            DoesCommaExists(reader.GetAttribute(STR_ZERO_CROSSING));
                                            DoesCommaExists(reader.GetAttribute(STR_DECAY_CONSTANT));
                                            break;
                                        case enumWaveType.DiSineWave:
                                            DoesCommaExists(reader.GetAttribute(STR_CREST_FACTOR));
                                            break;
                                        case enumWaveType.SincWave:
                                            DoesCommaExists(reader.GetAttribute(STR_ZERO_CROSSING));
                                            break;
                                        case enumWaveType.SweepWave:
                                            DoesCommaExists(reader.GetAttribute(STR_START_FREQUENCY));
                                            DoesCommaExists(reader.GetAttribute(STR_END_FREQUENCY));
                                            break;
                                        case enumWaveType.SurgeWave:
                                            DoesCommaExists(reader.GetAttribute(STR_RISE_DAMP));
                                            DoesCommaExists(reader.GetAttribute(STR_FALL_DAMP));
                                            DoesCommaExists(reader.GetAttribute(STR_SURGE_FACTOR));
                                            break;
                                        case enumWaveType.HaverSineWave:
                                            break;
                                        case enumWaveType.GaussianWave:
                                            DoesCommaExists(reader.GetAttribute(STR_FULL_WIDTH));
                                            break;
                                        case enumWaveType.LorentzWave:
                                            DoesCommaExists(reader.GetAttribute(STR_HALF_WIDTH));
                                            break;
                                        case enumWaveType.MultiTone:
                                            {
                                                str = reader.GetAttribute(STR_NODE_LENGTH);
                                                // The node count drives the same child-reading loop
                                                // as the parser, so the scan checks each tone's
                                                // frequency and phase and ends at the same reader
                                                // position.
                                                int nodeCount = Convert.ToInt32(str);
                                                IList<IToneNode> oNodeList =
                                                    new List<IToneNode>(nodeCount);
                                                DoesCommaExists(reader.GetAttribute(STR_TONE_PHASE));
                                                DoesCommaExists(reader.GetAttribute(STR_TONE_SPACING));
                                                DoesCommaExists(reader.GetAttribute(STR_CENTER_FREQUENCY));
                                                for (int i = 0; i < nodeCount; )
                                                {
                                                    reader.Read();
                                                    if (reader.NodeType == XmlNodeType.Element && reader.LocalName.Equals(STR_MULTITONENODE))
                                                    {
                                                        ToneNode node = new ToneNode();
                                                        DoesCommaExists(reader.GetAttribute(STR_TONE_FREQ));
                                                        DoesCommaExists(reader.GetAttribute(STR_TONENODE_PHASE));
                                                        oNodeList.Add(node);
                                                        i++;
                                                    }
                                                }
                                                break;
                                            }
                                        case enumWaveType.StairStep:
                                            break;
                                        case enumWaveType.HalfSineWave:
                                            break;
                                        case enumWaveType.TrapezoidalWave:
                                            DoesCommaExists(reader.GetAttribute(STR_RISE_SAMPLES));
                                            DoesCommaExists(reader.GetAttribute(STR_FALL_SAMPLES));
                                            DoesCommaExists(reader.GetAttribute(STR_HOLD_SAMPLES));
                                            break;
                                        case enumWaveType.SerialDataWave:
                                            break;
                                        case enumWaveType.ARBWAVE:
                                            break;
                                        case enumWaveType.LineWave:
                                            break;
                                    }
                                }
                                break;
                            }

                        case XmlNodeType.Text:
                            {
                                break;
                            }

                        case XmlNodeType.EndElement:
                            {
                                if (reader.Name.Equals(STR_CHANNEL))
                                {
                                    break;
                                }
                                break;
                            }
                        case XmlNodeType.Attribute:
                            {
                                break;
                            }
                    }
                }
                reader.Close();

            }

           
        }

        #region IFile Members

        /// <summary>
        /// Always reports the WVF type.
        /// </summary>
        public enumFileType FileType
        {
            get { return enumFileType.eWVF; }
        }

        /// <summary>
        /// Set only by the constructor; all reads and writes use this path.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            private set { _fileName = value; }
        }

        #endregion

        #region IData_File Members

        /// <summary>
        /// Creates or overwrites the file with the latest XML layout: a Root holding Version,
        /// Instrument and SampleRate, then one Channel element per key with a Segment element per
        /// segment. Every number is written with the invariant culture, so files written here never
        /// trigger the culture switch on reading.
        /// </summary>
        public void WriteSegments(IDictionary<enumChannelID, IList<ISegment>> oSegmentListDitionary)
        {
            using (XmlTextWriter textWritter = new XmlTextWriter(FileName, Encoding.UTF8))
            {
                textWritter.Formatting = Formatting.Indented;
                textWritter.WriteStartDocument();
                textWritter.WriteStartElement("Root");

                textWritter.WriteStartElement("Version");
                //Writing file version -- see latest
                textWritter.WriteString(WVF_FILE_VERSION_LATEST);
                textWritter.WriteEndElement();

                textWritter.WriteStartElement("Instrument");
                // The cast requires the instrument entry to be a string; a missing entry throws
                // KeyNotFoundException before the file is complete.
                textWritter.WriteString((string)MetaData[enumMetaDataParams.eInstrumentName]);
                textWritter.WriteEndElement();

                textWritter.WriteStartElement("SampleRate");
                // The unboxing cast requires a double; an int or float stored under the
                // sampling-rate key throws InvalidCastException.
                textWritter.WriteString(((double)(MetaData[enumMetaDataParams.eSamplingRate])).ToString(CultureInfo.InvariantCulture));
                textWritter.WriteEndElement();

                // Channels are written in the dictionary's key enumeration order, which is also
                // the order GetDataPoints later concatenates them.
                foreach (enumChannelID strKey in oSegmentListDitionary.Keys)
                {
                    textWritter.WriteStartElement(STR_CHANNEL);
                    textWritter.WriteStartAttribute(STR_NAME);
                    textWritter.WriteValue(strKey.ToString());
                    textWritter.WriteEndAttribute();

                    IList<ISegment> arrbSegments = oSegmentListDitionary[strKey];

                    foreach (ISegment oSegment in arrbSegments)
                    {
                        // Name, TotalSamples, Amplitude, Offset, Cycles and Phase are written for
                        // every segment type, since the parser reads all six before branching on
                        // the type.
                        textWritter.WriteStartElement(STR_SEGMENT);

                        textWritter.WriteStartAttribute(STR_NAME);
                        textWritter.WriteValue(oSegment.WaveType.ToString());
                        textWritter.WriteEndAttribute();

                        textWritter.WriteStartAttribute(STR_TOTAL_SAMPLES);
                        textWritter.WriteValue(oSegment.DataSamplesCount.ToString(CultureInfo.InvariantCulture));
                        textWritter.WriteEndAttribute();

                        textWritter.WriteStartAttribute(STR_AMPLITUDE);
                        textWritter.WriteValue(oSegment.Amplitude.ToString(CultureInfo.InvariantCulture));
                        textWritter.WriteEndAttribute();

                        textWritter.WriteStartAttribute(STR_OFFSET);
                        textWritter.WriteValue(oSegment.Offset.ToString(CultureInfo.InvariantCulture));
                        textWritter.WriteEndAttribute();

                        textWritter.WriteStartAttribute(STR_CYCLES);
                        textWritter.WriteValue(oSegment.Cycles.ToString(CultureInfo.InvariantCulture));
                        textWritter.WriteEndAttribute();

                        textWritter.WriteStartAttribute(STR_PHASE);
                        textWritter.WriteValue(oSegment.Phase.ToString(CultureInfo.InvariantCulture));
                        textWritter.WriteEndAttribute();



                        // Type-specific attributes; each name here must match the one the parser
                        // reads for that type. Types absent from this switch, such as DC, get no
                        // extra attributes.
                        switch (oSegment.WaveType)
                        {
                            case enumWaveType.SineWave:
                            case enumWaveType.TriangleWave:
                            case enumWaveType.LineWave:
                            case enumWaveType.NoiseWave:
                            case enumWaveType.HalfSineWave:
                                break;
                            case enumWaveType.RampWave:
                                textWritter.WriteStartAttribute(STR_SYMMETRY);
                                textWritter.WriteValue(((IRampSegment)oSegment).Symmetry.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();
                                break;
                            case enumWaveType.SquareWave:
                                textWritter.WriteStartAttribute(STR_DUTY_CYCLE);
                                // Written unscaled; the parser multiplies it by 100 on reading,
                                // and the same holds for ramp symmetry and Lorentz half width.
                                textWritter.WriteValue((oSegment as ISquareSegment).DutyCycle.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();
                                break;
                            case enumWaveType.PulseWave:
                                textWritter.WriteStartAttribute(STR_PULSE_WIDTH);
                                textWritter.WriteValue((oSegment as IPulseSegment).PulseWidth.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();

                                textWritter.WriteStartAttribute(STR_RISE_SAMPLES);
                                textWritter.WriteValue((oSegment as IPulseSegment).RiseSamples.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();

                                textWritter.WriteStartAttribute(STR_FALL_SAMPLES);
                                textWritter.WriteValue((oSegment as IPulseSegment).FallSamples.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();

                                textWritter.WriteStartAttribute(STR_RISE_TRANSITION_TYPE);
                                textWritter.WriteValue((oSegment as IPulseSegment).RiseTransitionType.ToString());
                                textWritter.WriteEndAttribute();

                                textWritter.WriteStartAttribute(STR_FALL_TRANSITION_TYPE);
                                textWritter.WriteValue((oSegment as IPulseSegment).FallTransitionType.ToString());
                                textWritter.WriteEndAttribute();


                                break;
                            case enumWaveType.ExpoRiseWave:
                                textWritter.WriteStartAttribute(STR_DAMP_FACTOR);
                                textWritter.WriteValue((oSegment as IExponentialSegment).DampFactor.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();
                                break;
                            case enumWaveType.ExpoFallWave:
                                textWritter.WriteStartAttribute(STR_DAMP_FACTOR);
                                textWritter.WriteValue((oSegment as IExponentialSegment).DampFactor.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();
                                break;
                            case enumWaveType.LogarithmicWave:
                                break;
                            case enumWaveType.DampOscillationWave:
                                textWritter.WriteStartAttribute(STR_DECAY_CONSTANT);
                                textWritter.WriteValue((oSegment as IDampOscillationSegment).DecayConstant.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();

                                textWritter.WriteStartAttribute(STR_ZERO_CROSSING);
                                textWritter.WriteValue((oSegment as IDampOscillationSegment).ZeroCrossing.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();
                                break;
                            case enumWaveType.DiSineWave:
                                textWritter.WriteStartAttribute(STR_CREST_FACTOR);
                                textWritter.WriteValue((oSegment as IDisSineSegment).CrestFactor.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();
                                break;
                            case enumWaveType.SincWave:
                                textWritter.WriteStartAttribute(STR_ZERO_CROSSING);
                                textWritter.WriteValue((oSegment as ISincSegment).ZeroCrossing.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();
                                break;
                            case enumWaveType.SweepWave:
                                textWritter.WriteStartAttribute(STR_START_FREQUENCY);
                                textWritter.WriteValue((oSegment as ISweepSegment).StartFrequency.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();

                                textWritter.WriteStartAttribute(STR_END_FREQUENCY);
                                textWritter.WriteValue((oSegment as ISweepSegment).EndFrequency.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();

                                textWritter.WriteStartAttribute(STR_SWEEP_TYPE);
                                textWritter.WriteValue((oSegment as ISweepSegment).SweepType.ToString());
                                textWritter.WriteEndAttribute();
                                break;
                            case enumWaveType.SurgeWave:
                                textWritter.WriteStartAttribute(STR_RISE_DAMP);
                                textWritter.WriteValue((oSegment as ISurgeSegment).RiseDamp.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();

                                textWritter.WriteStartAttribute(STR_FALL_DAMP);
                                textWritter.WriteValue((oSegment as ISurgeSegment).FallDamp.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();

                                textWritter.WriteStartAttribute(STR_SURGE_FACTOR);
                                textWritter.WriteValue((oSegment as ISurgeSegment).SurgeFactor.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();

                                break;
                            case enumWaveType.HaverSineWave:
                                break;
                            case enumWaveType.GaussianWave:
                                textWritter.WriteStartAttribute(STR_FULL_WIDTH);
                                textWritter.WriteValue((oSegment as IGaussianSegment).FullWidth.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();

                                break;
                            case enumWaveType.LorentzWave:
                                textWritter.WriteStartAttribute(STR_HALF_WIDTH);
                                textWritter.WriteValue((oSegment as ILorentzSegment).HalfWidth.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();
                                break;
                            // All multi-tone attributes, NodeLength included, are written before
                            // the first child element, because an XML writer cannot add attributes
                            // to an element once it has content.
                            case enumWaveType.MultiTone:
                                {

                                    IMultiToneSegment multiToneSegment = oSegment as IMultiToneSegment;
                                    textWritter.WriteStartAttribute(STR_CENTER_FREQUENCY);
                                    textWritter.WriteValue(multiToneSegment.CenterFrequency.ToString(CultureInfo.InvariantCulture));
                                    textWritter.WriteEndAttribute();
                                    textWritter.WriteStartAttribute(STR_TONE_PHASE);
                                    textWritter.WriteValue(multiToneSegment.TonePhase.ToString(CultureInfo.InvariantCulture));
                                    textWritter.WriteEndAttribute();

                                    textWritter.WriteStartAttribute(STR_TONE_SPACING);
                                    textWritter.WriteValue(multiToneSegment.ToneSpacing.ToString(CultureInfo.InvariantCulture));
                                    textWritter.WriteEndAttribute();

                                    textWritter.WriteStartAttribute(STR_NO_OF_TONES);
                                    textWritter.WriteValue(multiToneSegment.NoofTones.ToString(CultureInfo.InvariantCulture));
                                    textWritter.WriteEndAttribute();


                                    textWritter.WriteStartAttribute(STR_TONE_PHASE_TYPE);
                                    textWritter.WriteValue(multiToneSegment.TonePhaseType.ToString());
                                    textWritter.WriteEndAttribute();

                                    textWritter.WriteStartAttribute(STR_NODE_LENGTH);
                                    // The parser reads exactly this many MultiToneNode children,
                                    // so this count and the loop below must stay in step.
                                    textWritter.WriteValue(multiToneSegment.Tnode.Count.ToString(CultureInfo.InvariantCulture));
                                    textWritter.WriteEndAttribute();

                                    for (int i = 0; i < multiToneSegment.Tnode.Count; i++)
                                    {
                                        // Must equal STR_MULTITONENODE, the name the parser and
                                        // scanner look for.
                                        textWritter.WriteStartElement("MultiToneNode");

                                        textWritter.WriteStartAttribute(STR_TONE_NUMBER);
                                        textWritter.WriteValue(multiToneSegment.Tnode[i].ToneNumber.ToString(CultureInfo.InvariantCulture));
                                        textWritter.WriteEndAttribute();

                                        textWritter.WriteStartAttribute(STR_TONE_FREQ);
                                        textWritter.WriteValue(multiToneSegment.Tnode[i].CenterFreq.ToString(CultureInfo.InvariantCulture));
                                        textWritter.WriteEndAttribute();

                                        textWritter.WriteStartAttribute(STR_TONENODE_PHASE);
                                        textWritter.WriteValue(multiToneSegment.Tnode[i].Phase.ToString(CultureInfo.InvariantCulture));
                                        textWritter.WriteEndAttribute();

                                        textWritter.WriteStartAttribute(STR_TONE_ONOFF);
                                        textWritter.WriteValue(multiToneSegment.Tnode[i].ToneOnOff.ToString(CultureInfo.InvariantCulture));
                                        textWritter.WriteEndAttribute();

                                        textWritter.WriteEndElement();//MultiNode end
                                    }
                                }
                                break;
                            case enumWaveType.StairStep:
                                textWritter.WriteStartAttribute(STR_STEP_COUNT);
                                textWritter.WriteValue((oSegment as IStairStepSegment).StepCount.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();
                                break;
                            case enumWaveType.TrapezoidalWave:
                                textWritter.WriteStartAttribute(STR_RISE_SAMPLES);
                                textWritter.WriteValue((oSegment as ITrapezoidalSegment).RiseSamples.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();

                                textWritter.WriteStartAttribute(STR_FALL_SAMPLES);
                                textWritter.WriteValue((oSegment as ITrapezoidalSegment).FallSamples.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();

                                textWritter.WriteStartAttribute(STR_HOLD_SAMPLES);
                                textWritter.WriteValue((oSegment as ITrapezoidalSegment).HoldSamples.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();

                                textWritter.WriteStartAttribute(STR_DELAY_SAMPLES);
                                textWritter.WriteValue((oSegment as ITrapezoidalSegment).DelaySamples.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();
                                break;

                            case enumWaveType.SerialDataWave:
                                textWritter.WriteStartAttribute(STR_USER_DATA);
                                textWritter.WriteValue((oSegment as ISerialSegment).UserData.ToString(CultureInfo.InvariantCulture));
                                textWritter.WriteEndAttribute();

                                break;

                            // The segment writes its own content; the parser reads it back as
                            // base64 holding TotalSamples floats of 4 bytes each.
                            case enumWaveType.ARBWAVE:
                                oSegment.WriteData(textWritter);
                                break;
                        }
                        // Closes the Segment element; the outer end call closes the Channel.
                        textWritter.WriteEndElement();
                    }
                    textWritter.WriteEndElement();
                }
                textWritter.WriteEndElement();
                textWritter.WriteEndDocument();
                textWritter.Close();
            }
        }

        /// <summary>
        /// Parses the whole file without decoding arbitrary samples, keeps only the side effect on
        /// MetaData and returns that same dictionary object, so later reads on this instance change
        /// what the caller holds.
        /// </summary>
        public IDictionary<enumMetaDataParams, Object> ReadMetaData()
        {
            _ReadSegmentData = false;
            ReadSegmentsList();
            _ReadSegmentData = true;
            return MetaData;
        }

        /// <summary>
        /// Flow for every read: detect the version, refuse files newer than the writer's, dispatch
        /// by exact version string, then update channel and point counts. Example: "2.02.00" gives
        /// 2.01 - 2.02 = -0.01, below the tolerance, so a warning FileException is thrown; the
        /// small tolerance absorbs float rounding when both values are equal.
        /// </summary>
        public IDictionary<enumChannelID, IList<ISegment>> ReadSegmentsList()
        {
            IDictionary<enumChannelID, IList<ISegment>> oSegmentsListDictionary = null;
            string strFileVersion = GetFileVersion();

            if ((GetLatestFileVersionValue() - GetFileVersionValue(strFileVersion)) < -0.000001)
            {
                throw new FileException(enumEventType.eWarning, ResourceLocator.GetString("message_error_File_version"), null);
            }
            // Only the three exact strings are parsed; a version that passes the numeric test but
            // matches none of them, such as "2.01.05", reaches the final branch.
            if (strFileVersion.Equals(WVF_OLD_FILE_VERSION_01_00_00))
                oSegmentsListDictionary = ReadFileVersion_WVF_OLD_FILE_VERSION_01_00_00();
            else if (strFileVersion.Equals(WVF_FILE_VERSION_02_00_00))
                oSegmentsListDictionary = ReadFileVersion_WVF_FILE_VERSION_02_00_00();
            else if (strFileVersion.Equals(WVF_FILE_VERSION_LATEST))
                oSegmentsListDictionary = ReadFileVersion_WVF_FILE_VERSION_02_01_00();
            else
                System.Diagnostics.Debug.Assert(false, "Please add this new value in ReadSegmentsList");

            // Runs after every parse, so eDataPointCount always reflects the most recent read.
            UpdateMetaData(oSegmentsListDictionary);
            return oSegmentsListDictionary;
        }

        /// <summary>
        /// Parses the file, then renders the chosen channel's segments back to back into one new
        /// array sized from the Channel1 total stored by UpdateMetaData. Each segment releases its
        /// memory right after generating, and the dictionary is cleared before returning.
        /// </summary>
        public float[] GetDataPoints(enumChannelID eCh)
        {
            float[] arr = null;
            IDictionary<enumChannelID, IList<ISegment>> oSegmentsListDictionary;
            oSegmentsListDictionary = ReadSegmentsList();
            int nDataCount = (int)(MetaData[enumMetaDataParams.eDataPointCount]);
            // Two allocation attempts: if the first fails, a full collection and a 10 ms pause
            // precede the second; if that also fails, arr stays null and OutOfMemoryException is
            // thrown below.
            int tryCount = 2;
            while (tryCount > 0)
            {
                try
                {
                    tryCount--;
                    arr = new float[nDataCount];
                }
                catch
                {
                    GC.Collect();
                    System.Threading.Thread.Sleep(10);
                    continue;
                }
                break;
            }
            if (arr == null) throw new OutOfMemoryException();


            int index = 0;
            // A channel missing from the file throws KeyNotFoundException here.
            foreach (ISegment s in oSegmentsListDictionary[eCh])
            {
                SubArray<float> arrBuffer = new SubArray<float>(arr, index, s.DataSamplesCount);
                s.GenerateData(arrBuffer);
                index = index + s.DataSamplesCount;
                s.ReleaseSegmentMemory();
            }

            oSegmentsListDictionary.Clear();
            return arr;
        }

        /// <summary>
        /// Renders every channel into one array, channels one after another in key enumeration
        /// order. With more than one channel the array is twice the Channel1 total: two channels of
        /// 1000 samples each give 2000 floats, the first channel filling 0..999 and the second
        /// 1000..1999.
        /// </summary>
        public float[] GetDataPoints()
        {
            float[] arr = null;
            IDictionary<enumChannelID, IList<ISegment>> oSegmentsListDictionary;
            oSegmentsListDictionary = ReadSegmentsList();
            int nDataCount = (int)(MetaData[enumMetaDataParams.eDataPointCount]);
            int tryCount = 2;
            while (tryCount > 0)
            {
                try
                {
                    tryCount--;
                    if ((int)(MetaData[enumMetaDataParams.eChannelcount]) > 1)
                        arr = new float[checked(nDataCount * 2)];
                    else
                        arr = new float[nDataCount];
                }
                catch
                {
                    GC.Collect();
                    System.Threading.Thread.Sleep(10);
                    continue;
                }
                break;
            }
            if (arr == null) throw new OutOfMemoryException();

            int index = 0;
            foreach (enumChannelID eChannel in oSegmentsListDictionary.Keys)
            {
                foreach (ISegment s in oSegmentsListDictionary[eChannel])
                {
                    SubArray<float> arrBuffer = new SubArray<float>(arr, index, s.DataSamplesCount);
                    s.GenerateData(arrBuffer);
                    index = index + s.DataSamplesCount;
                    s.ReleaseSegmentMemory();
                }
            }

            oSegmentsListDictionary.Clear();
            return arr;
        }

        /// <summary>
        /// Parses without decoding arbitrary samples and returns one channel's segment list; a
        /// channel absent from the file throws KeyNotFoundException.
        /// </summary>
        public IList<ISegment> ReadSegmentsDescription(enumChannelID oChannel)
        {
            _ReadSegmentData = false;
            IDictionary<enumChannelID, IList<ISegment>> oSegmentsListDictionary
                        = ReadSegmentsList();
            _ReadSegmentData = true;
            return oSegmentsListDictionary[oChannel];
        }

        /// <summary>
        /// Parses the file with a render target set, so every segment writes its samples into the
        /// caller's arrays as it is read; the parsed list is discarded. The map needs an entry for
        /// every channel in the file, each large enough for that channel's total, and the target is
        /// cleared again once ReadSegmentsList returns.
        /// </summary>
        public void LoadSegmentData(IDictionary<enumChannelID, SubArray<float>> mapCh2DataArray)
        {
            _mapCh2DataArray = mapCh2DataArray;
            _ReadSegmentData = true;
            ReadSegmentsList();
            _mapCh2DataArray = null;
        }

        /// <summary>
        /// The setter replaces the whole dictionary, so a caller can pre-fill instrument and
        /// sampling rate before WriteSegments.
        /// </summary>
        public IDictionary<enumMetaDataParams, object> MetaData
        {
            get { return _metaData; }
            set { _metaData = value; }
        }

        #endregion


        /// <summary>
        /// Thrown only by DoesCommaExists and caught only in UpdateCultureForReading, where it ends
        /// the scan at the first comma found.
        /// </summary>
        private class CommaExistsException : Exception
        {
            public CommaExistsException()
            {

            }
        }

    }


}
