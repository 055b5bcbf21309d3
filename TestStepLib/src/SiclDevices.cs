/*
 * Loads named instrument addresses from an XML file into a static name-to-device map and answers
 * lookups by name. A read replaces the whole map, but only after the file has parsed and declares
 * "scope". Until then, GetDevice sees the previous map, which is empty at start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using AgtAppUtilClass;

namespace TestStepLib
{
    /// <summary>
    /// The instruments of devices.xml, by name:
    /// &lt;Devices&gt;&lt;Device name="scope" address="lan[127.0.0.1]:inst0"/&gt;...&lt;/Devices&gt;.
    /// The device "scope" is required.
    /// </summary>
    public static class SiclDevices
    {
        [XmlRoot("Devices")]
        public class DeviceFile
        {
            [XmlElement("Device")]
            public DeviceEntry[] Devices;
        }

        public class DeviceEntry
        {
            [XmlAttribute("name")]
            public string Name;
            [XmlAttribute("address")]
            public string Address;
        }

        private static Dictionary<string, SiclDevice> sDevices = new Dictionary<string, SiclDevice>();

        public static void ReadFromFile(string file)
        {
            DeviceFile content;
            using (Stream s = File.OpenRead(file))
            {
                content = (DeviceFile)new XmlSerializer(typeof(DeviceFile)).Deserialize(s);
            }
            // Building into a separate dictionary means a thrown exception leaves the earlier map
            // in place.
            Dictionary<string, SiclDevice> devices = new Dictionary<string, SiclDevice>();
            // If Devices is null, the file is treated as having no entries, so it then fails the
            // scope check.
            foreach (DeviceEntry entry in content.Devices ?? new DeviceEntry[0])
            {
                // With duplicate names the later entry wins; a missing name attribute makes the
                // key null and throws.
                devices[entry.Name] = new SiclDevice(entry.Name, entry.Address);
            }
            if (!devices.ContainsKey("scope"))
            {
                throw new Exception(file + " declares no device named \"scope\"");
            }
            sDevices = devices;
        }

        /// <summary>
        /// The declared device of this name, or null.
        /// </summary>
        public static SiclDevice GetDevice(string deviceName)
        {
            SiclDevice device;
            // A null name returns null rather than letting TryGetValue throw.
            return (deviceName != null && sDevices.TryGetValue(deviceName, out device)) ? device : null;
        }
    }
}
