using System.Collections.Generic;

namespace Keysight.Wfe.Common
{
    /// <summary>
    /// One step of a sequence, over a waveform file.
    /// </summary>
    public interface ISequenceNode
    {
        int StepID { get; set; }
        IDictionary<enumChannelID, IList<float>> DataPoints { get; }
        float[] GetDataPoints();
        float[] GetDataPoints(enumChannelID eCh);
        bool IsChannelDataAvailable(enumChannelID oChannel);
        string ArbitraryName { get; }
        string ArbitraryFilePath { get; }
        System.Drawing.Image ArbitraryImage { get; }
        int ArbSegSamplesCount { get; set; }
        int RepeatCount { get; set; }
        float Min { get; }
        float Max { get; }

        event SequenceValueChange OnValueChange;
        void FireOnValueChangeEvent(enumSequenceValueType SeqValue, object objNewValue, ISequenceNode objChanged);
        void RefreshInfoFromfile();
        void ModifySequence(enumSequenceValueType SeqValue, object newVal);
        int RepeatedPointsCount();
        void Save(string Destfilepath, object metaData);
        void Save(string Destfilepath, double SampleRate);
    }

    /// <summary>
    /// Step of a 33500 sequence: marker point, play control and marker mode.
    /// </summary>
    public interface I33500SequenceNode : ISequenceNode
    {
        int MarkerPoint { get; set; }
        enumSequencePlayControl PlayControl { get; set; }
        enumSequenceMarkerMode MarkerMode { get; set; }
    }

    /// <summary>
    /// Step of an 81180 sequence: segment number and jump flag.
    /// </summary>
    public interface I81180SequenceNode : ISequenceNode
    {
        int SegmentNumber { get; set; }
        bool JumpFlag { get; set; }
    }
}
