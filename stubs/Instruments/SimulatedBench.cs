// Stand-in for the instruments that the SICL/VISA I/O libraries reach over LAN and GPIB (see
// Sicl.cs): which simulated instrument answers at an address.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace AgtAppUtilClass.Simulation
{
    /// <summary>
    /// The simulated instruments by address. A USB or local-host address, or a LAN or HiSLIP
    /// address of this machine (127.x.x.x, localhost or its host name), reaches a simulated scope,
    /// a GPIB address a simulated pulse generator; one instrument per address, keeping its state
    /// between sessions. Other addresses, another host's among them, reach nothing.
    /// </summary>
    public static class SimulatedBench
    {
        /// <summary>The GPIB address at which a pulse generator is attached from the start.</summary>
        public const string DEFAULT_PULSE_GENERATOR_ADDRESS = "gpib0,10";

        private static readonly Dictionary<string, SimulatedInstrument> sInstruments = new Dictionary<string, SimulatedInstrument>();
        private static readonly Regex reGpib = new Regex(@"^(gpib|hpib)(\d*)\s*,\s*(\d+)$", RegexOptions.IgnoreCase);
        /// <summary>The address of the scope that VISA discovery lists on this machine.</summary>
        public const string LOCAL_SCOPE_ADDRESS = "lan[127.0.0.1]:inst0";

        private static readonly Regex reScope = new Regex(@"^(usb|localhost|inst|127\.)|^(lan|tcpip|hislip)\w*\[(localhost|127\.[\d.]+|"
            + Regex.Escape(System.Net.Dns.GetHostName()) + @")\]", RegexOptions.IgnoreCase);

        static SimulatedBench()
        {
            Open(DEFAULT_PULSE_GENERATOR_ADDRESS);
        }

        /// <summary>The instrument at address, or null when nothing answers there.</summary>
        public static SimulatedInstrument Open(string address)
        {
            string key = Normalize(address);
            if (key == null) return null;
            lock (sInstruments)
            {
                SimulatedInstrument instrument;
                if (!sInstruments.TryGetValue(key, out instrument))
                {
                    string serial = "SIM" + (sInstruments.Count + 1).ToString("00000");
                    if (reGpib.IsMatch(key)) instrument = new SimulatedPulseGenerator(serial);
                    else if (reScope.IsMatch(key)) instrument = new SimulatedScope(serial);
                    else return null;
                    sInstruments.Add(key, instrument);
                }
                return instrument;
            }
        }

        /// <summary>The SICL addresses of the GPIB instruments on the bench.</summary>
        public static List<string> GpibAddresses()
        {
            List<string> addresses = new List<string>();
            lock (sInstruments)
            {
                foreach (string key in sInstruments.Keys)
                {
                    if (reGpib.IsMatch(key)) addresses.Add(key);
                }
            }
            return addresses;
        }

        /// <summary>An address in one form: SICL, lower case, "gpib" for "hpib", board 0 by default.</summary>
        public static string Normalize(string address)
        {
            if (string.IsNullOrEmpty(address)) return null;
            string a = SiclDevice.ToSiclAddress(address).Trim().ToLowerInvariant();
            Match m = reGpib.Match(a);
            if (m.Success)
            {
                return "gpib" + (m.Groups[2].Value.Length == 0 ? "0" : m.Groups[2].Value) + "," + int.Parse(m.Groups[3].Value);
            }
            return a;
        }
    }
}
