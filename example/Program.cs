using System;
using System.Globalization;
using System.Linq;
using Keysight.Wfe.Common;
using Keysight.Wfe.FileOperations;

namespace Example
{
    /// <summary>
    /// Opens a waveform file, prints what it holds, and saves its segments in the format of the
    /// output file's extension (.wvf, .arb or .barb).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Example.exe <input waveform> <output waveform>");
                return 2;
            }

            IData_File oInput = (IData_File)FileFactory.GetFileObject(args[0]);
            float[] fDataPoints = oInput.GetDataPoints();
            var oMetaData = oInput.ReadMetaData();
            CultureInfo oCulture = CultureInfo.InvariantCulture;
            Console.WriteLine("File type:      " + oInput.FileType);
            Console.WriteLine("Channels:       " + oMetaData[enumMetaDataParams.eChannelcount]);
            Console.WriteLine("Points:         " + oMetaData[enumMetaDataParams.eDataPointCount]);
            Console.WriteLine("Sample rate:    " + Convert.ToDouble(oMetaData[enumMetaDataParams.eSamplingRate]).ToString(oCulture));
            Console.WriteLine("Smallest point: " + fDataPoints.Min().ToString(oCulture));
            Console.WriteLine("Largest point:  " + fDataPoints.Max().ToString(oCulture));

            FileFactory.SaveWaveformFile(args[1], oInput.ReadSegmentsList(), oMetaData);
            Console.WriteLine("Saved " + args[1]);
            return 0;
        }
    }
}
