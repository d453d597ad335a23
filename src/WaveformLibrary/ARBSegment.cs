using System;
using System.Xml;

namespace Keysight.Wfe.WaveformLibrary
{
    /// <summary>
    /// Samples given as they are. A segment made from a start and end index holds no samples: they
    /// went straight into the caller's array, or were not read.
    /// </summary>
    public class ARBSegment : BaseSegment
    {
        private float[] m_fData;

        public ARBSegment(float[] data)
            : this(data, int.MinValue, int.MaxValue)
        {
        }

        public ARBSegment(float[] data, int minCutOff, int maxCutOff)
            : base(enumWaveType.ARBWAVE, 1, data.Length, 0, 0, 0, minCutOff, maxCutOff)
        {
            m_fData = data;
        }

        public ARBSegment(int startIndex, int endIndex, int minCutOff, int maxCutOff)
            : base(enumWaveType.ARBWAVE, 1, endIndex - startIndex + 1, 0, 0, 0, minCutOff, maxCutOff)
        {
        }

        public override void GenerateData(SubArray<float> dest)
        {
            // Without samples the destination keeps what it holds.
            if (m_fData != null)
                base.GenerateData(dest);
        }

        public override void ReleaseSegmentMemory()
        {
            m_fData = null;
        }

        /// <summary>
        /// The samples as base64 of their 4-byte floats.
        /// </summary>
        public override void WriteData(XmlTextWriter writer)
        {
            byte[] bytes = new byte[checked(m_fData.Length * sizeof(float))];
            Buffer.BlockCopy(m_fData, 0, bytes, 0, bytes.Length);
            writer.WriteBase64(bytes, 0, bytes.Length);
        }

        protected override double Value(int i)
        {
            return m_fData[i];
        }
    }
}
