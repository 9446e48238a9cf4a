using System;

namespace SoMAncientCave.hacks.music
{
    /// <summary>
    /// A second-order Butterworth filter (bilinear transform of 1 / (s^2 + r*s + 1)); resonance
    /// is r, where sqrt(2) gives the flat Butterworth response and smaller values a peak.
    /// </summary>
    public class FilterButterworth
    {
        public enum PassType
        {
            Lowpass
        }

        private double a0, a1, a2, b1, b2;

        public FilterButterworth(float sampleRate, float frequency, PassType passType, float resonance)
        {
            // A cutoff at or above half the sample rate has no place on the digital axis: it is
            // held just below it, where the filter passes nearly everything.
            frequency = Math.Min(frequency, sampleRate * 0.49f);
            double c = 1.0 / Math.Tan(Math.PI * frequency / sampleRate);
            a0 = 1.0 / (1.0 + resonance * c + c * c);
            a1 = 2.0 * a0;
            a2 = a0;
            b1 = 2.0 * (1.0 - c * c) * a0;
            b2 = (1.0 - resonance * c + c * c) * a0;
        }

        /// <summary>
        /// Filters the samples in place.
        /// </summary>
        public void filter(short[] samples)
        {
            double x1 = 0, x2 = 0, y1 = 0, y2 = 0;
            for (int i = 0; i < samples.Length; i++)
            {
                double x = samples[i];
                double y = a0 * x + a1 * x1 + a2 * x2 - b1 * y1 - b2 * y2;
                x2 = x1;
                x1 = x;
                y2 = y1;
                y1 = y;
                samples[i] = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(y)));
            }
        }
    }
}
