// Stand-in for the signals at the inputs of a real scope (see Sicl.cs): a differential serial
// data pair on channels 1 (P) and 3 (N), computed at any time t, that the simulated scope
// samples into its waveform records.
using System;

namespace AgtAppUtilClass.Simulation
{
    /// <summary>
    /// An NRZ bit stream with a finite edge time, repeated forever: the positive leg on
    /// channel 1, the negative leg on channel 3, nothing on channels 2 and 4.
    /// </summary>
    public class SimulatedSignal
    {
        /// <summary>Bit rate in bit/s (SATA Gen1 by default).</summary>
        public double BitRate = 1.5e9;
        /// <summary>The repeated bit pattern; "10" is the high-frequency test pattern.</summary>
        public string Pattern = "1010101010";
        /// <summary>Single-ended amplitude of each leg in volts (a 1 is +Amplitude).</summary>
        public double Amplitude = 0.25;
        /// <summary>Common-mode voltage of both legs.</summary>
        public double CommonMode = 0.0;
        /// <summary>20-80 % edge time in seconds.</summary>
        public double EdgeTime = 100e-12;

        /// <summary>The voltage at a scope input at time t; channel is 1 to 4.</summary>
        public double Voltage(int channel, double t)
        {
            if (channel == 1) return CommonMode + Amplitude * Level(t);
            if (channel == 3) return CommonMode - Amplitude * Level(t);
            return 0.0;
        }

        /// <summary>The normalized data level (-1 to +1) at time t, edges shaped by tanh.</summary>
        public double Level(double t)
        {
            double ui = 1.0 / BitRate;
            double position = t / ui;
            long bit = (long)Math.Floor(position);
            double inBit = position - bit;
            double current = mBit(bit), previous = mBit(bit - 1), next = mBit(bit + 1);
            // Each edge sits on a bit boundary; 1.1 scales tanh so 20-80 % takes EdgeTime.
            double k = 1.1 * ui / EdgeTime;
            double level = current;
            level += (previous - current) * 0.5 * (1 - Math.Tanh(k * inBit));
            level += (next - current) * 0.5 * (1 + Math.Tanh(k * (inBit - 1)));
            return level;
        }

        private double mBit(long index)
        {
            int n = Pattern.Length;
            int i = (int)(((index % n) + n) % n);
            return Pattern[i] == '1' ? 1.0 : -1.0;
        }
    }
}
