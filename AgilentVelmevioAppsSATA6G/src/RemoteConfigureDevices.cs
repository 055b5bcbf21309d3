using System;
using AgtAppUtilClass;
using ZenriVio.Framework;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Connects the "pulsegen" device at an address given by a remote client (no dialog).
    /// SucessFlag tells whether the last connection answered "*IDN?".
    /// </summary>
    public class RemoteConfigureDevices
    {
        private string mSucessFlag = "false";

        public RemoteConfigureDevices()
        {
        }

        /// <summary>
        /// "true" after a connection that answered, otherwise "false".
        /// </summary>
        public string SucessFlag
        {
            get { return mSucessFlag; }
            set { mSucessFlag = value; }
        }

        /// <summary>
        /// Connects the pulse generator at a LAN IP address.
        /// </summary>
        public void GetConnectionIP(string ipAddress)
        {
            GetConnectionSicl(IpToAddress(ipAddress));
        }

        /// <summary>
        /// Connects the pulse generator at an instrument (SICL/VISA) address.
        /// </summary>
        public void GetConnectionSicl(string address)
        {
            mSucessFlag = "false";
            if (string.IsNullOrEmpty(address))
                return;
            try
            {
                Sicl pulsegen = FW.IO.GetConnection("pulsegen", address);
                string idn = pulsegen.Query("*IDN?");
                if (idn != null && idn.Trim('\0', '\n').Length > 0)
                    mSucessFlag = "true";
            }
            catch (Exception e)
            {
                TestStepLib.AppDebug.Trace("Error connecting the pulse generator at " + address + ": " + e.Message);
            }
        }

        /// <summary>
        /// The instrument address of a LAN instrument.
        /// </summary>
        public static string IpToAddress(string ipAddress)
        {
            return "TCPIP0::" + ipAddress + "::inst0::INSTR";
        }
    }
}
