/*
 * Supplies the .dseq details that BaseSEQ_File asks for: the file type, the step's waveform path
 * used unchanged, and its repeat count, segment number and jump flag as comma-separated text,
 * parsed back in that order.
 */
using System;
using System.Globalization;
using Keysight.Wfe.Common;

namespace Keysight.Wfe.FileOperations
{
    /// <summary>
    /// .dseq: each step is a copy of its waveform file as it is, with repeat count, segment number
    /// and jump flag.
    /// </summary>
    public class SEQ81180_File : BaseSEQ_File
    {
        public SEQ81180_File(string strFilePath) : base(strFilePath)
        {
        }

        public override enumFileType FileType
        {
            get { return enumFileType.eDSEQ; }
        }

        protected override string StepWaveformPath(ISequenceNode oNode)
        {
            return oNode.ArbitraryFilePath;
        }

        protected override string StepValues(ISequenceNode oNode)
        {
            I81180SequenceNode oStep = (I81180SequenceNode)oNode;
            // JumpFlag comes out as True or False, which bool.Parse reads back.
            return String.Join(",", oStep.RepeatCount.ToString(CultureInfo.InvariantCulture),
                oStep.SegmentNumber.ToString(CultureInfo.InvariantCulture), oStep.JumpFlag);
        }

        protected override ISequenceNode CreateStep(int iStepID, string strPath, string[] values)
        {
            // Numbers are read with the invariant culture, as they were written; a missing value
            // or unparsable text throws.
            return SeqFactory.CreateSequenceNode(iStepID, strPath, int.Parse(values[0], CultureInfo.InvariantCulture),
                int.Parse(values[1], CultureInfo.InvariantCulture), bool.Parse(values[2]));
        }
    }
}
