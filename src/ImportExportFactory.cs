/*
 * Chooses a reader or writer for waveform data from the file extension. Import handles BIN files
 * with binary options and sends every other extension to a delimited text parser; Export supports
 * CSV and BIN. Options arrive as an untyped settings dictionary, so each key a branch reads must
 * be present and convertible.
 */
using Keysight.Wfe.WaveformLibrary;
using Keysight.Wfe.Common;
using System;
using System.Collections.Generic;
using System.IO;


namespace Keysight.Wfe.FileOperations
{
    public static class ImportExportFactory
    {
        public static IDictionary<enumChannelID, IList<ISegment>> Import(IDictionary<enumImportExportSettings, object> settings, string fileName)
        {
            try
            {
                // FileInfo only parses the name here; the extension, including its dot, picks the
                // file type.
                FileInfo oFileInfo = new FileInfo(fileName);
                enumFileType eFileType = FileUtility.GetFileTypeFromExt(oFileInfo.Extension);
                switch (eFileType)
                {
                    // The BIN branch reads ePointsCountCh1, ePointsCountCh2, eEndian,
                    // eBytesToSkip, eInstrument and eMaximumSamples; eEndian must hold an
                    // enumEndian and eInstrument a string, since they are cast rather than
                    // converted.
                    case enumFileType.eBIN:
                        return new BIN_File(fileName)
                        {
                            PointsCountCh1Ch2 = new int[] { Convert.ToInt32(settings[enumImportExportSettings.ePointsCountCh1]), Convert.ToInt32(settings[enumImportExportSettings.ePointsCountCh2]) },
                            Endian = (enumEndian)settings[enumImportExportSettings.eEndian],
                            SkipBytes = Convert.ToInt32(settings[enumImportExportSettings.eBytesToSkip]),
                            Instrument = (string)settings[enumImportExportSettings.eInstrument],
                            MaxLimitsToImport = Convert.ToInt32(settings[enumImportExportSettings.eMaximumSamples])
                        }.ReadSegmentsList(enumChannelID.Channel1);
                }
                // Any extension other than BIN, including unknown ones, is parsed as delimited
                // text; eDelimetersList must be a string array and eSelectedIndexes an ArrayList.
                var oCustomTextFieldParser = new CustomTextFieldParser(fileName);
                oCustomTextFieldParser.SetDelimiters((string[])settings[enumImportExportSettings.eDelimetersList]);
                return oCustomTextFieldParser.ReadSegmentsList(
                Convert.ToSingle(settings[enumImportExportSettings.eMinVoltage]),
                Convert.ToSingle(settings[enumImportExportSettings.eMaxVoltage]),
                Convert.ToInt32(settings[enumImportExportSettings.eMinimumSamples]),
                Convert.ToInt32(settings[enumImportExportSettings.eMaximumSamples]),
                Convert.ToInt32(settings[enumImportExportSettings.eRowsToSkipFromTop]),
                (System.Collections.ArrayList)settings[enumImportExportSettings.eSelectedIndexes]);
            }
            catch (ImportFileException ex)
            {
                // Rethrows import errors to the caller; other exception types are not caught and
                // propagate as they are.
                throw ex;
            }
        }

        /// <summary>
        /// Writes segments as CSV or BIN, chosen by extension. Other extensions write nothing, and
        /// a write error reaches the caller.
        /// </summary>
        public static void Export(IDictionary<enumChannelID, IList<ISegment>> oSegmentListDitionary, string fileName, IDictionary<enumImportExportSettings, object> settings)
        {
            IImportFile oImportFileWrite = null;
            try
            {
                FileInfo oFileInfo = new FileInfo(fileName);
                enumFileType eFileType = FileUtility.GetFileTypeFromExt(oFileInfo.Extension);
                string strFileExt = oFileInfo.Extension.TrimStart(new char[] { '.' });

                switch (eFileType)
                {
                    case enumFileType.eCSV:
                        oImportFileWrite = new CSV_File(fileName);
                        break;
                    case enumFileType.eBIN:
                        oImportFileWrite = new BIN_File(fileName);
                        break;
                }

                if (oImportFileWrite != null)
                {
                    // Every write uses default settings, a comma delimiter and Channel1 as the
                    // channel argument.
                    oImportFileWrite.Settings = enumSettings.eDefault;
                    oImportFileWrite.DataDelimiter = enumDataDelimiter.eComma;
                    oImportFileWrite.WriteSegments(oSegmentListDitionary, enumChannelID.Channel1);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
