/*
 * Contract for sequence files that read and write lists of sequence nodes per channel.
 */
using System.Collections.Generic;
using Keysight.Wfe.WaveformLibrary;
using Keysight.Wfe.Common;

namespace Keysight.Wfe.FileOperations
{
    public interface ISEQ_File : IFile {
        IList<ISequenceNode> ReadSequences(enumChannelID eChannelID);
        void WriteSequences(IList<ISequenceNode> oSequenceList, string strSequenceFolder, enumChannelID eChannelID);
    }
}
