/*
 * Reads and writes a one-channel waveform stored as an ASCII header of key:value lines, a data
 * line, and then samples stored as signed 16-bit counts. Every read goes through ReadVolts, which
 * parses the header into MetaData and converts the counts to volts. As a result, ReadMetaData,
 * GetDataPoints, ReadSegmentsList and LoadSegmentData each read the whole file again. Writing
 * scales Channel1's volts to counts with ToShorts and passes them to WriteFile, which needs
 * MetaData's sampling rate set first. The virtual WriteShorts and ReadShorts hold the sample
 * encoding, which here is one decimal number a line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Keysight.Wfe.Common;
using Keysight.Wfe.WaveformLibrary;

namespace Keysight.Wfe.FileOperations
{
    /// <summary>
    /// One-channel waveform: a text header, then its samples as shorts, one a line. A short s
    /// stands for Low + (s + 32767) * (High - Low) / 65534 volts.
    /// </summary>
    public class ARB_File : IData_File
    {
        protected const string FILE_FORMAT_VERSION = "1.10";
        /// <summary>
        /// Number of count steps from -32767 to 32767. The count -32767 maps to Low, 32767 maps to
        /// High, and 0 maps to the midpoint: with Low -1 and High 1, 0 gives -1 + 32767 * 2 / 65534
        /// = 0.
        /// </summary>
        protected const double SHORT_SPAN = 65534;
        protected const int SHORT_LOWEST = -32767;

        public ARB_File(string strFilePath)
        {
            FileName = strFilePath;
            // Starts empty and is filled by each read, so the sampling rate that WriteFile needs
            // must come from a read or be assigned before writing.
            MetaData = new Dictionary<enumMetaDataParams, object>();
        }

        #region IFile Members

        public IDictionary<enumMetaDataParams, object> MetaData { get; set; }

        public virtual enumFileType FileType
        {
            get { return enumFileType.eARB; }
        }

        public string FileName { get; private set; }

        #endregion

        #region IData_File Members

        /// <summary>
        /// Writes Channel1's samples over the range from their smallest to their largest.
        /// </summary>
        public void WriteSegments(IDictionary<enumChannelID, IList<ISegment>> oSegmentListDitionary)
        {
            // Concatenates every segment of Channel1 and ignores other channels; Channel1 must
            // hold at least one sample, since Min and Max throw on an empty sequence.
            float[] fDataPoints = oSegmentListDitionary[enumChannelID.Channel1].SelectMany(oSegment => oSegment.GenerateData()).ToArray();
            float fMin = fDataPoints.Min();
            float fMax = fDataPoints.Max();
            // A flat waveform writes all-zero counts instead of dividing by a zero range; Low
            // equals High in the header, so reading back gives Low for every sample. Otherwise,
            // for points 0, 1, 2 the scale is 65534 / 2 = 32767, so 1 V maps to 0 and 2 V maps to
            // 32767.
            short[] shorts = fMax == fMin ? new short[fDataPoints.Length]
                : ToShorts(fDataPoints, fMin, SHORT_SPAN / ((double)fMax - fMin));
            WriteFile(shorts, fMin, fMax);
        }

        public float[] GetDataPoints()
        {
            return ReadVolts();
        }

        public float[] GetDataPoints(enumChannelID Ch)
        {
            // The result holds only Channel1, so asking for another channel fails at the
            // dictionary lookup.
            return ReadSegmentsList()[Ch][0].GenerateData();
        }

        public IDictionary<enumChannelID, IList<ISegment>> ReadSegmentsList()
        {
            IList<ISegment> oSegments = new List<ISegment> { new ARBSegment(ReadVolts()) };
            return new Dictionary<enumChannelID, IList<ISegment>> { { enumChannelID.Channel1, oSegments } };
        }

        public IDictionary<enumMetaDataParams, object> ReadMetaData()
        {
            // The volts are discarded; the call runs only for its effect of refilling MetaData
            // from the header.
            ReadVolts();
            return MetaData;
        }

        public IList<ISegment> ReadSegmentsDescription(enumChannelID oChannel)
        {
            return ReadSegmentsList()[oChannel];
        }

        public void LoadSegmentData(IDictionary<enumChannelID, SubArray<float>> mapCh2DataArray)
        {
            // Copies the samples into Channel1's canvas starting at index 0.
            float[] fDataPoints = ReadVolts();
            SubArray<float> arrayCanvas = mapCh2DataArray[enumChannelID.Channel1];
            for (int i = 0; i < fDataPoints.Length; i++)
                arrayCanvas[i] = fDataPoints[i];
        }

        #endregion

        /// <summary>
        /// s = round((v - fMin) * dScale) - 32767.
        /// </summary>
        protected static short[] ToShorts(float[] fDataPoints, float fMin, double dScale)
        {
            // Math.Round rounds halves to even. The result stays in -32767..32767 while v lies
            // within fMin..fMin + 65534 / dScale.
            return fDataPoints.Select(v => (short)(Math.Round((v - fMin) * dScale) + SHORT_LOWEST)).ToArray();
        }

        protected void WriteFile(short[] shorts, float fMin, float fMax)
        {
            StringBuilder oHeader = new StringBuilder();
            AppendHeaderLine(oHeader, Constants.FILE_FORMAT, FILE_FORMAT_VERSION);
            // The checksum is always written as 0.
            AppendHeaderLine(oHeader, Constants.CHECKSUM, "0");
            AppendHeaderLine(oHeader, Constants.CHANNEL_COUNT, "1");
            // The "R" format makes the values read back as the same double and float when
            // ReadVolts parses them.
            AppendHeaderLine(oHeader, Constants.SAMPLE_RATE, Convert.ToDouble(MetaData[enumMetaDataParams.eSamplingRate]).ToString("R", CultureInfo.InvariantCulture));
            AppendHeaderLine(oHeader, Constants.HIGH_LEVEL, fMax.ToString("R", CultureInfo.InvariantCulture));
            AppendHeaderLine(oHeader, Constants.LOW_LEVEL, fMin.ToString("R", CultureInfo.InvariantCulture));
            AppendHeaderLine(oHeader, Constants.DATA_TYPE, "\"short\"");
            AppendHeaderLine(oHeader, Constants.FILTER, "\"normal\"");
            AppendHeaderLine(oHeader, Constants.ARB_DATA_POINTS, shorts.Length.ToString(CultureInfo.InvariantCulture));
            // ReadVolts stops at this line, and the samples begin on the byte right after its line
            // feed.
            oHeader.Append(Constants.DATA + "\r\n");

            // FileMode.Create replaces any existing file. The header goes out first as raw ASCII
            // bytes, so WriteShorts appends right after it on the same stream.
            using (FileStream oStream = new FileStream(FileName, FileMode.Create, FileAccess.Write))
            {
                byte[] bytes = Encoding.ASCII.GetBytes(oHeader.ToString());
                oStream.Write(bytes, 0, bytes.Length);
                WriteShorts(oStream, shorts);
            }
        }

        protected virtual void WriteShorts(Stream oStream, short[] shorts)
        {
            StreamWriter oWriter = new StreamWriter(oStream, Encoding.ASCII);
            oWriter.NewLine = "\r\n";
            foreach (short s in shorts)
                oWriter.WriteLine(s.ToString(CultureInfo.InvariantCulture));
            // The writer is flushed rather than disposed, so the FileStream stays open until
            // WriteFile's using block closes it.
            oWriter.Flush();
        }

        /// <summary>
        /// The count shorts that start at byte offset nStart.
        /// </summary>
        protected virtual short[] ReadShorts(byte[] bytes, int nStart, int count)
        {
            // Decodes everything after the header, drops empty lines so CR LF pairs split cleanly,
            // and parses at most count values; lines beyond count are ignored.
            return Encoding.ASCII.GetString(bytes, nStart, bytes.Length - nStart)
                .Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Take(count).Select(str => short.Parse(str, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// Reads the header into MetaData, and the samples as volts.
        /// </summary>
        private float[] ReadVolts()
        {
            byte[] bytes = File.ReadAllBytes(FileName);
            IDictionary<string, string> oHeader = new Dictionary<string, string>();
            int nStart = 0;
            while (true)
            {
                // The header is scanned as bytes rather than through a text reader, so nStart ends
                // at the exact byte offset of the data, which the binary override relies on.
                int nEnd = Array.IndexOf(bytes, (byte)'\n', nStart);
                string strLine = Encoding.ASCII.GetString(bytes, nStart, nEnd - nStart).TrimEnd('\r');
                nStart = nEnd + 1;
                if (strLine == Constants.DATA)
                    break;
                int nColon = strLine.IndexOf(':');
                // The line is split at its first colon; lines without a colon, or starting with
                // one, are skipped, and a repeated key keeps its last value.
                if (nColon > 0)
                    oHeader[strLine.Substring(0, nColon)] = strLine.Substring(nColon + 1);
            }

            float fHigh = float.Parse(oHeader[Constants.HIGH_LEVEL], CultureInfo.InvariantCulture);
            float fLow = float.Parse(oHeader[Constants.LOW_LEVEL], CultureInfo.InvariantCulture);
            int count = int.Parse(oHeader[Constants.ARB_DATA_POINTS], CultureInfo.InvariantCulture);
            MetaData[enumMetaDataParams.eSamplingRate] = double.Parse(oHeader[Constants.SAMPLE_RATE], CultureInfo.InvariantCulture);
            MetaData[enumMetaDataParams.eChannelcount] = int.Parse(oHeader[Constants.CHANNEL_COUNT], CultureInfo.InvariantCulture);
            MetaData[enumMetaDataParams.eDataPointCount] = count;
            MetaData[enumMetaDataParams.eMaxVal] = fHigh;
            MetaData[enumMetaDataParams.eMinVal] = fLow;

            double dVoltsPerCount = ((double)fHigh - fLow) / SHORT_SPAN;
            // For example, with Low 0, High 2 and s = 32767, the result is 0 + 65534 * (2 / 65534)
            // = 2 V.
            return ReadShorts(bytes, nStart, count).Select(s => (float)(fLow + (s - SHORT_LOWEST) * dVoltsPerCount)).ToArray();
        }

        private static void AppendHeaderLine(StringBuilder oHeader, string strKey, string strValue)
        {
            oHeader.Append(strKey + ":" + strValue + "\r\n");
        }
    }
}
