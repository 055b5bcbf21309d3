// Stand-in for the signals at the inputs of a real scope (see Sicl.cs): the device under test
// wired to the scope, computed at any time t, that the simulated scope samples. A test or a user
// describes it in a small text file (see Load) named by the setting SimulatedSignalFile.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace AgtAppUtilClass.Simulation
{
    /// <summary>
    /// A differential NRZ bit stream (positive leg on PosChannel, negative leg on NegChannel),
    /// repeated forever, with random, periodic and duty-cycle jitter and spread-spectrum clocking.
    /// With an OOB timeline (Oob) the pair is idle except in the OOB bursts that the device sends
    /// after each trigger-output edge of the pulse generator, which TriggerChannel shows.
    /// </summary>
    public class SimulatedSignal
    {
        /// <summary>Bit rate in bit/s (SATA Gen1 by default).</summary>
        public double BitRate = 1.5e9;
        /// <summary>The repeated bit pattern: bits ("0011") or a name (HFTP, MFTP, LFTP, LBP, PRBS7).</summary>
        public string Pattern = "HFTP";
        /// <summary>Single-ended amplitude of each leg in volts (a 1 is +Amplitude): the differential swing is 4 × Amplitude peak to peak.</summary>
        public double Amplitude = 0.25;
        /// <summary>Common-mode voltage of both legs.</summary>
        public double CommonMode = 0.0;
        /// <summary>20-80 % edge time in seconds.</summary>
        public double EdgeTime = 100e-12;
        /// <summary>Random jitter, rms seconds.</summary>
        public double RJ = 0;
        /// <summary>Periodic (deterministic) jitter, peak to peak seconds, sinusoidal at PJFrequency.</summary>
        public double PJ = 0;
        public double PJFrequency = 5e6;
        /// <summary>Duty-cycle distortion in seconds: rising edges late by DCD/2, falling edges early by DCD/2.</summary>
        public double DCD = 0;
        /// <summary>Intra-pair skew in seconds: the negative leg lags the positive one (common-mode content at the edges).</summary>
        public double Skew = 0;
        /// <summary>Spread-spectrum clocking: deviation in ppm (negative: down-spread) and modulation frequency (triangle).</summary>
        public double SSCDeviation = 0;
        public double SSCFrequency = 33e3;
        /// <summary>Scope inputs of the legs and of the pulse generator's trigger output.</summary>
        public int PosChannel = 1, NegChannel = 3, TriggerChannel = 4;
        /// <summary>OOB signals the device sends after each trigger edge, in order (COMINIT, COMWAKE, ALIGN); empty: continuous data.</summary>
        public string Oob = "";
        /// <summary>OOB timing: first burst after the trigger edge, burst length, gaps, pause between signals, length of ALIGN (speed negotiation).</summary>
        public double OobDelay = 2e-6, OobBurst = 106.7e-9, ComInitGap = 320e-9, ComWakeGap = 106.7e-9, OobPause = 1e-6, AlignTime = 60e-6;
        /// <summary>The device responds only while the pulse generator is armed with an amplitude of at least this (volts; 0: always).</summary>
        public double OobThreshold = 0;
        /// <summary>Trigger-output period in seconds; 0: from the pulse generator's divider and frequency.</summary>
        public double TriggerPeriod = 0;
        /// <summary>Trigger-output level (volts, ± around 0).</summary>
        public double TriggerLevel = 0.2;

        /// <summary>Address of the pulse generator whose trigger output and amplitude the device sees.</summary>
        public string GeneratorAddress = SimulatedBench.DEFAULT_PULSE_GENERATOR_ADDRESS;
        /// <summary>That pulse generator (set by the scope).</summary>
        public SimulatedPulseGenerator Generator;

        /// <summary>Acquisition number: the random jitter differs from one acquisition to the next.</summary>
        public int Seed;

        private static readonly Dictionary<string, string> sPatterns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "HFTP", "10" }, { "MFTP", "0011" }, { "LFTP", "01111000111000011100" },
            { "LBP", "11111000001111100000110011001100" }, { "PRBS7", mPrbs7() }
        };

        /// <summary>
        /// Reads a description: one "Name = value" a line for the public fields above; text from '#'
        /// to the end of a line is a comment, and blank lines are skipped.
        /// </summary>
        public static SimulatedSignal Load(string file)
        {
            SimulatedSignal s = new SimulatedSignal();
            foreach (string raw in File.ReadAllLines(file))
            {
                int hash = raw.IndexOf('#');
                string line = (hash < 0 ? raw : raw.Substring(0, hash)).Trim();
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                FieldInfo f = typeof(SimulatedSignal).GetField(line.Substring(0, eq).Trim(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (f == null || f.FieldType == typeof(SimulatedPulseGenerator)) throw new FormatException(file + ": unknown signal property in '" + line + "'");
                f.SetValue(s, Convert.ChangeType(line.Substring(eq + 1).Trim(), f.FieldType, CultureInfo.InvariantCulture));
            }
            return s;
        }

        /// <summary>The bits of the pattern.</summary>
        public string Bits
        {
            get
            {
                string bits;
                return sPatterns.TryGetValue(Pattern, out bits) ? bits : Pattern;
            }
        }

        /// <summary>The voltage at a scope input at time t; channel is 1 to 4.</summary>
        public double Voltage(int channel, double t)
        {
            if (channel == TriggerChannel && Oob.Length > 0)
            {
                double period = mPeriod;
                if (period <= 0) return 0.0;
                double x = t / period - Math.Floor(t / period);
                return x < 0.5 ? TriggerLevel : -TriggerLevel;
            }
            if (channel != PosChannel && channel != NegChannel) return 0.0;
            if (channel == NegChannel) t -= Skew;
            double level = Oob.Length > 0 ? mOobLevel(t) : Level(t);
            return channel == PosChannel ? CommonMode + Amplitude * level : CommonMode - Amplitude * level;
        }

        /// <summary>Trigger-output period now: the description's, else the generator's divider over its frequency.</summary>
        public double TriggerPeriodNow
        {
            get
            {
                if (TriggerPeriod > 0 || Generator == null) return TriggerPeriod;
                return Generator.GetNumber(":OUTP0:DIV") / Generator.GetNumber(":FREQ");
            }
        }

        /// <summary>Takes in the pulse generator's state of now (trigger period, response) for the samples that follow.</summary>
        public void Sync()
        {
            mPeriod = TriggerPeriodNow;
            mResponds = Responds;
        }

        /// <summary>The bit position (in UI) at time t: the clock runs slow by the SSC modulation.</summary>
        public double BitPosition(double t)
        {
            if (SSCDeviation == 0) return t * BitRate;
            double p = 1.0 / SSCFrequency;
            double cycles = Math.Floor(t / p);
            double x = t / p - cycles;
            // Integral of the triangle u(t) (0 to 1 and back) over the periods begun.
            double integral = cycles * 0.5 + (x < 0.5 ? x * x : 0.25 + 2 * (x - 0.5) - (x * x - 0.25));
            return (t + SSCDeviation * 1e-6 * integral * p) * BitRate;
        }

        /// <summary>The timing error (in UI) of the edge at bit boundary b.</summary>
        public double EdgeOffset(long b, bool rising)
        {
            double ui = 1.0 / BitRate;
            double offset = PJ / 2 * Math.Sin(2 * Math.PI * PJFrequency * b * ui) + (rising ? DCD / 2 : -DCD / 2);
            if (RJ > 0) offset += RJ * mGauss(b);
            return offset / ui;
        }

        /// <summary>The normalized data level (-1 to +1) at time t, edges shaped by tanh.</summary>
        public double Level(double t)
        {
            double position = BitPosition(t);
            long bit = (long)Math.Floor(position);
            double inBit = position - bit;
            double current = mBit(bit), previous = mBit(bit - 1), next = mBit(bit + 1);
            // Each edge sits on a bit boundary, moved by its jitter; 20-80 % of a tanh edge spans
            // 2 atanh(0.6) = ln 4, so k makes it take EdgeTime.
            double k = Math.Log(4) / (EdgeTime * BitRate);
            double level = current;
            if (previous != current) level += (previous - current) * 0.5 * (1 - Math.Tanh(k * (inBit - EdgeOffset(bit, current > 0))));
            if (next != current) level += (next - current) * 0.5 * (1 + Math.Tanh(k * (inBit - 1 - EdgeOffset(bit + 1, next > 0))));
            return level;
        }

        #region OOB

        /// <summary>The level during the OOB bursts of the current trigger period, 0 (idle) elsewhere.</summary>
        private double mOobLevel(double t)
        {
            double period = mPeriod;
            if (period <= 0 || !mResponds) return 0.0;
            double start = Math.Floor(t / period) * period;
            foreach (double[] burst in Bursts())
            {
                if (t < start + burst[0]) return 0.0;
                if (t < start + burst[1]) return Level(t - start);
            }
            return 0.0;
        }

        /// <summary>The device sends its OOB signals: no threshold, or an armed generator at or above it.</summary>
        public bool Responds
        {
            get
            {
                if (OobThreshold <= 0) return true;
                return Generator != null && Generator.Armed && Generator.GetNumber(":VOLT1") >= OobThreshold;
            }
        }

        /// <summary>The bursts (start, end) after a trigger edge, in order.</summary>
        public List<double[]> Bursts()
        {
            if (mBursts != null) return mBursts;
            List<double[]> bursts = mBursts = new List<double[]>();
            double t = OobDelay;
            foreach (string raw in Oob.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string signal = raw.ToUpperInvariant();
                if (signal == "ALIGN")
                {
                    bursts.Add(new double[] { t, t + AlignTime });
                    t += AlignTime + OobPause;
                    continue;
                }
                double gap = signal == "COMWAKE" ? ComWakeGap : ComInitGap;
                for (int i = 0; i < 6; i++)
                {
                    bursts.Add(new double[] { t, t + OobBurst });
                    t += OobBurst + (i < 5 ? gap : OobPause);
                }
            }
            return bursts;
        }

        #endregion

        private List<double[]> mBursts;
        private double mPeriod;
        private bool mResponds;

        private double mBit(long index)
        {
            string bits = Bits;
            int n = bits.Length;
            int i = (int)(((index % n) + n) % n);
            return bits[i] == '1' ? 1.0 : -1.0;
        }

        /// <summary>A standard normal number fixed by the edge index and the acquisition.</summary>
        private double mGauss(long b)
        {
            ulong h = (ulong)(b * 2654435761L) ^ ((ulong)Seed * 0x9E3779B97F4A7C15UL);
            h ^= h >> 33; h *= 0xff51afd7ed558ccdUL; h ^= h >> 33; h *= 0xc4ceb9fe1a85ec53UL; h ^= h >> 33;
            double u1 = ((h >> 11) + 1.0) / 9007199254740993.0;
            double u2 = ((h & 0x7FF) + 0.5) / 2048.0;
            return Math.Sqrt(-2 * Math.Log(u1)) * Math.Cos(2 * Math.PI * u2);
        }

        private static string mPrbs7()
        {
            char[] bits = new char[127];
            int reg = 0x7F;
            for (int i = 0; i < 127; i++)
            {
                int bit = ((reg >> 6) ^ (reg >> 5)) & 1;
                reg = ((reg << 1) | bit) & 0x7F;
                bits[i] = bit == 1 ? '1' : '0';
            }
            return new string(bits);
        }
    }
}
