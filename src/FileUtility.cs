/*
 * Maps file extensions to file types, and gathers the metadata and thumbnail for a waveform that a
 * sequence step uses. It copies waveforms between formats by reading segments through FileFactory
 * and saving them under the destination's extension. It also converts raw integers and bytes to
 * floats. GetMetaDataForFile reads the points once, completes Min and Max from them where the file
 * gives none, and draws a 64 by 32 preview.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Keysight.Wfe.Common;
using Keysight.Wfe.WaveformLibrary;

namespace Keysight.Wfe.FileOperations
{
    public static class FileUtility
    {
        private const int THUMBNAIL_WIDTH = 64;
        private const int THUMBNAIL_HEIGHT = 32;

        public static enumFileType GetFileTypeFromExt(string strExtension)
        {
            // The match ignores case and includes the dot, so ".ARB" gives eARB; a missing or
            // unknown extension gives eNotSpecified.
            switch (strExtension.ToLowerInvariant())
            {
                case ".arb": return enumFileType.eARB;
                case ".barb": return enumFileType.eBARB;
                case ".bin": return enumFileType.eBIN;
                case ".csv": return enumFileType.eCSV;
                case ".dseq": return enumFileType.eDSEQ;
                case ".seq": return enumFileType.eSEQ;
                case ".wvf": return enumFileType.eWVF;
                case ".wsp": return enumFileType.eWSP;
                default: return enumFileType.eNotSpecified;
            }
        }

        public static enumFileType GetFileTypeFromPath(string strFilePath)
        {
            return GetFileTypeFromExt(Path.GetExtension(strFilePath));
        }

        /// <summary>
        /// A single waveform: .wvf, .arb or .barb.
        /// </summary>
        public static bool IsWaveformTypeFormat(string strFilePath)
        {
            enumFileType eFileType = GetFileTypeFromPath(strFilePath);
            // .bin and .csv are excluded.
            return eFileType == enumFileType.eWVF || eFileType == enumFileType.eARB || eFileType == enumFileType.eBARB;
        }

        /// <summary>
        /// The file's metadata, with its smallest and largest point where the file gives none, and a
        /// thumbnail of its points.
        /// </summary>
        public static IDictionary<enumMetaDataParams, object> GetMetaDataForFile(string strFilePath)
        {
            IData_File oFile = FileFactory.GetFileForSeq(strFilePath);
            // Reading the data points fills the file's metadata as ReadMetaData would, so the file
            // is read once.
            float[] fDataPoints = oFile.GetDataPoints();
            IDictionary<enumMetaDataParams, object> oMetaData = oFile.MetaData;
            // Both values are recomputed if either is missing; a .arb supplies them from its
            // header levels.
            if (!oMetaData.ContainsKey(enumMetaDataParams.eMinVal) || !oMetaData.ContainsKey(enumMetaDataParams.eMaxVal))
            {
                oMetaData[enumMetaDataParams.eMinVal] = fDataPoints.Min();
                oMetaData[enumMetaDataParams.eMaxVal] = fDataPoints.Max();
            }
            // The file object's own dictionary is returned, with the thumbnail added.
            oMetaData[enumMetaDataParams.eThumbnail] = DrawThumbnail(fDataPoints);
            return oMetaData;
        }

        /// <summary>
        /// Saves the source's segments to the destination, whose extension picks the format.
        /// </summary>
        public static void CopyFileForSeq(string strSourcePath, string strDestPath, object oMetaData)
        {
            IData_File oSource = FileFactory.GetFileForSeq(strSourcePath);
            FileFactory.SaveWaveformFile(strDestPath, oSource.ReadSegmentsList(), (IDictionary<enumMetaDataParams, object>)oMetaData);
        }

        /// <summary>
        /// Saves the source's segments to the destination with the source's own metadata at another
        /// sample rate.
        /// </summary>
        public static void CopyFileForSeq(string strSourcePath, string strDestPath, double dSampleRate)
        {
            IData_File oSource = FileFactory.GetFileForSeq(strSourcePath);
            // Segments are read before MetaData is copied; for a .arb that read is what fills
            // MetaData, including the sample rate.
            IDictionary<enumChannelID, IList<ISegment>> oSegments = oSource.ReadSegmentsList();
            // A copy, so replacing the rate leaves the source object's metadata unchanged.
            IDictionary<enumMetaDataParams, object> oMetaData = new Dictionary<enumMetaDataParams, object>(oSource.MetaData);
            oMetaData[enumMetaDataParams.eSamplingRate] = dSampleRate;
            FileFactory.SaveWaveformFile(strDestPath, oSegments, oMetaData);
        }

        /// <summary>
        /// Full-scale integers to floats in -1..1.
        /// </summary>
        public static float[] ConvertIntToFloat(int[] iArray)
        {
            // Int32.MaxValue gives 1, and 1073741824 gives about 0.5.
            return iArray.Select(iData => (float)(Convert.ToDouble(iData) / Int32.MaxValue)).ToArray();
        }

        /// <summary>
        /// Every 4 little-endian bytes to a float.
        /// </summary>
        public static float[] BytesToFloat(byte[] bytes)
        {
            // Trailing bytes short of a whole float are dropped: 10 bytes give 2 floats.
            // BitConverter reads in machine byte order.
            float[] fArray = new float[bytes.Length / sizeof(float)];
            for (int i = 0; i < fArray.Length; i++)
                fArray[i] = BitConverter.ToSingle(bytes, i * sizeof(float));
            return fArray;
        }

        private static Image DrawThumbnail(float[] fDataPoints)
        {
            Bitmap oBitmap = new Bitmap(THUMBNAIL_WIDTH, THUMBNAIL_HEIGHT);
            using (Graphics oGraphics = Graphics.FromImage(oBitmap))
            {
                oGraphics.Clear(Color.White);
                // At most 64 samples are drawn; a waveform with fewer than 2 samples leaves the
                // image blank white.
                int nPoints = Math.Min(fDataPoints.Length, THUMBNAIL_WIDTH);
                if (nPoints > 1)
                {
                    float fMin = fDataPoints.Min();
                    float fRange = fDataPoints.Max() - fMin;
                    PointF[] oPoints = new PointF[nPoints];
                    for (int i = 0; i < nPoints; i++)
                    {
                        // Spreads the picks evenly and always includes the first and last samples.
                        // For 1000 points and 64 picks, i = 1 takes index 999 / 63 = 15 and i = 63
                        // takes 999. The long arithmetic keeps the product from overflowing.
                        float fValue = fDataPoints[(long)i * (fDataPoints.Length - 1) / (nPoints - 1)];
                        // Image y grows downward, so the largest value maps to the top row; a flat
                        // waveform is drawn across the middle.
                        float y = fRange == 0 ? 0.5f : 1 - (fValue - fMin) / fRange;
                        oPoints[i] = new PointF(i * (THUMBNAIL_WIDTH - 1f) / (nPoints - 1), y * (THUMBNAIL_HEIGHT - 1));
                    }
                    oGraphics.DrawLines(Pens.Blue, oPoints);
                }
            }
            // The bitmap is not disposed here; it passes to the caller through the metadata.
            return oBitmap;
        }
    }
}
