/*
 * Sequence entry that adds play control, marker mode and a marker point to the base step. Its
 * setters and ModifySequence route changes through the base OnValueChange event. The marker point
 * is kept non-negative and, on refresh, within the waveform's sample count.
 */
using System;
using Keysight.Wfe.WaveformLibrary;
using Keysight.Wfe.Common;

namespace Keysight.Wfe.FileOperations
{
    public class Sequence33500Entry : BaseSequenceEntry, I33500SequenceNode
    {

        #region " Private Variables "
        private enumSequencePlayControl _ePlayControl;
        private enumSequenceMarkerMode _eMarkerMode;
        private int _iMarkerPoint;
        #endregion
        #region " Public Properties "
        public int MarkerPoint
        {
            get { return _iMarkerPoint; }
            set
            {
                // The equality test runs before clamping, so setting -3 when the marker is already
                // 0 passes it, becomes 0, and fires an event with an unchanged value.
                if (!(_iMarkerPoint == value))
                {
                    if (value < 0)
                        value = 0;
                    _iMarkerPoint = value;
                    FireOnValueChangeEvent(enumSequenceValueType.MarkerPoint, _iMarkerPoint, this);
                }
            }
        }

        public enumSequencePlayControl PlayControl
        {
            get { return _ePlayControl; }
            set
            {
                if (!(_ePlayControl == value))
                {
                    _ePlayControl = value;
                    FireOnValueChangeEvent(enumSequenceValueType.PlayControl, _ePlayControl, this);
                }
            }
        }

        public enumSequenceMarkerMode MarkerMode
        {
            get { return _eMarkerMode; }
            set
            {
                if (!(_eMarkerMode == value))
                {
                    _eMarkerMode = value;
                    FireOnValueChangeEvent(enumSequenceValueType.MarkerMode, _eMarkerMode, this);
                }
            }
        }
        #endregion


        public Sequence33500Entry(int StepID, string ArbitraryName, int RepeatCount, enumSequencePlayControl PlayControl,
        enumSequenceMarkerMode MarkerMode, int iMarkerPoint) : base(StepID, ArbitraryName, RepeatCount)
        {
            _ePlayControl = PlayControl;
            _eMarkerMode = MarkerMode;
            // During construction the base constructor has already run the refresh override while
            // _iMarkerPoint was still 0, so iMarkerPoint is stored here without being clamped.
            _iMarkerPoint = iMarkerPoint;
        }

        /// <summary>
        /// Pulls the marker back to the sample count when it lies past the end, e.g. marker 500 on
        /// a 300-sample file becomes 300; this goes through the setter, so an event fires.
        /// </summary>
        protected override void PrivateRefreshInfoFromfile()
        {
            base.PrivateRefreshInfoFromfile();
            if (_iArbSegSamplesCount < MarkerPoint)
                MarkerPoint = _iArbSegSamplesCount;
        }

        /// <summary>
        /// Value types this entry does not own, such as StepID, are ignored; numeric values go
        /// through Convert, but enum values must already be boxed as the matching enum type.
        /// </summary>
        public override void ModifySequence(enumSequenceValueType SeqValue, object newVal)
        {
            switch (SeqValue)
            {
                case enumSequenceValueType.RepeatCount:
                    this.RepeatCount = Convert.ToInt32(newVal);
                    break;
                case enumSequenceValueType.PlayControl:
                    this.PlayControl = (enumSequencePlayControl)newVal;
                    break;
                case enumSequenceValueType.MarkerMode:
                    this.MarkerMode = (enumSequenceMarkerMode)newVal;
                    break;
                case enumSequenceValueType.MarkerPoint:
                    this.MarkerPoint = Convert.ToInt32(newVal);
                    break;
            }
        }

        public override int RepeatedPointsCount()
        {
            return this.ArbSegSamplesCount;
        }
    }
}
