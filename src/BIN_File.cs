/*
 * Imports header-less files of 32-bit float samples: it skips a set number of leading bytes, reads
 * a set count for each channel in turn, and converts from the chosen byte order. The caller sets
 * SkipBytes, PointsCountCh1Ch2, Endian and MaxLimitsToImport before reading. Writing emits every
 * channel's samples in ascending channel order, so reading the output back needs those channel
 * lengths as the counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Keysight.Wfe.Common;
using Keysight.Wfe.Diagnostic;
using Keysight.Wfe.Resources;
using Keysight.Wfe.WaveformLibrary;

namespace Keysight.Wfe.FileOperations
{
    /// <summary>
    /// Raw 32-bit float samples in volts, with no header: the channels one after the other.
    /// </summary>
    public class BIN_File : IImportFile
    {
        public BIN_File(string strFilePath)
        {
            FileName = strFilePath;
        }

        public enumFileType FileType
        {
            get { return enumFileType.eBIN; }
        }

        public string FileName { get; private set; }
        public enumSettings Settings { get; set; }
        public enumDataDelimiter DataDelimiter { get; set; }

        /// <summary>
        /// Samples to read for the first and the second channel; 0 reads none.
        /// </summary>
        public int[] PointsCountCh1Ch2 { get; set; }
        /// <summary>
        /// Byte order of the file; samples are reversed in place when it differs from the
        /// machine's.
        /// </summary>
        public enumEndian Endian { get; set; }
        /// <summary>
        /// Header bytes skipped before the first channel.
        /// </summary>
        public int SkipBytes { get; set; }
        public string Instrument { get; set; }
        /// <summary>
        /// Samples kept for each channel at most.
        /// </summary>
        public int MaxLimitsToImport { get; set; }

        public float[] ReadSegments(enumChannelID eChannelID)
        {
            // The channel must have had a nonzero count, or it has no key in the list.
            return ReadSegmentsList(eChannelID)[eChannelID][0].GenerateData();
        }

        /// <summary>
        /// Skips SkipBytes, then reads PointsCountCh1Ch2[0] samples for the given channel and
        /// PointsCountCh1Ch2[1] for the next.
        /// </summary>
        public IDictionary<enumChannelID, IList<ISegment>> ReadSegmentsList(enumChannelID eChannelID)
        {
            IDictionary<enumChannelID, IList<ISegment>> oDataSegmentList = new Dictionary<enumChannelID, IList<ISegment>>();
            byte[] bytes = File.ReadAllBytes(FileName);
            long nStart = SkipBytes;
            // The check, the offset and the channel advance happen even when MaxLimitsToImport
            // cuts a channel short. For example, with SkipBytes 16, counts {1000, 1000} and a
            // limit of 500, Channel1 reads 500 floats from byte 16, and Channel2 still starts at
            // 16 + 4000 = 4016.
            foreach (int count in PointsCountCh1Ch2)
            {
                if (count > 0)
                {
                    // The long arithmetic keeps count * 4 from overflowing int before the
                    // comparison with the file length.
                    if (nStart + (long)count * sizeof(float) > bytes.Length)
                        throw new ImportFileException(enumModuleType.ImportExport, enumEventType.MIN,
                            ResourceLocator.GetString("message_InvalidDataImport"));
                    float[] fDataPoints = new float[Math.Min(count, MaxLimitsToImport)];
                    for (int i = 0; i < fDataPoints.Length; i++)
                    {
                        int nIndex = (int)nStart + i * sizeof(float);
                        // True for a big-endian file on a little-endian machine, or a
                        // little-endian file on a big-endian one; reversing the buffer's bytes
                        // lets BitConverter read them in machine order.
                        if ((Endian == enumEndian.eBigEndian) == BitConverter.IsLittleEndian)
                            Array.Reverse(bytes, nIndex, sizeof(float));
                        fDataPoints[i] = BitConverter.ToSingle(bytes, nIndex);
                    }
                    oDataSegmentList.Add(eChannelID, new List<ISegment> { new ARBSegment(fDataPoints) });
                    nStart += (long)count * sizeof(float);
                }
                // The channel advances even for a zero count, so counts {0, 500} put the samples
                // in Channel2 and leave Channel1 absent.
                eChannelID++;
            }
            return oDataSegmentList;
        }

        /// <summary>
        /// Writes each channel's samples in turn, little-endian.
        /// </summary>
        public void WriteSegments(IDictionary<enumChannelID, IList<ISegment>> oSegmentListDitionary, enumChannelID eChannelID)
        {
            using (BinaryWriter oWriter = new BinaryWriter(new FileStream(FileName, FileMode.Create, FileAccess.Write)))
            {
                // Channels go out in ascending order, with their segments concatenated and no
                // separator or length.
                foreach (enumChannelID eChannel in oSegmentListDitionary.Keys.OrderBy(eKey => eKey))
                {
                    foreach (ISegment oSegment in oSegmentListDitionary[eChannel])
                    {
                        foreach (float fValue in oSegment.GenerateData())
                            oWriter.Write(fValue);
                    }
                }
            }
        }
    }
}
