/*
 * Represents one step of a waveform sequence backed by a waveform file on disk, and is the shared
 * base of the per-instrument entry types. The constructor stores step, path and repeat count, then
 * reads the file's metadata for thumbnail, sample count and value range. Sample data is read from
 * the file again, through FileFactory, on every data request. Property setters raise OnValueChange
 * only when a value actually changes, and Save copies the file and repoints the entry at the copy.
 */
using System.Collections.Generic;
using Keysight.Wfe.WaveformLibrary;
using Keysight.Wfe.Common;
using System.Linq;
using System.IO;
using System;

namespace Keysight.Wfe.FileOperations
{
    public abstract class BaseSequenceEntry : ISequenceNode
    {
        #region " Private Variables "
        private System.Drawing.Image m_oArbitraryImage;
        #endregion

        #region " Public Properties "

        private int _iStepID;
        public int StepID
        {
            get { return _iStepID; }
            set
            {
                if (!(_iStepID == value))
                {
                    _iStepID = value;
                    FireOnValueChangeEvent(enumSequenceValueType.StepID, _iStepID, this);
                }
            }
        }

        /// <summary>
        /// Builds per-channel sample lists by generating each segment's data and releasing each
        /// segment right after its samples are copied. Each channel is dropped from the source
        /// dictionary once it is done. Min, Max and ArbSegSamplesCount are overwritten for every
        /// channel, so after the loop they describe the last channel processed, and the count
        /// change can raise OnValueChange.
        /// </summary>
        public IDictionary<enumChannelID, IList<float>> DataPoints
        {
            get
            {
                IData_File m_oBIN_File = FileFactory.GetFileForSeq(_strArbitraryFilePath);
                IDictionary<enumChannelID, IList<ISegment>> m_oSegmentListDitionary = null;
                m_oSegmentListDitionary = m_oBIN_File.ReadSegmentsList();
                IDictionary<enumChannelID, IList<float>> m_List = new Dictionary<enumChannelID, IList<float>>();
                while (m_oSegmentListDitionary.Count > 0)
                {
                    // Takes whichever key enumerates first; the loop ends because that key is
                    // removed below.
                    enumChannelID eChannel = m_oSegmentListDitionary.Keys.ElementAt(0);
                    IList<ISegment> iListSegs = m_oSegmentListDitionary[eChannel];
                    List<float> FloatDataPoints = new List<float>();
                    foreach (ISegment oSegment in iListSegs)
                    {
                        FloatDataPoints.AddRange(oSegment.GenerateData());
                        oSegment.ReleaseSegmentMemory();
                    }
                    m_oSegmentListDitionary.Remove(eChannel);
                    GC.Collect();
                    // Min and Max need at least one sample, so a channel whose segments generate
                    // no data throws here.
                    UpdateMinMax(FloatDataPoints.Min(), FloatDataPoints.Max());
                    ArbSegSamplesCount = FloatDataPoints.Count;
                    m_List.Add(eChannel, FloatDataPoints);
                }
                m_oSegmentListDitionary.Clear();
                GC.Collect();
                m_oSegmentListDitionary = null;
                return m_List;
            }
        }

        /// <summary>
        /// Opens the file anew on each call and returns the file object's flat sample array; the
        /// entry's Min, Max and sample count are not touched.
        /// </summary>
        public float[] GetDataPoints()
        {
            IData_File m_oBIN_File = FileFactory.GetFileForSeq(_strArbitraryFilePath);
            float[] m_List = m_oBIN_File.GetDataPoints();
            m_oBIN_File = null;
            return m_List;
        }

        public float[] GetDataPoints(enumChannelID eCh)
        {
            IData_File m_oBIN_File = FileFactory.GetFileForSeq(_strArbitraryFilePath);
            float[] m_List = m_oBIN_File.GetDataPoints(eCh);
            m_oBIN_File = null;
            return m_List;
        }

        /// <summary>
        /// Reads the file's whole segment list only to test whether the channel key is present.
        /// </summary>
        public bool IsChannelDataAvailable(enumChannelID oChannel)
        {
            bool blValue = false;
            IData_File m_oBIN_File = FileFactory.GetFileForSeq(_strArbitraryFilePath);
            IDictionary<enumChannelID, IList<ISegment>> m_oSegmentListDitionary = null;
            m_oSegmentListDitionary = m_oBIN_File.ReadSegmentsList();

            if (m_oSegmentListDitionary.ContainsKey(oChannel))
                blValue = true;

            return blValue;
        }

