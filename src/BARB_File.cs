using System;
using System.Collections.Generic;
using System.IO;
using Keysight.Wfe.Common;

namespace Keysight.Wfe.FileOperations
{
    /// <summary>
    /// The .arb header followed by the samples as little-endian 16-bit integers.
    /// </summary>
    public class BARB_File : ARB_File, IBARBData_File
    {
        public BARB_File(string strFilePath) : base(strFilePath)
        {
        }

        public override enumFileType FileType
        {
            get { return enumFileType.eBARB; }
        }

        public void WriteSegments(IDictionary<enumChannelID, short[]> fDataPts, float fMin, float fMax)
        {
            WriteFile(fDataPts[enumChannelID.Channel1], fMin, fMax);
        }

        /// <summary>
        /// Writes this waveform, whatever its format, as a .barb beside it, mapped onto the range and
        /// scale given so that every step of a sequence shares them.
        /// </summary>
        public void CopyFileTo(float minVolt, float maxVolt, float scaleFactor)
        {
            float[] fDataPoints = FileFactory.GetFileForSeq(FileName).GetDataPoints(enumChannelID.Channel1);
            BARB_File oCopy = new BARB_File(Path.ChangeExtension(FileName, ".barb"));
            oCopy.MetaData = MetaData;
            IDictionary<enumChannelID, short[]> oShorts = new Dictionary<enumChannelID, short[]>();
            oShorts[enumChannelID.Channel1] = ToShorts(fDataPoints, minVolt, scaleFactor);
            oCopy.WriteSegments(oShorts, minVolt, maxVolt);
        }

        protected override void WriteShorts(Stream oStream, short[] shorts)
        {
            BinaryWriter oWriter = new BinaryWriter(oStream);
            foreach (short s in shorts)
                oWriter.Write(s);
            oWriter.Flush();
        }

        protected override short[] ReadShorts(byte[] bytes, int nStart, int count)
        {
            short[] shorts = new short[count];
            for (int i = 0; i < count; i++)
                shorts[i] = BitConverter.ToInt16(bytes, nStart + i * sizeof(short));
            return shorts;
        }
    }
}
