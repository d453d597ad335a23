/*
 * Creates sequence entries through their interfaces, with the overload picked by its parameters:
 * marker and play-control arguments give a Sequence33500Entry, while segment number and jump flag
 * give a Sequence81180Entry. Each constructor reads the waveform file's metadata.
 */
using Keysight.Wfe.Common;

namespace Keysight.Wfe.FileOperations
{
    public static class SeqFactory
    {
        public static I33500SequenceNode CreateSequenceNode(int StepID, string ArbitraryFilePath, int RepeatCount, enumSequencePlayControl PlayControl,
        enumSequenceMarkerMode MarkerMode, int iMarkerPoint)
        {
            return new Sequence33500Entry(StepID, ArbitraryFilePath, RepeatCount, PlayControl, MarkerMode, iMarkerPoint);
        }

        public static I81180SequenceNode CreateSequenceNode(int StepID, string ArbitraryFilePath, int RepeatCount, int SegmentNumber, bool JumpFlag)
        {
            return new Sequence81180Entry(StepID, ArbitraryFilePath, RepeatCount, SegmentNumber, JumpFlag);
        }
    }
}
