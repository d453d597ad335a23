/*
 * Round-trips waveforms through the .arb and .barb formats and the FileUtility helpers built on
 * them. A segment dictionary is saved with FileFactory.SaveWaveformFile and opened again through
 * GetFileObject or GetFileForSeq. Its samples are then compared with the segments' own
 * GenerateData output, allowing one 16-bit step of error because samples are held as shorts
 * between a low and a high level. Metadata checks cover the sample rate, point and channel counts
 * and the exact range, and the metadata and copy helpers are run across .wvf, .arb and .barb.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Keysight.Wfe.Common;
using Keysight.Wfe.WaveformLibrary;
using Xunit;

namespace Keysight.Wfe.FileOperations.Tests
{
    public class ArbFileTests
    {
        /// <summary>
        /// One channel: a 16-sample sine at amplitude 2 and offset 0.5, so never below -0.5,
        /// followed by three arbitrary samples, 19 in all. The arb's -0.7 therefore sets the
        /// minimum rather than the sine.
        /// </summary>
        private static IDictionary<enumChannelID, IList<ISegment>> SineAndArb()
        {
            return new Dictionary<enumChannelID, IList<ISegment>>
            {
                { enumChannelID.Channel1, new List<ISegment> { new SineSegment(1, 16, 2, 0.5, 0, -30, 30), new ARBSegment(new float[] { 0.1f, -0.7f, 1.2f }) } }
            };
        }

        /// <summary>
        /// Metadata with the given sample rate and an instrument name; a .wvf save fails without
        /// the name, so every save here passes one.
        /// </summary>
        private static IDictionary<enumMetaDataParams, object> Rate(double dSampleRate)
        {
            return new Dictionary<enumMetaDataParams, object> { { enumMetaDataParams.eSamplingRate, dSampleRate }, { enumMetaDataParams.eInstrumentName, "33522B" } };
        }

        private static void AssertWithinOneStep(float[] expected, float[] actual)
        {
            // One step is the range divided by 65534, the span from -32767 to 32767 that the
            // stored shorts cover. For example, a range of -2 to 6 gives 8 / 65534, about 1.2e-4,
            // and each sample may miss its expected value by up to that much.
            float fStep = (expected.Max() - expected.Min()) / 65534;
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.InRange(actual[i], expected[i] - fStep, expected[i] + fStep);
        }

        [Theory]
        [InlineData("sine.arb")]
        [InlineData("sine.barb")]
        public void SavedFile_OpensWithItsSamplesAndMetadata(string strFileName)
        {
            string strPath = TestFiles.NewPath(strFileName);
            float[] expected = SineAndArb()[enumChannelID.Channel1].SelectMany(s => s.GenerateData()).ToArray();

            // The same metadata is stored by both the .arb and the .barb save.
            FileFactory.SaveWaveformFile(strPath, SineAndArb(), Rate(250e3));
            IData_File oFile = (IData_File)FileFactory.GetFileObject(strPath);

            // Samples only need to match within one step because they were quantized to shorts.
            AssertWithinOneStep(expected, oFile.GetDataPoints());
            IDictionary<enumMetaDataParams, object> metaData = oFile.ReadMetaData();
            Assert.Equal(250e3, metaData[enumMetaDataParams.eSamplingRate]);
            Assert.Equal(expected.Length, metaData[enumMetaDataParams.eDataPointCount]);
            Assert.Equal(1, metaData[enumMetaDataParams.eChannelcount]);
            // The range is kept exactly, so max and min compare equal to the float values even
            // though the samples only match within a step.
            Assert.Equal(expected.Max(), metaData[enumMetaDataParams.eMaxVal]);
            Assert.Equal(expected.Min(), metaData[enumMetaDataParams.eMinVal]);
            float[] canvas = new float[expected.Length];
            // LoadSegmentData fills the caller's array through a SubArray view at offset 0, and
            // must give the same quantized values as GetDataPoints.
            oFile.LoadSegmentData(new Dictionary<enumChannelID, SubArray<float>> { { enumChannelID.Channel1, new SubArray<float>(canvas, 0, canvas.Length) } });
            AssertWithinOneStep(expected, canvas);
        }

        [Fact]
        public void ShortsMapOntoLowAndHighLevels_AtBothEnds()
        {
            string strPath = TestFiles.NewPath("ends.barb");
            BARB_File oFile = new BARB_File(strPath) { MetaData = Rate(1e3) };
            // The expected values fit the linear map low + (s + 32767) × (high − low) / 65534:
            // with low -2 and high 6 the short 0 gives -2 + 32767 × 8 / 65534 = 2, and the two
            // ends land exactly on -2 and 6.
            oFile.WriteSegments(new Dictionary<enumChannelID, short[]> { { enumChannelID.Channel1, new short[] { -32767, 0, 32767 } } }, -2, 6);

            Assert.Equal(new float[] { -2, 2, 6 }, FileFactory.GetFileForSeq(strPath).GetDataPoints());
        }

        [Fact]
        public void DCWaveform_WithHighEqualToLow_ReadsBackAtItsLevel()
        {
            string strPath = TestFiles.NewPath("dc.arb");
            // A DC segment makes high equal to low, leaving a zero span to scale by; the file must
            // still give back five samples of exactly 1.25.
            FileFactory.SaveWaveformFile(strPath, new Dictionary<enumChannelID, IList<ISegment>> { { enumChannelID.Channel1, new List<ISegment> { new DCSegment(5, 1.25) } } }, Rate(1e3));

            Assert.Equal(Enumerable.Repeat(1.25f, 5), FileFactory.GetFileForSeq(strPath).GetDataPoints());
        }

        [Theory]
        [InlineData("meta.wvf")]
        [InlineData("meta.arb")]
        [InlineData("meta.barb")]
        public void GetMetaDataForFile_GivesCountRangeAndThumbnail(string strFileName)
        {
            string strPath = TestFiles.NewPath(strFileName);
            FileFactory.SaveWaveformFile(strPath, SineAndArb(), Rate(1e3));
            // The reference values are read from the file itself, so the metadata only has to
            // agree with what is stored.
            float[] expected = FileFactory.GetFileForSeq(strPath).GetDataPoints();

            IDictionary<enumMetaDataParams, object> metaData = FileUtility.GetMetaDataForFile(strPath);

            // 19 is the 16 sine samples plus the 3 arb samples, in every one of the three formats.
            Assert.Equal(19, metaData[enumMetaDataParams.eDataPointCount]);
            Assert.Equal(expected.Min(), metaData[enumMetaDataParams.eMinVal]);
            Assert.Equal(expected.Max(), metaData[enumMetaDataParams.eMaxVal]);
            Assert.IsAssignableFrom<Image>(metaData[enumMetaDataParams.eThumbnail]);
        }

        [Fact]
        public void CopyFileForSeq_WritesTheWaveformInTheDestinationFormat()
        {
            string strSource = TestFiles.NewPath("source.wvf");
            FileFactory.SaveWaveformFile(strSource, SineAndArb(), Rate(1e3));
            float[] expected = FileFactory.GetFileForSeq(strSource).GetDataPoints();

            // CopyFileForSeq takes either a metadata dictionary or a bare sample rate. The
            // destination's extension picks its format, and each copy carries its own rate rather
            // than the source's 1e3.
            FileUtility.CopyFileForSeq(strSource, strSource + ".arb", Rate(2e3));
            FileUtility.CopyFileForSeq(strSource, strSource + ".barb", 5e3);

            IData_File oArb = FileFactory.GetFileForSeq(strSource + ".arb");
            IData_File oBarb = FileFactory.GetFileForSeq(strSource + ".barb");
            // The source is a .wvf, so the expected values are unquantized; the .arb and .barb
            // copies only match within one step.
            AssertWithinOneStep(expected, oArb.GetDataPoints());
            AssertWithinOneStep(expected, oBarb.GetDataPoints());
            Assert.Equal(2e3, oArb.ReadMetaData()[enumMetaDataParams.eSamplingRate]);
            Assert.Equal(5e3, oBarb.ReadMetaData()[enumMetaDataParams.eSamplingRate]);
        }
    }
}
