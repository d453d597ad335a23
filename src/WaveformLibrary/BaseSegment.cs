using System;
using System.Xml;

namespace Keysight.Wfe.WaveformLibrary
{
    /// <summary>
    /// Generates sample i of N from its place in the current cycle, p = frac(Cycles * i / N +
    /// Phase / 360), as Offset + Amplitude / 2 * Shape(p, i), clipped to the cut-offs.
    /// </summary>
    public abstract class BaseSegment : ISegment
    {
        private readonly int m_iMinCutOff;
        private readonly int m_iMaxCutOff;

        protected BaseSegment(enumWaveType eWaveType, double cycles, int dataSamplesCount, double amplitude, double offset,
            double phase, int minCutOff, int maxCutOff)
        {
            WaveType = eWaveType;
            Cycles = cycles;
            DataSamplesCount = dataSamplesCount;
            Amplitude = amplitude;
            Offset = offset;
            Phase = phase;
            m_iMinCutOff = minCutOff;
            m_iMaxCutOff = maxCutOff;
        }

        public enumWaveType WaveType { get; private set; }
        public int DataSamplesCount { get; private set; }
        public double Amplitude { get; private set; }
        public double Offset { get; private set; }
        public double Cycles { get; private set; }
        public double Phase { get; private set; }

        public float[] GenerateData()
        {
            float[] arr = new float[DataSamplesCount];
            GenerateData(new SubArray<float>(arr, 0, DataSamplesCount));
            return arr;
        }

        public virtual void GenerateData(SubArray<float> dest)
        {
            for (int i = 0; i < DataSamplesCount; i++)
            {
                double value = Value(i);
                dest[i] = (float)Math.Min(Math.Max(value, m_iMinCutOff), m_iMaxCutOff);
            }
        }

        public virtual void ReleaseSegmentMemory()
        {
        }

        public virtual void WriteData(XmlTextWriter writer)
        {
        }

        protected virtual double Value(int i)
        {
            double p = Cycles * i / DataSamplesCount + Phase / 360;
            return Offset + Amplitude / 2 * Shape(p - Math.Floor(p), i);
        }

        /// <summary>
        /// The wave between -1 and 1 at place p (0..1) of the cycle, sample i of the segment.
        /// </summary>
        protected virtual double Shape(double p, int i)
        {
            return 0;
        }

        /// <summary>
        /// The sample within the current cycle at place p.
        /// </summary>
        protected double SampleInCycle(double p)
        {
            return p * DataSamplesCount / Cycles;
        }

        /// <summary>
        /// How far an edge has gone, 0..1, at fraction x of its length.
        /// </summary>
        protected static double Edge(double x, enumTransitionType eTransition)
        {
            if (eTransition == enumTransitionType.Exponential)
                return (1 - Math.Exp(-5 * x)) / (1 - Math.Exp(-5));
            return x;
        }
    }
}