        /// <summary>
        /// File name without folder or extension, e.g. "waves/sine.barb" gives "sine".
        /// </summary>
        public string ArbitraryName
        {
            get
            {
                return Path.GetFileNameWithoutExtension(_strArbitraryFilePath);
            }
        }

        public string ArbitraryFilePath
        {
            get
            {
                return _strArbitraryFilePath;
            }
        }

        public System.Drawing.Image ArbitraryImage { get => m_oArbitraryImage; private set => m_oArbitraryImage = value; }

        public int ArbSegSamplesCount
        {
            get { return _iArbSegSamplesCount; }
            set
            {
                if (!(_iArbSegSamplesCount == value))
                {
                    _iArbSegSamplesCount = value;
                    FireOnValueChangeEvent(enumSequenceValueType.ArbSegSamplesCount, _iArbSegSamplesCount, this);
                }
            }
        }

        public int RepeatCount
        {
            get { return _iRepeatCount; }
            set
            {
                if (!(_iRepeatCount == value))
                {
                    _iRepeatCount = value;
                    FireOnValueChangeEvent(enumSequenceValueType.RepeatCount, _iRepeatCount, this);
                }
            }
        }

        public float Min
        {
            get { return _min; }
        }

        public float Max
        {
            get { return _max; }
        }

        #endregion

        #region " Public events "
        public event SequenceValueChange OnValueChange;
        /// <summary>
        /// Setters pass the new value; RefreshInfoFromfile passes null with the sample-count type
        /// to signal a general refresh.
        /// </summary>
        public void FireOnValueChangeEvent(enumSequenceValueType SeqValue, object objNewValue, ISequenceNode objChanged)
        {
            if (OnValueChange != null)
                OnValueChange(SeqValue, objNewValue, objChanged);
        }
        #endregion


        private string _strArbitraryFilePath;
        protected int _iArbSegSamplesCount;
        private int _iRepeatCount;
        private float _min;
        private float _max;
        public BaseSequenceEntry(int StepID, string ArbitraryFilePath, int RepeatCount)
        {
            _iStepID = StepID;
            _strArbitraryFilePath = ArbitraryFilePath;
            _iRepeatCount = RepeatCount;
            // Runs the virtual refresh from the constructor, so a derived override executes before
            // the derived constructor body has set its own fields.
            PrivateRefreshInfoFromfile();
        }

        /// <summary>
        /// Loads thumbnail and sample count from the metadata; both keys are read and cast without
        /// a check, so they must be present with matching types. The count is written to the field,
        /// not the property, so no event fires. Min and Max change only when both range keys exist;
        /// otherwise they keep earlier values, 0 on a new entry.
        /// </summary>
        protected virtual void PrivateRefreshInfoFromfile()
        {
            IDictionary<enumMetaDataParams, object> metaData = FileUtility.GetMetaDataForFile(_strArbitraryFilePath);
            ArbitraryImage = (System.Drawing.Image)metaData[enumMetaDataParams.eThumbnail];
            _iArbSegSamplesCount = (int)metaData[enumMetaDataParams.eDataPointCount];
            if (metaData.ContainsKey(enumMetaDataParams.eMinVal) && metaData.ContainsKey(enumMetaDataParams.eMaxVal))
                UpdateMinMax((float)metaData[enumMetaDataParams.eMinVal], (float)metaData[enumMetaDataParams.eMaxVal]);

        }

        public void RefreshInfoFromfile()
        {
            PrivateRefreshInfoFromfile();
            // Raised once after the silent refresh so listeners re-read the entry.
            this.FireOnValueChangeEvent(enumSequenceValueType.ArbSegSamplesCount, null, this);
        }

        private void UpdateMinMax(float min, float max)
        {
            _min = min;
            _max = max;
        }

        public abstract void ModifySequence(enumSequenceValueType SeqValue, object newVal);
        public abstract int RepeatedPointsCount();
        /// <summary>
        /// Copies first and repoints only after the copy returns, so a failed copy leaves the entry
        /// on its old file; later data reads use the new path.
        /// </summary>
        public void Save(string Destfilepath, object metaData)
        {
            FileUtility.CopyFileForSeq(_strArbitraryFilePath, Destfilepath, metaData);
            _strArbitraryFilePath = Destfilepath;
        }

        public void Save(string Destfilepath, double SampleRate)
        {
            FileUtility.CopyFileForSeq(_strArbitraryFilePath, Destfilepath, SampleRate);
            _strArbitraryFilePath = Destfilepath;
        }

    }
}
