/*
 * Defines the concrete segment kinds. Every class but DCSegment overrides Shape, giving the wave's
 * value at place p of the cycle (or at sample index i), which BaseSegment scales by Amplitude / 2,
 * adds to Offset and clips to the cut-offs. Percent arguments (symmetry, duty cycle, half width)
 * are divided by 100 in the constructors, and Pulse, Sweep and MultiTone take a sample rate to
 * turn seconds or hertz into samples. NoiseSegment and MultiToneSegment override GenerateData to
 * set up state that their Shape reads, so their Shape only gives sensible values inside a
 * GenerateData call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Keysight.Wfe.WaveformLibrary
{
    /// <summary>
    /// A constant level at Offset; clips nothing.
    /// </summary>
    public class DCSegment : BaseSegment
    {
        /// <summary>
        /// Amplitude 0 with the base Shape of 0 makes every sample equal Offset; offset 0.5 gives
        /// 0.5 for each of the dataSamplesCount samples.
        /// </summary>
        public DCSegment(int dataSamplesCount, double offset)
            : base(enumWaveType.DCWave, 1, dataSamplesCount, 0, offset, 0, int.MinValue, int.MaxValue)
        {
        }
    }

    public class SineSegment : BaseSegment
    {
        public SineSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, int minCutOff, int maxCutOff)
            : base(enumWaveType.SineWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
        }

        protected override double Shape(double p, int i)
        {
            // p = 0.25 gives the peak 1 and p = 0.75 gives -1; a phase of 90 adds 0.25 to p, so
            // the segment starts at its peak.
            return Math.Sin(2 * Math.PI * p);
        }
    }

    public class TriangleSegment : BaseSegment
    {
        public TriangleSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, int minCutOff, int maxCutOff)
            : base(enumWaveType.TriangleWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
        }

        protected override double Shape(double p, int i)
        {
            // Starts at 0, rises to 1 at p = 0.25, falls through 0 at 0.5 to -1 at 0.75, then
            // climbs back toward 0; p = 0.6 gives 2 - 2.4 = -0.4.
            if (p < 0.25)
                return 4 * p;
            if (p < 0.75)
                return 2 - 4 * p;
            return 4 * p - 4;
        }
    }

    public class RampSegment : BaseSegment, IRampSegment
    {
        /// <param name="symmetry">Percent of the cycle spent rising.</param>
        public RampSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, double symmetry, int minCutOff, int maxCutOff)
            : base(enumWaveType.RampWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
            // Kept as a fraction: symmetry 25 becomes 0.25.
            Symmetry = symmetry / 100;
        }

        public double Symmetry { get; set; }

        protected override double Shape(double p, int i)
        {
            // Rises from -1 to 1 over [0, Symmetry), then falls back toward -1; with Symmetry
            // 0.25, p = 0.125 gives 0 and p = 0.625 gives 1 - 2 * 0.375 / 0.75 = 0. Because p
            // stays below 1, Symmetry 1 never reaches the fall branch and Symmetry 0 never reaches
            // the rise branch, so neither divides by zero.
            if (p < Symmetry)
                return -1 + 2 * p / Symmetry;
            return 1 - 2 * (p - Symmetry) / (1 - Symmetry);
        }
    }

    public class SquareSegment : BaseSegment, ISquareSegment
    {
        /// <param name="dutyCycle">Percent of the cycle spent high.</param>
        public SquareSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, double dutyCycle, int minCutOff, int maxCutOff)
            : base(enumWaveType.SquareWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
            // Duty cycle 30 becomes 0.3: the first 30% of each cycle is 1 and the rest -1.
            DutyCycle = dutyCycle / 100;
        }

        public double DutyCycle { get; private set; }

        protected override double Shape(double p, int i)
        {
            return p < DutyCycle ? 1 : -1;
        }
    }

    /// <summary>
    /// In each cycle: a rise over RiseSamples, PulseWidth seconds high, a fall over FallSamples,
    /// then low.
    /// </summary>
    public class PulseSegment : BaseSegment, IPulseSegment
    {
        /// <summary>
        /// Samples per second, used to turn PulseWidth seconds into a count of samples.
        /// </summary>
        private readonly double m_dSampleRate;

        public PulseSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, double pulseWidth,
            double riseSamples, double fallSamples, enumTransitionType riseTransitionType, enumTransitionType fallTransitionType,
            int minCutOff, int maxCutOff, double sampleRate)
            : base(enumWaveType.PulseWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
            PulseWidth = pulseWidth;
            RiseSamples = riseSamples;
            FallSamples = fallSamples;
            RiseTransitionType = riseTransitionType;
            FallTransitionType = fallTransitionType;
            m_dSampleRate = sampleRate;
        }

        public double PulseWidth { get; private set; }
        public double RiseSamples { get; private set; }
        public double FallSamples { get; private set; }
        public enumTransitionType RiseTransitionType { get; private set; }
        public enumTransitionType FallTransitionType { get; private set; }

        protected override double Shape(double p, int i)
        {
            // q counts samples from the start of the current cycle; each phase that has passed is
            // subtracted from q in turn, so every test compares q with one phase's length.
            double q = SampleInCycle(p);
            // A RiseSamples of 0 never passes this test, since q is not negative, so the division
            // below is not reached with 0.
            if (q < RiseSamples)
                return -1 + 2 * Edge(q / RiseSamples, RiseTransitionType);
            q -= RiseSamples;
            // PulseWidth 1e-6 s at 1e8 samples/s gives 100 samples; with RiseSamples 10 the level
            // is 1 for q from 10 up to 110.
            double width = PulseWidth * m_dSampleRate;
            if (q < width)
                return 1;
            q -= width;
            if (q < FallSamples)
                return 1 - 2 * Edge(q / FallSamples, FallTransitionType);
            return -1;
        }
    }

    /// <summary>
    /// Uniform random samples; the generator is seeded alike each time, so the same segment always
    /// gives the same samples.
    /// </summary>
    public class NoiseSegment : BaseSegment
    {
        /// <summary>
        /// Made afresh by each GenerateData call; Shape reads it, so Shape needs GenerateData to
        /// have run first.
        /// </summary>
        private Random m_oRandom;

        public NoiseSegment(int dataSamplesCount, double amplitude, double offset, int minCutOff, int maxCutOff)
            : base(enumWaveType.NoiseWave, 1, dataSamplesCount, amplitude, offset, 0, minCutOff, maxCutOff)
        {
        }

        public override void GenerateData(SubArray<float> dest)
        {
            // Seeding with the sample count makes two noise segments of equal length give
            // identical samples, and each call restarts the sequence so repeated calls repeat the
            // data.
            m_oRandom = new Random(DataSamplesCount);
            base.GenerateData(dest);
        }

        protected override double Shape(double p, int i)
        {
            // NextDouble lies in [0, 1), so the shape lies in [-1, 1).
            return 2 * m_oRandom.NextDouble() - 1;
        }
    }

    public class ExpRiseSegment : BaseSegment, IExponentialSegment
    {
        public ExpRiseSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, double dampFactor, int minCutOff, int maxCutOff)
            : base(enumWaveType.ExpoRiseWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
            DampFactor = dampFactor;
        }

        public double DampFactor { get; private set; }

        protected override double Shape(double p, int i)
        {
            // Scaled so p = 0 gives -1 and p near 1 gives 1; DampFactor 5 at p = 0.2 gives 2 * (1
            // - e^-1) / (1 - e^-5) - 1 ≈ 0.27. DampFactor 0 gives 0 / 0, so NaN.
            return 2 * (1 - Math.Exp(-DampFactor * p)) / (1 - Math.Exp(-DampFactor)) - 1;
        }
    }

    public class ExpFallSegment : BaseSegment, IExponentialSegment
    {
        public ExpFallSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, double dampFactor, int minCutOff, int maxCutOff)
            : base(enumWaveType.ExpoFallWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
            DampFactor = dampFactor;
        }

        public double DampFactor { get; private set; }

        protected override double Shape(double p, int i)
        {
            // The mirror of the rise: 1 at p = 0 falling toward -1; DampFactor 5 at p = 0.2 gives
            // 2 * (0.368 - 0.0067) / 0.993 - 1 ≈ -0.27.
            return 2 * (Math.Exp(-DampFactor * p) - Math.Exp(-DampFactor)) / (1 - Math.Exp(-DampFactor)) - 1;
        }
    }

    public class LogSegment : BaseSegment
    {
        public LogSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, int minCutOff, int maxCutOff)
            : base(enumWaveType.LogarithmicWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
        }

        protected override double Shape(double p, int i)
        {
            // log10(1 + 9p) runs from 0 at p = 0 to 1 at p = 1, so the shape goes from -1 to 1; p
            // = 0.5 gives 2 * log10(5.5) - 1 ≈ 0.48.
            return 2 * Math.Log10(1 + 9 * p) - 1;
        }
    }

    public class DampedSegment : BaseSegment, IDampOscillationSegment
    {
        public DampedSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, double zeroCrossing,
            double decayConstant, int minCutOff, int maxCutOff)
            : base(enumWaveType.DampOscillationWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
            ZeroCrossing = zeroCrossing;
            DecayConstant = decayConstant;
        }

        public double ZeroCrossing { get; private set; }
        public double DecayConstant { get; private set; }

        protected override double Shape(double p, int i)
        {
            // ZeroCrossing sets how many half periods fit in a cycle (10 puts a zero crossing at
            // every p = 0.1), while the envelope shrinks from 1 at p = 0 to e^-DecayConstant at
            // the cycle's end.
            return Math.Exp(-DecayConstant * p) * Math.Sin(Math.PI * ZeroCrossing * p);
        }
    }

    /// <summary>
    /// A sine raised by the gain that brings it to the crest factor, then clipped to its peaks.
    /// </summary>
    public class DisSineSegment : BaseSegment, IDisSineSegment
    {
        public DisSineSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, double crestFactor, int minCutOff, int maxCutOff)
            : base(enumWaveType.DiSineWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
            CrestFactor = crestFactor;
        }

        public double CrestFactor { get; private set; }

        protected override double Shape(double p, int i)
        {
            // A crest factor of √2, that of a plain sine, or more gives gain 1 and no clipping;
            // crest factor 1 gives gain √2 ≈ 1.41, flattening the wave wherever |sin| exceeds
            // about 0.71.
            double gain = Math.Max(1, Math.Sqrt(2) / CrestFactor);
            return Math.Max(-1, Math.Min(1, gain * Math.Sin(2 * Math.PI * p)));
        }
    }

    public class SincSegment : BaseSegment, ISincSegment
    {
        public SincSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, double zeroCrossing, int minCutOff, int maxCutOff)
            : base(enumWaveType.SincWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
            ZeroCrossing = zeroCrossing;
        }

        public double ZeroCrossing { get; private set; }

        protected override double Shape(double p, int i)
        {
            // Centred on mid-cycle: p = 0.5 gives x = 0, taken apart as the peak 1 to avoid 0 / 0;
            // zeros fall where ZeroCrossing * (p - 0.5) is a nonzero integer, so ZeroCrossing 10
            // puts them 0.1 of a cycle apart.
            double x = Math.PI * ZeroCrossing * (p - 0.5);
            return x == 0 ? 1 : Math.Sin(x) / x;
        }
    }

    /// <summary>
    /// Each cycle sweeps from StartFrequency to EndFrequency, linearly or logarithmically.
    /// </summary>
    public class SweepSegment : BaseSegment, ISweepSegment
    {
        private readonly double m_dSampleRate;

        public SweepSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, double startFrequency,
            double endFrequency, enumChirpType sweepType, int minCutOff, int maxCutOff, double sampleRate)
            : base(enumWaveType.SweepWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
            StartFrequency = startFrequency;
            EndFrequency = endFrequency;
            SweepType = sweepType;
            m_dSampleRate = sampleRate;
        }

        public double StartFrequency { get; private set; }
        public double EndFrequency { get; private set; }
        public enumChirpType SweepType { get; private set; }

        protected override double Shape(double p, int i)
        {
            // One cycle's length in seconds, and tau the time into it: 1000 samples holding 2
            // cycles at 1e6 samples/s give a period of 0.0005 s.
            double period = DataSamplesCount / (Cycles * m_dSampleRate);
            double tau = p * period;
            if (SweepType == enumChirpType.Logarithmic)
            {
                // Logarithmic: the frequency grows as StartFrequency * k^(tau / period), and the
                // sine's argument is its integral; equal start and end frequencies make both the
                // top and Math.Log(k) 0, so NaN.
                double k = EndFrequency / StartFrequency;
                return Math.Sin(2 * Math.PI * StartFrequency * period * (Math.Pow(k, tau / period) - 1) / Math.Log(k));
            }
            // Linear: the frequency climbs evenly from StartFrequency at tau = 0 to EndFrequency
            // at tau = period, and the argument is its integral f0 * tau + (f1 - f0) * tau² / (2 *
            // period).
            return Math.Sin(2 * Math.PI * (StartFrequency * tau + (EndFrequency - StartFrequency) * tau * tau / (2 * period)));
        }
    }

    public class SurgeSegment : BaseSegment, ISurgeSegment
    {
        public SurgeSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, double riseDamp,
            double fallDamp, double surgeFactor, int minCutOff, int maxCutOff)
            : base(enumWaveType.SurgeWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
            RiseDamp = riseDamp;
            FallDamp = fallDamp;
            SurgeFactor = surgeFactor;
        }

        public double RiseDamp { get; private set; }
        public double FallDamp { get; private set; }
        public double SurgeFactor { get; private set; }

        protected override double Shape(double p, int i)
        {
            // 0 at p = 0; with RiseDamp above FallDamp the fast term dies first, so the curve
            // climbs and then tails off. RiseDamp 10, FallDamp 1 at p = 0.25 give SurgeFactor *
            // (0.779 - 0.082) ≈ 0.70 * SurgeFactor.
            return SurgeFactor * (Math.Exp(-FallDamp * p) - Math.Exp(-RiseDamp * p));
        }
    }

    public class HaverSineSegment : BaseSegment
    {
        public HaverSineSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, int minCutOff, int maxCutOff)
            : base(enumWaveType.HaverSineWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
        }

        protected override double Shape(double p, int i)
        {
            // -cos gives -1 at p = 0, 1 at p = 0.5 and -1 again at the cycle's end: one smooth
            // bump per cycle.
            return -Math.Cos(2 * Math.PI * p);
        }
    }

    public class GaussianSegment : BaseSegment, IGaussianSegment
    {
        public GaussianSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, double fullWidth, int minCutOff, int maxCutOff)
            : base(enumWaveType.GaussianWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
            FullWidth = fullWidth;
        }

        public double FullWidth { get; private set; }

        protected override double Shape(double p, int i)
        {
            // Peak 1 at mid-cycle; the 4 ln 2 factor makes the exponential 0.5, so the shape 0, at
            // p = 0.5 ± FullWidth / 2. FullWidth 0.2 at p = 0.6 gives exp(-ln 2) = 0.5, so 0.
            return 2 * Math.Exp(-4 * Math.Log(2) * (p - 0.5) * (p - 0.5) / (FullWidth * FullWidth)) - 1;
        }
    }

    public class LorentzSegment : BaseSegment, ILorentzSegment
    {
        /// <param name="halfWidth">Percent of the cycle.</param>
        public LorentzSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, double halfWidth, int minCutOff, int maxCutOff)
            : base(enumWaveType.LorentzWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
            // Percent to fraction: 10 becomes 0.1.
            HalfWidth = halfWidth / 100;
        }

        public double HalfWidth { get; private set; }

        protected override double Shape(double p, int i)
        {
            double h2 = HalfWidth * HalfWidth;
            // h2 / (h2 + d²) is 1 at p = 0.5 and 0.5 where d equals HalfWidth, so HalfWidth 0.1
            // gives 1 at mid-cycle and 0 at p = 0.4 and 0.6.
            return 2 * h2 / (h2 + (p - 0.5) * (p - 0.5)) - 1;
        }
    }

    /// <summary>
    /// The sum of the tones that are on, scaled so that its largest magnitude in the segment is 1.
    /// </summary>
    public class MultiToneSegment : BaseSegment, IMultiToneSegment
    {
        private readonly double m_dSampleRate;
        /// <summary>
        /// The largest magnitude of the raw tone sum over the segment, found in GenerateData before
        /// any sample is made; Shape divides by it.
        /// </summary>
        private double m_dPeak;

        public MultiToneSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, double centerFrequency,
            int noofTones, double toneSpacing, double tonePhase, enumTonePhaseType tonePhaseType, IList<IToneNode> tnode,
            int minCutOff, int maxCutOff, double sampleRate)
            : base(enumWaveType.MultiTone, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
            CenterFrequency = centerFrequency;
            NoofTones = noofTones;
            ToneSpacing = toneSpacing;
            TonePhase = tonePhase;
            TonePhaseType = tonePhaseType;
            Tnode = tnode;
            m_dSampleRate = sampleRate;
        }

        public double CenterFrequency { get; private set; }
        public double TonePhase { get; private set; }
        public double ToneSpacing { get; private set; }
        public int NoofTones { get; private set; }
        public enumTonePhaseType TonePhaseType { get; private set; }
        public IList<IToneNode> Tnode { get; private set; }

        public override void GenerateData(SubArray<float> dest)
        {
            // Reset to 1 so the scan below gets the raw sum from Shape; passing 0 for p is
            // harmless because the sum depends only on i.
            m_dPeak = 1;
            double peak = 0;
            for (int i = 0; i < DataSamplesCount; i++)
                peak = Math.Max(peak, Math.Abs(Shape(0, i)));
            // No tones on gives a sum of 0 everywhere, and the divisor stays 1 rather than 0.
            if (peak > 0)
                m_dPeak = peak;
            base.GenerateData(dest);
        }

        protected override double Shape(double p, int i)
        {
            // Each tone's phase advances with the sample index i rather than p, so the segment's
            // Cycles and Phase leave the sum unchanged; tones with ToneOnOff false are skipped. A
            // 1 kHz tone at 1e6 samples/s repeats every 1000 samples.
            double sum = Tnode.Where(oNode => oNode.ToneOnOff)
                .Sum(oNode => Math.Sin(2 * Math.PI * oNode.CenterFreq * i / m_dSampleRate + oNode.Phase * Math.PI / 180));
            return sum / m_dPeak;
        }
    }

    public class StairStepSegment : BaseSegment, IStairStepSegment
    {
        public StairStepSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, int stepCount, int minCutOff, int maxCutOff)
            : base(enumWaveType.StairStep, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
            StepCount = stepCount;
        }

        public int StepCount { get; private set; }

        protected override double Shape(double p, int i)
        {
            // floor(p * StepCount) picks step 0 to StepCount - 1, spread evenly from -1 to 1:
            // StepCount 5 gives -1, -0.5, 0, 0.5, 1. StepCount 1 gives 0 / 0, so NaN.
            return -1 + 2 * Math.Floor(p * StepCount) / (StepCount - 1);
        }
    }

    public class HalfSineSegment : BaseSegment
    {
        public HalfSineSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, int minCutOff, int maxCutOff)
            : base(enumWaveType.HalfSineWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
        }

        protected override double Shape(double p, int i)
        {
            // sin(πp) is one positive hump per cycle: -1 at the cycle's ends and 1 at p = 0.5.
            return 2 * Math.Sin(Math.PI * p) - 1;
        }
    }

    /// <summary>
    /// In each cycle: low for DelaySamples, a rise over RiseSamples, high for HoldSamples, a fall
    /// over FallSamples, then low.
    /// </summary>
    public class TrapezoidalSegment : BaseSegment, ITrapezoidalSegment
    {
        public TrapezoidalSegment(double cycles, int dataSamplesCount, double amplitude, double offset, double phase, double riseSamples,
            double fallSamples, double holdSamples, double delaySamples, int minCutOff, int maxCutOff)
            : base(enumWaveType.TrapezoidalWave, cycles, dataSamplesCount, amplitude, offset, phase, minCutOff, maxCutOff)
        {
            RiseSamples = riseSamples;
            FallSamples = fallSamples;
            HoldSamples = holdSamples;
            DelaySamples = delaySamples;
        }

        public double RiseSamples { get; private set; }
        public double FallSamples { get; private set; }
        public double HoldSamples { get; private set; }
        public double DelaySamples { get; private set; }

        protected override double Shape(double p, int i)
        {
            // q counts samples past the delay, and each later phase subtracts its length. Delay
            // 10, Rise 20, Hold 30, Fall 20: sample 45 gives q = 35, then 35 - 50 < 0, so 1;
            // sample 65 gives 55 - 50 = 5, so 1 - 2 * 5 / 20 = 0.5.
            double q = SampleInCycle(p) - DelaySamples;
            if (q < 0)
                return -1;
            if (q < RiseSamples)
                return -1 + 2 * q / RiseSamples;
            // Rise and hold are taken off together, so a negative q here means the hold is still
            // running.
            q -= RiseSamples + HoldSamples;
            if (q < 0)
                return 1;
            if (q < FallSamples)
                return 1 - 2 * q / FallSamples;
            return -1;
        }
    }

    /// <summary>
    /// The '0' and '1' characters of UserData spread evenly over the segment, low and high.
    /// </summary>
    public class SerialDataSegment : BaseSegment, ISerialSegment
    {
        private readonly char[] m_cBits;

        public SerialDataSegment(int dataSamplesCount, double amplitude, double offset, string userData, int minCutOff, int maxCutOff)
            : base(enumWaveType.SerialDataWave, 1, dataSamplesCount, amplitude, offset, 0, minCutOff, maxCutOff)
        {
            UserData = userData;
            // Any other character is dropped, so "1 0,1" gives three bits; userData needs at least
            // one '0' or '1' for Shape to index.
            m_cBits = userData.Where(c => c == '0' || c == '1').ToArray();
        }

        public string UserData { get; private set; }

        protected override double Shape(double p, int i)
        {
            // Done in long so i times the bit count cannot overflow int; 8 bits over 100 samples
            // put i = 40 on bit 320 / 100 = 3.
            long bit = (long)i * m_cBits.Length / DataSamplesCount;
            return m_cBits[bit] == '1' ? 1 : -1;
        }
    }

    /// <summary>
    /// A straight line from the low to the high level over the segment.
    /// </summary>
    public class LineSegment : BaseSegment
    {
        public LineSegment(int dataSamplesCount, double amplitude, double offset, int minCutOff, int maxCutOff)
            : base(enumWaveType.LineWave, 1, dataSamplesCount, amplitude, offset, 0, minCutOff, maxCutOff)
        {
        }

        protected override double Shape(double p, int i)
        {
            // -1 at i = 0 up to 1 at the last sample, so the line spans Offset ± Amplitude / 2; 5
            // samples give -1, -0.5, 0, 0.5, 1. A one-sample segment gives 0 / 0, so NaN.
            return -1 + 2.0 * i / (DataSamplesCount - 1);
        }
    }
}
