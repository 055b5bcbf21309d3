using System;
using System.Xml.Serialization;

namespace AgtAppUtilClass
{
    /// <summary>
    /// An instrument of devices.xml: the name the program uses for it and its SICL address.
    /// </summary>
    public class SiclDevice
    {
        private string mDeviceName;
        private string mAddress;

        public SiclDevice()
        {
        }

        public SiclDevice(string deviceName, string address)
        {
            mDeviceName = deviceName;
            mAddress = address;
        }

        public string DeviceName { get { return mDeviceName; } set { mDeviceName = value; } }

        public string Address { get { return mAddress; } set { mAddress = value; } }

        /// <summary>
        /// The address as the user writes it: a SICL address ("lan[host]:inst0", "gpib0,7") or a
        /// VISA resource ("TCPIP0::host::inst0::INSTR", "GPIB0::7::INSTR"); stored as SICL.
        /// </summary>
        [XmlIgnore]
        public string FormattedAddress
        {
            get { return mAddress; }
            set { mAddress = ToSiclAddress(value); }
        }

        /// <summary>A VISA resource name in SICL form; other text unchanged.</summary>
        public static string ToSiclAddress(string address)
        {
            if (address == null) return null;
            string[] p = address.Trim().Split(new string[] { "::" }, StringSplitOptions.None);
            string head = p[0].ToUpperInvariant();
            if (p.Length >= 3 && head.StartsWith("GPIB"))
            {
                string board = head.Substring(4);
                return "gpib" + (board.Length == 0 ? "0" : board) + "," + p[1];
            }
            if (p.Length >= 3 && head.StartsWith("TCPIP"))
            {
                return "lan[" + p[1] + "]:" + p[2];
            }
            return address.Trim();
        }
    }
}
