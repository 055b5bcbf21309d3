// Stand-in for VISA resource discovery (the I/O library's "find resources" over GPIB/LAN/USB,
// not available here): lists the GPIB instruments of the simulated bench (see Sicl.cs), each
// with the identity it answers to *IDN?.
using System;
using System.Collections.Generic;
using AgtAppUtilClass.Simulation;

namespace AgtAppUtilClass.Visa
{
    public static class Visa
    {
        /// <summary>The instruments that answer on the GPIB interfaces.</summary>
        public static List<ExternalDeviceInfo> FindConnectedDevices()
        {
            List<ExternalDeviceInfo> devices = new List<ExternalDeviceInfo>();
            foreach (string address in SimulatedBench.GpibAddresses())
            {
                Sicl io = Sicl.Create(new SiclDevice("discovery", address));
                try
                {
                    devices.Add(new ExternalDeviceInfo(address, io.Query("*IDN?").Trim()));
                }
                catch (Sicl.SiclIOException)
                {
                }
                finally
                {
                    io.Disconnect();
                }
            }
            return devices;
        }
    }
}
