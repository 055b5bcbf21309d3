// Stand-in for VISA resource discovery (the I/O library's "find resources" over GPIB/LAN/USB,
// not available here): lists the simulated scope at this machine's LAN address and the GPIB
// instruments of the simulated bench (see Sicl.cs), each with the identity it answers to *IDN?.
using System;
using System.Collections.Generic;
using AgtAppUtilClass.Simulation;

namespace AgtAppUtilClass.Visa
{
    public static class Visa
    {
        /// <summary>The instruments that answer on the LAN (as known to the I/O library) and GPIB interfaces.</summary>
        public static List<ExternalDeviceInfo> FindConnectedDevices()
        {
            List<ExternalDeviceInfo> devices = new List<ExternalDeviceInfo>();
            List<string> addresses = SimulatedBench.GpibAddresses();
            addresses.Insert(0, SimulatedBench.LOCAL_SCOPE_ADDRESS);
            foreach (string address in addresses)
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
