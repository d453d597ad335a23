/*
 * Sequence entry that adds a segment number and a jump flag to the base step, reporting changes
 * through the base OnValueChange event. SegmentNumber is held between 1 and 16000 when set through
 * its property.
 */
using System;
using Keysight.Wfe.WaveformLibrary;
using Keysight.Wfe.Common;

namespace Keysight.Wfe.FileOperations
{
    public class Sequence81180Entry : BaseSequenceEntry, I81180SequenceNode
    {

        #region " Private Variables "
        private int _iSegmentNumber;
        private bool _bJumpFlag;
        #endregion

        #region " Public Properties "
        public int SegmentNumber
        {
            get { return _iSegmentNumber; }
            set
            {
                if (!(_iSegmentNumber == value))
                {
                    // Clamps out-of-range input, e.g. 0 or -7 becomes 1 and 20000 becomes 16000;
                    // because the equality test runs first, such a value can fire an event without
                    // changing the stored number.
                    if (value <= 0)
                        value = 1;
                    if (value > 16000)
                        value = 16000;
                    _iSegmentNumber = value;
                    FireOnValueChangeEvent(enumSequenceValueType.SegmentNumber, _iSegmentNumber, this);
                }
            }
        }

        public bool JumpFlag
        {
            get { return _bJumpFlag; }
            set
            {
                if (!(_bJumpFlag == value))
                {
                    _bJumpFlag = value;
                    FireOnValueChangeEvent(enumSequenceValueType.JumpFlag, _bJumpFlag, this);
                }
            }
        }

        #endregion

        public Sequence81180Entry(int StepID, string ArbitraryName, int RepeatCount, int SegmentNumber, bool JumpFlag): base(StepID, ArbitraryName,
        RepeatCount)
        {
            // Constructor values bypass the setters, so they are stored unclamped and raise no
            // event.
            _iSegmentNumber = SegmentNumber;
            _bJumpFlag = JumpFlag;
        }
        /// <summary>
        /// Play control and marker types are ignored here; JumpFlag needs a boxed bool, since it is
        /// unboxed rather than converted.
        /// </summary>
        public override void ModifySequence(enumSequenceValueType SeqValue, object newVal)
        {
            switch (SeqValue)
            {
                case enumSequenceValueType.RepeatCount:
                    this.RepeatCount = Convert.ToInt32(newVal);
                    break;
                case enumSequenceValueType.JumpFlag:
                    this.JumpFlag = (bool)newVal;
                    break;
                case enumSequenceValueType.SegmentNumber:
                    this.SegmentNumber = Convert.ToInt32(newVal);
                    break;
            }
        }



        public override int RepeatedPointsCount()
        {
            return this.ArbSegSamplesCount;
        }


    }
}
