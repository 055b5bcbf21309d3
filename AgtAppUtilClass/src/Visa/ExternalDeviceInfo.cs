using System;

namespace AgtAppUtilClass.Visa
{
    /// <summary>
    /// An instrument found on the I/O interfaces: its SICL address and its identity (*IDN?).
    /// </summary>
    public class ExternalDeviceInfo
    {
        private readonly string mSiclAddress;
        private readonly string mIdentity;

        public ExternalDeviceInfo(string siclAddress, string identity)
        {
            mSiclAddress = siclAddress;
            mIdentity = identity;
        }

        public string SiclAddress { get { return mSiclAddress; } }

        public string Identity { get { return mIdentity; } }

        public override string ToString()
        {
            return mSiclAddress + "  " + mIdentity;
        }
    }
}
