namespace Keysight.Wfe.Common
{
    /// <summary>
    /// Output channel of the instrument; the values are the channel numbers, which the importers
    /// rely on when they cast 1, 2, ... to a channel.
    /// </summary>
    public enum enumChannelID
    {
        Channel1 = 1,
        Channel2 = 2
    }

    /// <summary>
    /// The sequence step value that changed, passed with OnValueChange.
    /// </summary>
    public enum enumSequenceValueType
    {
        StepID,
        ArbSegSamplesCount,
        RepeatCount,
        PlayControl,
        MarkerMode,
        MarkerPoint,
        SegmentNumber,
        JumpFlag
    }

    public enum enumSequencePlayControl
    {
        Once,
        OnceWaitTrig,
        Repeat,
        RepeatInf,
        RepeatTilTrig
    }

    public enum enumSequenceMarkerMode
    {
        Maintain,
        LowAtStart,
        HighAtStart,
        HighAtStartGoLow
    }

    public delegate void SequenceValueChange(enumSequenceValueType SeqValue, object objNewValue, ISequenceNode objChanged);
}
