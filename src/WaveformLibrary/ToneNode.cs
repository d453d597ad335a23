/*
 * Plain settable record of one tone: its number, center frequency, phase and whether the tone is
 * on.
 */
namespace Keysight.Wfe.WaveformLibrary
{
    public class ToneNode : IToneNode
    {
        public int ToneNumber { get; set; }
        public double CenterFreq { get; set; }
        public double Phase { get; set; }
        public bool ToneOnOff { get; set; }
    }
}
