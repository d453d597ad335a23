/*
 * Supplies the .seq details that BaseSEQ_File asks for: the file type, the .barb path each step
 * points at, and the step's four values as comma-separated text, written and parsed in the same
 * order of repeat count, play control, marker mode and marker point.
 */
using System;
using System.Globalization;
using System.IO;
using Keysight.Wfe.Common;

namespace Keysight.Wfe.FileOperations
{
    /// <summary>
    /// .seq: each step is the .barb copy of its waveform, with repeat count, play control, marker
    /// mode and marker point.
    /// </summary>
    public class SEQ33500_File : BaseSEQ_File
    {
        public SEQ33500_File(string strFilePath) : base(strFilePath)
        {
        }

        public override enumFileType FileType
        {
            get { return enumFileType.eSEQ; }
        }

        protected override string StepWaveformPath(ISequenceNode oNode)
        {
            // Same folder and name with a new extension: a.wvf gives a.barb.
            return Path.ChangeExtension(oNode.ArbitraryFilePath, ".barb");
        }

        protected override string StepValues(ISequenceNode oNode)
        {
            I33500SequenceNode oStep = (I33500SequenceNode)oNode;
            // Numbers use the invariant culture, and the enums are written by name for Enum.Parse
            // in CreateStep to read back.
            return String.Join(",", oStep.RepeatCount.ToString(CultureInfo.InvariantCulture), oStep.PlayControl,
                oStep.MarkerMode, oStep.MarkerPoint.ToString(CultureInfo.InvariantCulture));
        }

        protected override ISequenceNode CreateStep(int iStepID, string strPath, string[] values)
        {
            return SeqFactory.CreateSequenceNode(iStepID, strPath, int.Parse(values[0], CultureInfo.InvariantCulture),
                (enumSequencePlayControl)Enum.Parse(typeof(enumSequencePlayControl), values[1]),
                (enumSequenceMarkerMode)Enum.Parse(typeof(enumSequenceMarkerMode), values[2]),
                int.Parse(values[3], CultureInfo.InvariantCulture));
        }
    }
}
