using System;
using System.Globalization;
using System.Linq;
using Keysight.Wfe.Common;
using Keysight.Wfe.FileOperations;

namespace Example
{
    /// <summary>
    /// Opens a waveform file, prints what it holds, and saves its segments in the format of the
    /// output file's extension (.wvf, .arb or .barb). A .wvf names its instrument: the optional third
    /// argument gives that name, which an .arb or .barb input does not carry.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || args.Length > 3)
            {
                Console.Error.WriteLine("usage: Example.exe <input waveform> <output waveform> [instrument]");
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

            if (args.Length == 3)
            {
                oMetaData[enumMetaDataParams.eInstrumentName] = args[2];
            }

            FileFactory.SaveWaveformFile(args[1], oInput.ReadSegmentsList(), oMetaData);
            Console.WriteLine("Saved " + args[1]);
            return 0;
        }
    }
}
