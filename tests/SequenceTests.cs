/*
 * Checks sequence files and the steps in them. SeqFactory.CreateSequenceNode picks the node type
 * from its arguments: play control and marker arguments give an I33500SequenceNode, while a
 * segment number and jump flag give an I81180SequenceNode. Saving a .seq or .dseq writes the steps
 * and copies each step's waveform into a folder beside it, named after the sequence file; the .seq
 * copies are .barb files sharing one range across all steps. Steps are also checked for the
 * figures they read from their file, saving and refreshing, clamped value changes with their
 * events, and CommonUtility's shared range and scale factor.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Keysight.Wfe.Common;
using Keysight.Wfe.WaveformLibrary;
using Xunit;

namespace Keysight.Wfe.FileOperations.Tests
{
    public class SequenceTests
    {
        /// <summary>
        /// Sample rate 1e6 plus the instrument name that .wvf saves need; every save in the class
        /// uses it.
        /// </summary>
        private static readonly IDictionary<enumMetaDataParams, object> META_DATA =
            new Dictionary<enumMetaDataParams, object> { { enumMetaDataParams.eSamplingRate, 1e6 }, { enumMetaDataParams.eInstrumentName, "33522B" } };

        /// <summary>
        /// A triangle from -1 to 1 and a DC level of 3, in a new folder.
        /// </summary>
        private static string[] TwoWaveforms(string strExtension)
        {
            string strTriangle = TestFiles.NewPath("triangle" + strExtension);
            // TestFiles.NewPath makes a fresh folder, so the second file is placed in the same
            // folder, where a sequence saved beside them can reach both.
            string strLevel = Path.Combine(Path.GetDirectoryName(strTriangle), "level" + strExtension);
            // The triangle has 8 samples at amplitude 2, spanning -1 to 1, and the DC has 4
            // samples at 3, so the two together span -1 to 3.
            FileFactory.SaveWaveformFile(strTriangle, new Dictionary<enumChannelID, IList<ISegment>>
                { { enumChannelID.Channel1, new List<ISegment> { new TriangleSegment(1, 8, 2, 0, 0, -30, 30) } } }, META_DATA);
            FileFactory.SaveWaveformFile(strLevel, new Dictionary<enumChannelID, IList<ISegment>>
                { { enumChannelID.Channel1, new List<ISegment> { new DCSegment(4, 3) } } }, META_DATA);
            return new[] { strTriangle, strLevel };
        }

        [Fact]
        public void SavedSeq_SharesOneRangeAcrossItsCopies_AndReadsBack()
        {
            string[] waveforms = TwoWaveforms(".wvf");
            IList<ISequenceNode> steps = new List<ISequenceNode>
            {
                SeqFactory.CreateSequenceNode(1, waveforms[0], 3, enumSequencePlayControl.RepeatInf, enumSequenceMarkerMode.HighAtStart, 2),
                SeqFactory.CreateSequenceNode(2, waveforms[1], 1, enumSequencePlayControl.OnceWaitTrig, enumSequenceMarkerMode.Maintain, 0)
            };
            string strSeq = Path.Combine(Path.GetDirectoryName(waveforms[0]), "s.seq");

            // Writes s.seq and copies both waveforms as .barb files into a folder named "s" beside
            // it.
            FileFactory.SaveSequenceFile(strSeq, steps, META_DATA);

            string strCopy = Path.Combine(Path.GetDirectoryName(strSeq), "s", "triangle.barb");
            IDictionary<enumMetaDataParams, object> copyMetaData = FileFactory.GetFileForSeq(strCopy).ReadMetaData();
            // The copy's range is -1 to 3, the range of both steps together, not the triangle's
            // own -1 to 1.
            Assert.Equal(-1f, copyMetaData[enumMetaDataParams.eMinVal]);
            Assert.Equal(3f, copyMetaData[enumMetaDataParams.eMaxVal]);
            IList<ISequenceNode> read = ((ISEQ_File)FileFactory.GetFileObject(strSeq)).ReadSequences(enumChannelID.Channel1);
            Assert.Equal(new[] { 1, 2 }, read.Select(s => s.StepID));
            // The steps read back point at the copies, not at the original .wvf files.
            Assert.Equal(new[] { Path.GetFullPath(strCopy), Path.GetFullPath(Path.Combine(Path.GetDirectoryName(strSeq), "s", "level.barb")) },
                read.Select(s => Path.GetFullPath(s.ArbitraryFilePath)));
            I33500SequenceNode first = (I33500SequenceNode)read[0];
            Assert.Equal(new object[] { 3, enumSequencePlayControl.RepeatInf, enumSequenceMarkerMode.HighAtStart, 2 },
                new object[] { first.RepeatCount, first.PlayControl, first.MarkerMode, first.MarkerPoint });
            Assert.Equal(new float[] { 3, 3, 3, 3 }, read[1].GetDataPoints());
            // The triangle is quantized over the shared range, one step being 4 / 65534 ≈ 6.1e-5,
            // so its values are rounded to four decimals before comparing. The DC level sits at
            // the top of that range and comes back exactly.
            Assert.Equal(new float[] { 0, 0.5f, 1, 0.5f, 0, -0.5f, -1, -0.5f }, read[0].GetDataPoints().Select(v => (float)System.Math.Round(v, 4)));
        }

        [Fact]
        public void SavedDseq_CopiesItsWaveforms_AndReadsBack()
        {
            string[] waveforms = TwoWaveforms(".arb");
            // The overload taking step, path, repeat count, segment number and jump flag gives
            // I81180 nodes.
            IList<ISequenceNode> steps = new List<ISequenceNode>
            {
                SeqFactory.CreateSequenceNode(1, waveforms[0], 5, 7, true),
                SeqFactory.CreateSequenceNode(2, waveforms[1], 2, 9, false)
            };
            string strSeq = Path.Combine(Path.GetDirectoryName(waveforms[0]), "d.dseq");

            FileFactory.SaveSequenceFile(strSeq, steps, META_DATA);

            IList<ISequenceNode> read = ((ISEQ_File)FileFactory.GetFileObject(strSeq)).ReadSequences(enumChannelID.Channel1);
            // ArbitraryName is the waveform's file name without its extension.
            Assert.Equal(new[] { "triangle", "level" }, read.Select(s => s.ArbitraryName));
            // Each copied waveform exists and sits in a folder named "d", after d.dseq.
            Assert.All(read, s => Assert.True(File.Exists(s.ArbitraryFilePath) && Path.GetFileName(Path.GetDirectoryName(s.ArbitraryFilePath)) == "d"));
            Assert.Equal(new object[] { 5, 7, true, 2, 9, false }, read.Cast<I81180SequenceNode>()
                .SelectMany(s => new object[] { s.RepeatCount, s.SegmentNumber, s.JumpFlag }));
            Assert.Equal(new float[] { 3, 3, 3, 3 }, read[1].GetDataPoints());
        }

        [Fact]
        public void Step_HoldsTheFilesFigures_AndReadsItsData()
        {
            string[] waveforms = TwoWaveforms(".wvf");
            I33500SequenceNode oStep = SeqFactory.CreateSequenceNode(1, waveforms[0], 1, enumSequencePlayControl.Once, enumSequenceMarkerMode.Maintain, 0);

            // The step reads its figures from the file: 8 samples, range -1 to 1, and with repeat
            // count 1 RepeatedPointsCount equals the sample count, 8.
            Assert.Equal(new object[] { 8, -1f, 1f, 8 }, new object[] { oStep.ArbSegSamplesCount, oStep.Min, oStep.Max, oStep.RepeatedPointsCount() });
            Assert.NotNull(oStep.ArbitraryImage);
            // The same data is reachable through GetDataPoints, the DataPoints dictionary and the
            // per-channel overload, and all three must agree.
            Assert.Equal(oStep.GetDataPoints(), oStep.DataPoints[enumChannelID.Channel1]);
            Assert.Equal(oStep.GetDataPoints(), oStep.GetDataPoints(enumChannelID.Channel1));
            Assert.True(oStep.IsChannelDataAvailable(enumChannelID.Channel1));
            // The file has one channel, so Channel2 reports no data.
            Assert.False(oStep.IsChannelDataAvailable(enumChannelID.Channel2));
        }

        [Fact]
        public void Step_SaveCopiesAndRepoints_RefreshRereadsAndClampsTheMarker()
        {
            string[] waveforms = TwoWaveforms(".wvf");
            // A marker at 6 fits inside the 8-sample triangle.
            I33500SequenceNode oStep = SeqFactory.CreateSequenceNode(1, waveforms[0], 1, enumSequencePlayControl.Once, enumSequenceMarkerMode.Maintain, 6);
            string strCopy = waveforms[0] + ".copy.arb";
            var events = new List<enumSequenceValueType>();
            oStep.OnValueChange += (eType, oValue, oNode) => events.Add(eType);

            // Save writes a copy at the new path with the given sample rate, and the step then
            // points at the copy.
            oStep.Save(strCopy, 2e6);
            Assert.Equal(strCopy, oStep.ArbitraryFilePath);
            Assert.Equal(2e6, FileFactory.GetFileForSeq(strCopy).ReadMetaData()[enumMetaDataParams.eSamplingRate]);

            // A shorter waveform under the same path: the marker moves inside it.
            FileFactory.SaveWaveformFile(strCopy, new Dictionary<enumChannelID, IList<ISegment>>
                { { enumChannelID.Channel1, new List<ISegment> { new DCSegment(4, 2) } } }, META_DATA);
            // The refresh rereads the 4-sample DC at 2: count 4, min and max both 2, and the
            // marker moves from 6 to 4, the new sample count.
            oStep.RefreshInfoFromfile();
            Assert.Equal(new object[] { 4, 2f, 2f, 4 }, new object[] { oStep.ArbSegSamplesCount, oStep.Min, oStep.Max, oStep.MarkerPoint });
            // Only the marker and count changes raise events, marker first; Save's repointing and
            // the new min and max add none.
            Assert.Equal(new[] { enumSequenceValueType.MarkerPoint, enumSequenceValueType.ArbSegSamplesCount }, events.ToArray());
        }

        [Fact]
        public void ModifySequence_SetsClampsAndRaisesEvents_OnlyOnChange()
        {
            string[] waveforms = TwoWaveforms(".barb");
            I33500SequenceNode o33500 = SeqFactory.CreateSequenceNode(1, waveforms[0], 1, enumSequencePlayControl.Once, enumSequenceMarkerMode.Maintain, 3);
            I81180SequenceNode o81180 = SeqFactory.CreateSequenceNode(2, waveforms[1], 1, 5, false);
            var events = new List<object>();
            o33500.OnValueChange += (eType, oValue, oNode) => events.Add(eType + "=" + oValue);
            o81180.OnValueChange += (eType, oValue, oNode) => events.Add(eType + "=" + oValue);

            o33500.ModifySequence(enumSequenceValueType.RepeatCount, 4);
            // Setting the same value again raises no second event.
            o33500.ModifySequence(enumSequenceValueType.RepeatCount, 4);
            o33500.ModifySequence(enumSequenceValueType.PlayControl, enumSequencePlayControl.Repeat);
            o33500.ModifySequence(enumSequenceValueType.MarkerMode, enumSequenceMarkerMode.LowAtStart);
            // A negative marker point is clamped to 0.
            o33500.ModifySequence(enumSequenceValueType.MarkerPoint, -5);
            // ModifySequence leaves StepID alone: no event is raised and StepID stays 1.
            o33500.ModifySequence(enumSequenceValueType.StepID, 9);
            // Segment numbers clamp to the range 1 to 16000, and each event carries the clamped
            // value rather than the one asked for.
            o81180.ModifySequence(enumSequenceValueType.SegmentNumber, 0);
            o81180.ModifySequence(enumSequenceValueType.SegmentNumber, 20000);
            o81180.ModifySequence(enumSequenceValueType.JumpFlag, true);

            Assert.Equal(new object[] { "RepeatCount=4", "PlayControl=Repeat", "MarkerMode=LowAtStart", "MarkerPoint=0",
                "SegmentNumber=1", "SegmentNumber=16000", "JumpFlag=True" }, events);
            Assert.Equal(1, o33500.StepID);
        }

        [Fact]
        public void SharedRangeAndScale_CoverEveryStep()
        {
            string[] waveforms = TwoWaveforms(".arb");
            // Both steps share step ID 1, repeat 1, segment 1 and jump false; only their files
            // matter here.
            IList<ISequenceNode> steps = waveforms.Select(strPath => (ISequenceNode)SeqFactory.CreateSequenceNode(1, strPath, 1, 1, false)).ToList();

            float min, max;
            // The min and max span every step: the triangle's -1 and the DC's 3.
            CommonUtility.GetSeqMinMax(steps, out min, out max);

            Assert.Equal(new[] { -1f, 3f }, new[] { min, max });
            // Both steps give 65534 / 4, the short span over the range width of 4. The DC step
            // alone has max equal to min, and its factor is 1 instead of a division by zero.
            Assert.Equal(65534f / 4, CommonUtility.GetSeqScaleFator(steps));
            Assert.Equal(1f, CommonUtility.GetSeqScaleFator(steps.Skip(1).ToList()));
        }
    }
}
