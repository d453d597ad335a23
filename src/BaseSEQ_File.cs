using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Keysight.Wfe.Common;

namespace Keysight.Wfe.FileOperations
{
    /// <summary>
    /// Sequence file: a text header, then a line a step that starts with the quoted path of the
    /// step's waveform, relative to the sequence file, followed by the step's own values.
    /// </summary>
    public abstract class BaseSEQ_File : ISEQ_File
    {
        protected const string FILE_FORMAT_VERSION = "1.10";

        protected BaseSEQ_File(string strFilePath)
        {
            FileName = strFilePath;
            MetaData = new Dictionary<enumMetaDataParams, object>();
        }

        #region IFile Members

        public IDictionary<enumMetaDataParams, object> MetaData { get; set; }

        public abstract enumFileType FileType { get; }

        public string FileName { get; private set; }

        #endregion

        #region ISEQ_File Members

        public IList<ISequenceNode> ReadSequences(enumChannelID eChannelID)
        {
            IList<ISequenceNode> oSequenceList = new List<ISequenceNode>();
            string strFolder = Path.GetDirectoryName(FileName);
            foreach (string strLine in File.ReadAllLines(FileName))
            {
                if (strLine.StartsWith("\""))
                {
                    int nQuote = strLine.IndexOf('"', 1);
                    string strPath = Path.Combine(strFolder, strLine.Substring(1, nQuote - 1));
                    string[] fields = strLine.Substring(nQuote + 2).Split(',');
                    oSequenceList.Add(CreateStep(oSequenceList.Count + 1, strPath, fields));
                }
                else if (strLine.StartsWith(Constants.SAMPLE_RATE + ":"))
                {
                    MetaData[enumMetaDataParams.eSamplingRate] = double.Parse(strLine.Substring(Constants.SAMPLE_RATE.Length + 1), CultureInfo.InvariantCulture);
                }
            }
            return oSequenceList;
        }

        /// <summary>
        /// Copies each step's waveform into the folder and lists the copies, in order.
        /// </summary>
        public void WriteSequences(IList<ISequenceNode> oSequenceList, string strSequenceFolder, enumChannelID eChannelID)
        {
            using (StreamWriter oWriter = new StreamWriter(FileName))
            {
                oWriter.NewLine = "\r\n";
                oWriter.WriteLine(Constants.FILE_FORMAT + ":" + FILE_FORMAT_VERSION);
                oWriter.WriteLine(Constants.CHANNEL_COUNT + ":1");
                oWriter.WriteLine(Constants.SAMPLE_RATE + ":" + ((double)MetaData[enumMetaDataParams.eSamplingRate]).ToString("R", CultureInfo.InvariantCulture));
                foreach (ISequenceNode oNode in oSequenceList)
                {
                    string strSource = StepWaveformPath(oNode);
                    File.Copy(strSource, Path.Combine(strSequenceFolder, Path.GetFileName(strSource)), true);
                    string strRelative = Path.Combine(Path.GetFileName(strSequenceFolder), Path.GetFileName(strSource));
                    oWriter.WriteLine("\"" + strRelative + "\"," + StepValues(oNode));
                }
            }
        }

        #endregion

        /// <summary>
        /// The waveform file that the sequence lists for the step.
        /// </summary>
        protected abstract string StepWaveformPath(ISequenceNode oNode);

        /// <summary>
        /// The step's values after its path, separated by commas.
        /// </summary>
        protected abstract string StepValues(ISequenceNode oNode);

        protected abstract ISequenceNode CreateStep(int iStepID, string strPath, string[] values);
    }
}
