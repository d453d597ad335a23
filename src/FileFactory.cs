/*
 * Chooses a file handler from the type FileUtility derives from a path, and uses those handlers to
 * save waveform and sequence files. GetFileObject is the single dispatch point; the other methods
 * cast its result to the interface they need, so a handler that does not implement it fails at the
 * cast. For .seq paths, sequence saving first calls CopyFileTo on a BARB_File for each node's
 * arbitrary file, using shared limits and a shared scale factor. It then writes the sequence using
 * a folder named after the sequence file.
 */
using System.Collections.Generic;
using Keysight.Wfe.WaveformLibrary;
using System.Diagnostics;
using Keysight.Wfe.Resources;
using DevComponents.DotNetBar;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using Keysight.Wfe.Common;
using Keysight.Wfe.Diagnostic;

namespace Keysight.Wfe.FileOperations
{
    public static class FileFactory
    {
        public static IData_File GetFileForSeq(string filepath)
        {
            // Rejects paths that FileUtility does not class as waveform format before dispatching.
            if (!FileUtility.IsWaveformTypeFormat(filepath))
                throw new FileException(enumEventType.MAJ, "Not a valid seq file format", null);

            return (IData_File)GetFileObject(filepath);
        }

        /// <summary>
        /// An unhandled type returns null. Debug.Assert only acts in debug builds, so callers that
        /// dereference the result then get a NullReferenceException.
        /// </summary>
        public static IFile GetFileObject(string filepath)
        {
            IFile objfile = null;
            enumFileType filetype = FileUtility.GetFileTypeFromPath(filepath);

            switch (filetype)
            {
                case enumFileType.eARB:
                    objfile = new ARB_File(filepath); break;
                case enumFileType.eBARB:
                    objfile = new BARB_File(filepath); break;
                case enumFileType.eWVF:
                    objfile = new WVF_File(filepath); break;
                case enumFileType.eSEQ:
                    objfile = new SEQ33500_File(filepath); break;
                case enumFileType.eDSEQ:
                    objfile = new SEQ81180_File(filepath); break;
                default:
                    Debug.Assert(false, "Please add handler for this file type");
                    break;
            }
            return objfile;
        }

        public static void SaveWaveformFile(string filepath, IDictionary<enumChannelID, IList<ISegment>> oData, IDictionary<enumMetaDataParams, object> MetaDatasettings)
        {
            // Metadata is assigned to the handler before WriteSegments is called.
            IData_File objfile = (IData_File)FileFactory.GetFileObject(filepath);
            objfile.MetaData = MetaDatasettings;
            objfile.WriteSegments(oData);
        }

        public static void SaveSequenceFile(string FilePath, IList<ISequenceNode> SequenceList, IDictionary<enumMetaDataParams, object> MetaDatasettings)
        {
            BARB_File clsBarbFile = null;
            ISEQ_File clsSeqFile = null;
            enumFileType fileType = FileUtility.GetFileTypeFromPath(FilePath);

            // Only .seq saves take this pass. The limits and scale factor are computed once over
            // the whole list, so every referenced file receives the same values.
            if (fileType == enumFileType.eSEQ)
            {
                float minVolt, maxVolt, scaleFactorf;
                CommonUtility.GetSeqMinMax(SequenceList, out minVolt, out maxVolt);
                
                scaleFactorf = CommonUtility.GetSeqScaleFator(SequenceList);

                foreach (ISequenceNode opSeqInfo in SequenceList)
                {
                    clsBarbFile = new BARB_File(opSeqInfo.ArbitraryFilePath);
                    clsBarbFile.MetaData = MetaDatasettings;
                    clsBarbFile.CopyFileTo(minVolt, maxVolt, scaleFactorf);
                }
            }

            // The folder is named after the file and sits beside it. For example, C:\w\a.seq gives
            // C:\w\a.
            string folderName = Path.Combine(Path.GetDirectoryName(FilePath), Path.GetFileNameWithoutExtension(FilePath));

            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }
            clsSeqFile = (ISEQ_File)GetFileObject(FilePath);
            clsSeqFile.MetaData = MetaDatasettings;
            // The sequence is always written for Channel1.
            clsSeqFile.WriteSequences(SequenceList, folderName, enumChannelID.Channel1);

            clsSeqFile = null;
        }
    }
}
