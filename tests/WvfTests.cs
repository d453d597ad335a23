/*
 * Checks the .wvf format, which keeps segment descriptions. A full save-and-open round trip must
 * give back each segment's public properties, its samples and the metadata exactly. Older layouts
 * are read from hand-written files: the 1.00.00 line-based text and the 2.00.00 XML with comma
 * decimal separators. A newer version number is refused when segments are read, and a failed read
 * or save must leave the file unlocked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Keysight.Wfe.Common;
using Keysight.Wfe.WaveformLibrary;
using Xunit;

namespace Keysight.Wfe.FileOperations.Tests
{
    public class WvfTests
    {
        /// <summary>
        /// Used both for the time-based segment arguments (pulse, sweep and multi-tone) and as the
        /// saved sample rate.
        /// </summary>
        private const double SAMPLE_RATE = 1e6;

        private static IList<ISegment> EveryKind()
        {
            // Both tones carry numbers and the second is off, so the whole tone list, including
            // off tones, must survive the round trip.
            IList<IToneNode> tones = new List<IToneNode>
            {
                new ToneNode { ToneNumber = 1, CenterFreq = 1e4, Phase = 0, ToneOnOff = true },
                new ToneNode { ToneNumber = 2, CenterFreq = 2e4, Phase = 90, ToneOnOff = false }
            };
            // One of each of the 25 segment kinds listed, noise included, so the exact sample
            // comparison below also requires noise to come back identical.
            return new List<ISegment>
            {
                new DCSegment(10, 0.5),
                new SineSegment(2, 40, 2, 0.1, 30, -30, 30),
                new TriangleSegment(1, 40, 2, 0, 0, -30, 30),
                new RampSegment(1, 40, 2, 0, 0, 25, -30, 30),
                new SquareSegment(2, 40, 2, 0, 0, 40, -30, 30),
                new PulseSegment(1, 40, 2, 0, 0, 10e-6, 5, 5, enumTransitionType.Linear, enumTransitionType.Exponential, -30, 30, SAMPLE_RATE),
                new NoiseSegment(40, 1, 0, -30, 30),
                new ExpRiseSegment(1, 40, 2, 0, 0, 3, -30, 30),
                new ExpFallSegment(1, 40, 2, 0, 0, 3, -30, 30),
                new LogSegment(1, 40, 2, 0, 0, -30, 30),
                new DampedSegment(1, 40, 2, 0, 0, 6, 2, -30, 30),
                new DisSineSegment(1, 40, 2, 0, 0, 1, -30, 30),
                new SincSegment(1, 40, 2, 0, 0, 8, -30, 30),
                new SweepSegment(1, 40, 2, 0, 0, 1e4, 1e5, enumChirpType.Logarithmic, -30, 30, SAMPLE_RATE),
                new SurgeSegment(1, 40, 2, 0, 0, 20, 2, 1.5, -30, 30),
                new HaverSineSegment(1, 40, 2, 0, 0, -30, 30),
                new GaussianSegment(1, 40, 2, 0, 0, 0.2, -30, 30),
                new LorentzSegment(1, 40, 2, 0, 0, 10, -30, 30),
                new MultiToneSegment(1, 40, 2, 0, 0, 1.5e4, 2, 1e4, 0, enumTonePhaseType.Constant, tones, -30, 30, SAMPLE_RATE),
                new StairStepSegment(1, 40, 2, 0, 0, 5, -30, 30),
                new HalfSineSegment(1, 40, 2, 0, 0, -30, 30),
                new TrapezoidalSegment(1, 40, 2, 0, 0, 5, 5, 10, 5, -30, 30),
                new SerialDataSegment(40, 2, 0, "1011", -30, 30),
                new ARBSegment(new float[] { 0.25f, -0.5f, 1.75f }),
                new LineSegment(40, 2, 0, -30, 30)
            };
        }

        private static string Describe(ISegment oSegment)
        {
            // Every public property of the segment's class, the generated samples left out.
            return oSegment.WaveType + ":" + String.Join(";", oSegment.GetType().GetProperties()
                .Select(oProperty => oProperty.Name + "=" + (oProperty.GetValue(oSegment) is IList<IToneNode> tones
                    ? String.Join("/", tones.Select(t => t.ToneNumber + " " + t.CenterFreq + " " + t.Phase + " " + t.ToneOnOff))
                    : oProperty.GetValue(oSegment))));
        }

        [Fact]
        public void SavedWvf_OpensWithTheSameSegmentsSamplesAndMetadata()
        {
            // The space in the name checks that such paths also work.
            string strPath = TestFiles.NewPath("every kind.wvf");
            IList<ISegment> channel1 = EveryKind();
            IList<ISegment> channel2 = new List<ISegment> { new SineSegment(1, 20, 1, 0, 0, -30, 30), new ARBSegment(new float[] { 3, 4 }) };
            // The expected samples are generated before the save, from the original segment
            // objects.
            float[] expected1 = channel1.SelectMany(s => s.GenerateData()).ToArray();
            float[] expected2 = channel2.SelectMany(s => s.GenerateData()).ToArray();

            FileFactory.SaveWaveformFile(strPath,
                new Dictionary<enumChannelID, IList<ISegment>> { { enumChannelID.Channel1, channel1 }, { enumChannelID.Channel2, channel2 } },
                new Dictionary<enumMetaDataParams, object> { { enumMetaDataParams.eSamplingRate, SAMPLE_RATE }, { enumMetaDataParams.eInstrumentName, "33522B" } });
            IData_File oFile = (IData_File)FileFactory.GetFileObject(strPath);

            IDictionary<enumChannelID, IList<ISegment>> read = oFile.ReadSegmentsList();
            // Each segment must come back as the same class with equal public properties, in the
            // same order.
            Assert.Equal(channel1.Select(Describe), read[enumChannelID.Channel1].Select(Describe));
            Assert.Equal(channel2.Select(Describe), read[enumChannelID.Channel2].Select(Describe));
            Assert.Equal(enumWaveType.ARBWAVE, oFile.ReadSegmentsDescription(enumChannelID.Channel2)[1].WaveType);

            // Samples match exactly, with no quantization step as in .arb and .barb.
            Assert.Equal(expected1, oFile.GetDataPoints(enumChannelID.Channel1));
            // GetDataPoints without a channel gives channel 1 followed by channel 2, and Take
            // limits the comparison to their combined length.
            Assert.Equal(expected1.Concat(expected2), oFile.GetDataPoints().Take(expected1.Length + expected2.Length));

            IDictionary<enumMetaDataParams, object> metaData = oFile.ReadMetaData();
            Assert.Equal(SAMPLE_RATE, metaData[enumMetaDataParams.eSamplingRate]);
            Assert.Equal("33522B", metaData[enumMetaDataParams.eInstrumentName]);
            Assert.Equal(2, metaData[enumMetaDataParams.eChannelcount]);
            // eDataPointCount is channel 1's length, not the sum of both channels.
            Assert.Equal(expected1.Length, metaData[enumMetaDataParams.eDataPointCount]);

            // Each canvas is sized to its own channel, since the two channels differ in length.
            float[] canvas1 = new float[expected1.Length], canvas2 = new float[expected2.Length];
            oFile.LoadSegmentData(new Dictionary<enumChannelID, SubArray<float>>
            {
                { enumChannelID.Channel1, new SubArray<float>(canvas1, 0, canvas1.Length) },
                { enumChannelID.Channel2, new SubArray<float>(canvas2, 0, canvas2.Length) }
            });
            Assert.Equal(expected1, canvas1);
            Assert.Equal(expected2, canvas2);
        }

        [Fact]
        public void Version100File_ReadsTheOldTextLayout()
        {
            string strPath = TestFiles.NewPath("old.wvf");
            // Old layout: a version line, a channel line, then one "index.Type,values" line per
            // segment; an arbitrary segment's integer samples follow on the next line.
            File.WriteAllText(strPath, "1.00.00\r\nChannel1\r\n"
                + "0.SineSegment,4,1,0.5,1,0\r\n"
                + "1.DCSegment,2,0.25\r\n"
                + "2.ArbitrarySegment,3\r\n1073741824,-1073741824,0\r\n"
                + "3.SquareSegment,4,1,0,1,0,0.25\r\n");
            IData_File oFile = (IData_File)FileFactory.GetFileObject(strPath);

            IList<ISegment> segments = oFile.ReadSegmentsList()[enumChannelID.Channel1];
            // Peak values of the old layout become peak to peak; duty cycle stays a fraction.
            Assert.Equal(2, segments[0].Amplitude);
            Assert.Equal(0.25, ((ISquareSegment)segments[3]).DutyCycle);
            // 13 samples: 4 of the sine at offset 0.5 and peak 1, 2 of DC at 0.25, the 3 arb
            // integers read back as 0.5, -0.5 and 0, and 4 of a square with 25% duty.
            float[] expected = { 0.5f, 1.5f, 0.5f, -0.5f, 0.25f, 0.25f, 0.5f, -0.5f, 0, 1, -1, -1, -1 };
            float[] actual = oFile.GetDataPoints(enumChannelID.Channel1);
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i], 5);
            // The old layout holds no sample rate, and 1000 is expected in its place.
            Assert.Equal(1000d, oFile.ReadMetaData()[enumMetaDataParams.eSamplingRate]);
        }

        /// <summary>
        /// Builds a minimal XML .wvf with a version, an instrument, a sample rate and one channel
        /// holding one segment whose attributes are passed in raw.
        /// </summary>
        private static string Version2File(string strVersion, string strSampleRate, string strSegmentAttributes)
        {
            string strPath = TestFiles.NewPath("v" + strVersion + ".wvf");
            File.WriteAllText(strPath, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Root>\r\n"
                + "  <Version>" + strVersion + "</Version>\r\n  <Instrument>33220A</Instrument>\r\n"
                + "  <SampleRate>" + strSampleRate + "</SampleRate>\r\n  <Channel Name=\"Channel1\">\r\n"
                + "    <Segment " + strSegmentAttributes + " />\r\n  </Channel>\r\n</Root>\r\n");
            return strPath;
        }

        [Fact]
        public void Version200File_WithCommaDecimals_ReadsTheRightValues()
        {
            // Every decimal uses a comma: sample rate 1000,5, amplitude 1,5, offset 0,25 and duty
            // 0,5.
            string strPath = Version2File("2.00.00", "1000,5",
                "Name=\"SquareWave\" TotalSamples=\"4\" Amplitude=\"1,5\" Offset=\"0,25\" Cycles=\"1\" Phase=\"0\" DutyCycle=\"0,5\"");
            IData_File oFile = (IData_File)FileFactory.GetFileObject(strPath);

            ISquareSegment oSquare = (ISquareSegment)oFile.ReadSegmentsList()[enumChannelID.Channel1][0];
            Assert.Equal(1.5, oSquare.Amplitude);
            Assert.Equal(0.5, oSquare.DutyCycle);
            Assert.Equal(1000.5, oFile.MetaData[enumMetaDataParams.eSamplingRate]);
            // At amplitude 1.5 and offset 0.25 the square swings 0.25 ± 0.75, giving 1 for the
            // first half (duty 0.5) and -0.5 for the second.
            Assert.Equal(new float[] { 1, 1, -0.5f, -0.5f }, oFile.GetDataPoints(enumChannelID.Channel1));
        }

        [Fact]
        public void NewerVersionFile_RaisesFileException()
        {
            string strPath = Version2File("2.02.00", "1000",
                "Name=\"DCWave\" TotalSamples=\"4\" Amplitude=\"0\" Offset=\"1\" Cycles=\"1\" Phase=\"0\"");
            // Opening succeeds; the version is only checked once segments are read.
            IData_File oFile = (IData_File)FileFactory.GetFileObject(strPath);

            Assert.Throws<FileException>(() => oFile.ReadSegmentsList());
        }

        [Fact]
        public void FailedReadOrWrite_LeavesTheFileFree()
        {
            string strOld = TestFiles.NewPath("bad old.wvf");
            // An unknown segment name makes the read throw.
            File.WriteAllText(strOld, "1.00.00\r\nChannel1\r\n0.UnknownSegment,4,1\r\n");
            Assert.ThrowsAny<Exception>(() => ((IData_File)FileFactory.GetFileObject(strOld)).ReadSegmentsList());
            // Opening with FileShare.None succeeds only if the failed read left no handle open.
            File.Open(strOld, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();

            // A .wvf names its instrument; without one the save fails part way.
            string strNew = TestFiles.NewPath("no instrument.wvf");
            // Without an instrument name the save throws KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => FileFactory.SaveWaveformFile(strNew,
                new Dictionary<enumChannelID, IList<ISegment>> { { enumChannelID.Channel1, new List<ISegment> { new DCSegment(4, 1) } } },
                new Dictionary<enumMetaDataParams, object> { { enumMetaDataParams.eSamplingRate, SAMPLE_RATE } }));
            // FileMode.Open also requires the file to exist, so the failed save had already
            // created it and must have released it.
            File.Open(strNew, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
        }
    }
}
