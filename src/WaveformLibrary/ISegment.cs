using System.Collections.Generic;
using System.Xml;

namespace Keysight.Wfe.WaveformLibrary
{
    /// <summary>
    /// Kinds of segment; the names are written to and parsed from .wvf files.
    /// </summary>
    public enum enumWaveType
    {
        DCWave,
        SineWave,
        TriangleWave,
        RampWave,
        SquareWave,
        PulseWave,
        NoiseWave,
        ExpoRiseWave,
        ExpoFallWave,
        LogarithmicWave,
        DampOscillationWave,
        DiSineWave,
        SincWave,
        SweepWave,
        SurgeWave,
        HaverSineWave,
        GaussianWave,
        LorentzWave,
        MultiTone,
        StairStep,
        HalfSineWave,
        TrapezoidalWave,
        SerialDataWave,
        ARBWAVE,
        LineWave
    }

    public enum enumTransitionType
    {
        Linear,
        Exponential
    }

    public enum enumChirpType
    {
        Linear,
        Logarithmic
    }

    public enum enumTonePhaseType
    {
        Constant,
        Random
    }

    /// <summary>
    /// A run of DataSamplesCount samples of one wave kind. Amplitude is peak to peak and Phase is
    /// in degrees.
    /// </summary>
    public interface ISegment
    {
        enumWaveType WaveType { get; }
        int DataSamplesCount { get; }
        double Amplitude { get; }
        double Offset { get; }
        double Cycles { get; }
        double Phase { get; }
        float[] GenerateData();
        /// <summary>
        /// Fills dest[0] to dest[DataSamplesCount - 1].
        /// </summary>
        void GenerateData(SubArray<float> dest);
        /// <summary>
        /// Drops the samples the segment holds; a generated segment holds none.
        /// </summary>
        void ReleaseSegmentMemory();
        /// <summary>
        /// Writes what the segment's attributes do not describe: an ARB segment's samples.
        /// </summary>
        void WriteData(XmlTextWriter writer);
    }

    public interface IRampSegment : ISegment
    {
        /// <summary>
        /// Fraction 0..1 of the cycle spent rising.
        /// </summary>
        double Symmetry { get; set; }
    }

    public interface ISquareSegment : ISegment
    {
        /// <summary>
        /// Fraction 0..1 of the cycle spent high.
        /// </summary>
        double DutyCycle { get; }
    }

    public interface IPulseSegment : ISegment
    {
        /// <summary>
        /// Seconds at the high level.
        /// </summary>
        double PulseWidth { get; }
        double RiseSamples { get; }
        double FallSamples { get; }
        enumTransitionType RiseTransitionType { get; }
        enumTransitionType FallTransitionType { get; }
    }

    public interface IExponentialSegment : ISegment
    {
        double DampFactor { get; }
    }

    public interface IDampOscillationSegment : ISegment
    {
        double ZeroCrossing { get; }
        double DecayConstant { get; }
    }

    public interface IDisSineSegment : ISegment
    {
        double CrestFactor { get; }
    }

    public interface ISincSegment : ISegment
    {
        double ZeroCrossing { get; }
    }

    public interface ISweepSegment : ISegment
    {
        /// <summary>
        /// Hz at the start of each cycle.
        /// </summary>
        double StartFrequency { get; }
        double EndFrequency { get; }
        enumChirpType SweepType { get; }
    }

    public interface ISurgeSegment : ISegment
    {
        double RiseDamp { get; }
        double FallDamp { get; }
        double SurgeFactor { get; }
    }

    public interface IGaussianSegment : ISegment
    {
        /// <summary>
        /// Full width at half maximum, as a fraction of the cycle.
        /// </summary>
        double FullWidth { get; }
    }

    public interface ILorentzSegment : ISegment
    {
        /// <summary>
        /// Half width at half maximum, as a fraction 0..1 of the cycle.
        /// </summary>
        double HalfWidth { get; }
    }

    public interface IMultiToneSegment : ISegment
    {
        double CenterFrequency { get; }
        double TonePhase { get; }
        double ToneSpacing { get; }
        int NoofTones { get; }
        enumTonePhaseType TonePhaseType { get; }
        IList<IToneNode> Tnode { get; }
    }

    public interface IStairStepSegment : ISegment
    {
        int StepCount { get; }
    }

    public interface ITrapezoidalSegment : ISegment
    {
        double RiseSamples { get; }
        double FallSamples { get; }
        double HoldSamples { get; }
        double DelaySamples { get; }
    }

    public interface ISerialSegment : ISegment
    {
        /// <summary>
        /// The bits, as '0' and '1' characters.
        /// </summary>
        string UserData { get; }
    }

    /// <summary>
    /// One tone of a multi-tone segment; Phase is in degrees.
    /// </summary>
    public interface IToneNode
    {
        int ToneNumber { get; }
        double CenterFreq { get; }
        double Phase { get; }
        bool ToneOnOff { get; }
    }
}
