using System.Collections.Generic;

namespace Keysight.Wfe.Common
{
    public static class CommonUtility
    {
        /// <summary>
        /// The voltage range that covers every step: the smallest Min and the largest Max.
        /// </summary>
        public static void GetSeqMinMax(IList<ISequenceNode> oSequenceList, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (ISequenceNode oNode in oSequenceList)
            {
                if (oNode.Min < min)
                    min = oNode.Min;
                if (oNode.Max > max)
                    max = oNode.Max;
            }
        }

        /// <summary>
        /// Counts per volt that every step shares: the 65534 steps of a short over the sequence's
        /// range, or 1 when the range is 0.
        /// </summary>
        public static float GetSeqScaleFator(IList<ISequenceNode> oSequenceList)
        {
            float min, max;
            GetSeqMinMax(oSequenceList, out min, out max);
            if (max - min == 0)
                return 1;
            return 65534 / (max - min);
        }
    }
}
