/*
 * Checks segment generation: how cutoff limits clip generated shapes, how percentage arguments are
 * stored as fractions, several shapes' samples at known points, and how a multi-tone segment sums
 * its tones. The periodic shapes here take cycles, sample count, amplitude, offset and phase
 * first, shape-specific values next, and the low and high cutoffs near the end.
 */
using System.Collections.Generic;
using Keysight.Wfe.WaveformLibrary;
using Xunit;

namespace Keysight.Wfe.FileOperations.Tests
{
    public class SegmentTests
    {
        [Fact]
        public void CutOffs_ClipGeneratedValues_ButNotDCOrPlainArb()
        {
            // Amplitude 100 gives raw peaks of ±50; the cutoffs -20 and 30 clip these to 30 and
            // -20 while the zeros pass. The DC constructor takes no cutoffs, so 100 stays, and
            // ARBSegment clips only when given limits.
            Assert.Equal(new float[] { 0, 30, 0, -20 }, new TriangleSegment(1, 4, 100, 0, 0, -20, 30).GenerateData());
            Assert.Equal(new float[] { 100, 100 }, new DCSegment(2, 100).GenerateData());
            Assert.Equal(new float[] { 50, -50 }, new ARBSegment(new float[] { 50, -50 }).GenerateData());
            Assert.Equal(new float[] { 30, -30 }, new ARBSegment(new float[] { 50, -50 }, -30, 30).GenerateData());
        }

        [Fact]
        public void PercentArguments_BecomeFractionProperties()
        {
            // A percentage argument such as 25 is kept as the fraction 0.25.
            Assert.Equal(0.25, new RampSegment(1, 4, 2, 0, 0, 25, -30, 30).Symmetry);
            Assert.Equal(0.4, new SquareSegment(1, 4, 2, 0, 0, 40, -30, 30).DutyCycle);
            Assert.Equal(0.1, new LorentzSegment(1, 4, 2, 0, 0, 10, -30, 30).HalfWidth);
        }

        public static IEnumerable<object[]> Shapes()
        {
            // Amplitude 2 and offset 0, so each sample is the shape's value itself.
            yield return new object[] { new TriangleSegment(1, 8, 2, 0, 0, -30, 30), new float[] { 0, 0.5f, 1, 0.5f, 0, -0.5f, -1, -0.5f } };
            // Symmetry 25% puts the rise in the first quarter, from -1 up to 1 at sample 1; the
            // signal then falls by 2/3 a sample through 1/3 and -1/3.
            yield return new object[] { new RampSegment(1, 4, 2, 0, 0, 25, -30, 30), new float[] { -1, 1, 1f / 3, -1f / 3 } };
            // Two cycles over 8 samples give 4 samples a cycle; the 90° phase shifts the 50%
            // square by one sample, so each cycle reads 1, -1, -1, 1.
            yield return new object[] { new SquareSegment(2, 8, 2, 0, 90, 50, -30, 30), new float[] { 1, -1, -1, 1, 1, -1, -1, 1 } };
            yield return new object[] { new PulseSegment(1, 10, 2, 0, 0, 3e-6, 2, 2, enumTransitionType.Linear, enumTransitionType.Linear, -30, 30, 1e6),
                new float[] { -1, 0, 1, 1, 1, 1, 0, -1, -1, -1 } };
            yield return new object[] { new TrapezoidalSegment(1, 10, 2, 0, 0, 2, 2, 2, 1, -30, 30), new float[] { -1, -1, 0, 1, 1, 1, 0, -1, -1, -1 } };
            // Three steps over six samples: two samples each at -1, 0 and 1.
            yield return new object[] { new StairStepSegment(1, 6, 2, 0, 0, 3, -30, 30), new float[] { -1, -1, 0, 0, 1, 1 } };
            // Each of the three bits takes two of the six samples; at amplitude 2 a 1 is +1 and a
            // 0 is -1.
            yield return new object[] { new SerialDataSegment(6, 2, 0, "1 0 1", -30, 30), new float[] { 1, 1, -1, -1, 1, 1 } };
            yield return new object[] { new LineSegment(5, 2, 1, -30, 30), new float[] { 0, 0.5f, 1, 1.5f, 2 } };
        }

        [Theory]
        [MemberData(nameof(Shapes))]
        public void Shape_AtKnownPoints(ISegment oSegment, float[] expected)
        {
            // Comparison is to five decimal places, leaving room for float rounding in the shape
            // formulas.
            float[] actual = oSegment.GenerateData();
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i], 5);
        }

        [Fact]
        public void MultiTone_SumsTheTonesThatAreOn_ScaledToItsPeak()
        {
            IList<IToneNode> tones = new List<IToneNode>
            {
                new ToneNode { CenterFreq = 250, Phase = 0, ToneOnOff = true },
                new ToneNode { CenterFreq = 250, Phase = 90, ToneOnOff = true },
                new ToneNode { CenterFreq = 100, Phase = 0, ToneOnOff = false }
            };
            // The third tone is off, so only the two 250 Hz tones add; at a sample rate of 1000
            // each sample advances a quarter turn. The result ±2 means the largest sampled
            // magnitude, 1, is mapped to half the amplitude of 4.
            float[] actual = new MultiToneSegment(1, 4, 4, 0, 0, 250, 3, 0, 0, enumTonePhaseType.Constant, tones, -30, 30, 1000).GenerateData();
            // sin + cos at a quarter turn a sample: 1, 1, -1, -1 before scaling to amplitude 4.
            Assert.Equal(new float[] { 2, 2, -2, -2 }, actual);
        }
    }
}
