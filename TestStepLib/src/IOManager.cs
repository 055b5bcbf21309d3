using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using AgtAppUtilClass;
using AgtAppUtilClass.Visa;

namespace TestStepLib
{
    /// <summary>
    /// Provides access to instances of a SiclDevice
    /// </summary>
    public class IOManager : IIOManager
    {
        public static IOManager I { get { return sInstance; } }
        public IEnumerable RequiredExternalDevices { get { return mRequiredExternalDevices; } }

        //singleton
        private static readonly IOManager sInstance = new IOManager();
        public IOManager()
        {
        }

        /// <summary>
        /// Each read goes through GetConnection, so the scope is connected again every time this
        /// property is used.
        /// </summary>
        public Sicl Scope { get { return GetConnection(STR_DEVICE_NAME_SCOPE); } }

        readonly Hashtable instrumentConnections = new Hashtable();
        readonly List<ExternalDeviceTestPair> mRequiredExternalDevices = new List<ExternalDeviceTestPair>();
        const string STR_DEVICE_NAME_SCOPE = "scope";
        
        /// <summary>
        /// Matches by device name across all tests. Disabling also clears Device, and
        /// ValidateExternalDevicesForTests skips pairs with DoCheck off.
        /// </summary>
        public void EnableExternalDeviceChecking(Sicl device, bool enabled)
        {
            foreach (ExternalDeviceTestPair pair in mRequiredExternalDevices)
            {
                if (pair.DeviceName == device.DeviceName)
                {
                    pair.DoCheck = enabled;
                    pair.Device = enabled? device : null;
                }
            }
        }

        /// <summary>
        /// Returns an empty string when discovery finds nothing; otherwise returns the address
        /// picked in the dialog.
        /// </summary>
        public string ChooseExternalDevice()
        {
            List<ExternalDeviceInfo> connectedDevices = FindExternalDevices();

            if (connectedDevices.Count == 0)
            {                
                return string.Empty;
            }

            ChooseDeviceDialog dlog = mChooseDialog = new ChooseDeviceDialog();
            dlog.Owner = Utils.MainGui;
            dlog.Devices = connectedDevices;
            dlog.ShowDialog();
            mChooseDialog = null;
            return (dlog.SelectedDevice.SiclAddress);
        }

        ChooseDeviceDialog mChooseDialog;

        /// <summary>
        /// Closes the dialog of ChooseExternalDevice when it is open.
        /// </summary>
        public void CloseChooseExternalDeviceDialog()
        {
            if (mChooseDialog != null) mChooseDialog.Close();
        }

        /// <summary>
        /// Disconnects the scope and forgets its connection.
        /// </summary>
        public void ClearScopeConnection()
        {
            Sicl scope = instrumentConnections[STR_DEVICE_NAME_SCOPE] as Sicl;
            if (scope != null) scope.Disconnect();
            instrumentConnections.Remove(STR_DEVICE_NAME_SCOPE);
        }

        /// <summary>
        /// The addresses given to GetConnection(deviceName, address), by device name.
        /// </summary>
        readonly Dictionary<string, string> mAddressHistory = new Dictionary<string, string>();

        /// <summary>
        /// Writes the address history as &lt;Device name=".." address=".."/&gt; elements.
        /// </summary>
        public void PersistToUserPrefsXml(System.Xml.XmlWriter xml)
        {
            foreach (KeyValuePair<string, string> entry in mAddressHistory)
            {
                xml.WriteStartElement("Device");
                xml.WriteAttributeString("name", entry.Key);
                xml.WriteAttributeString("address", entry.Value);
                xml.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads the address history back and gives the declared devices their last address.
        /// </summary>
        public void LoadFromUserPrefsXml(System.Xml.XmlElement element)
        {
            foreach (System.Xml.XmlElement device in element.GetElementsByTagName("Device"))
            {
                string name = device.GetAttribute("name");
                mAddressHistory[name] = device.GetAttribute("address");
                SiclDevice declared = SiclDevices.GetDevice(name);
                if (declared != null) declared.Address = mAddressHistory[name];
            }
        }

        public static List<ExternalDeviceInfo> FindExternalDevices()
        {
            // discover connected gpib devices... 
            PleaseWaitCancelling pleaseWait = new PleaseWaitCancelling();
            pleaseWait.Owner = Utils.MainGui;
            pleaseWait.SetMessage("Searching for connected devices.");
            pleaseWait.Show();
            pleaseWait.Update();
            List<ExternalDeviceInfo> discoveredDevices = Visa.FindConnectedDevices();

            // filter out the scope device just in case there is an asshole with a bad gpib test set
            List<ExternalDeviceInfo> toRemove = new List<ExternalDeviceInfo>();
            foreach (ExternalDeviceInfo info in discoveredDevices)
            {
                try
                {
                    // If the scope itself cannot be connected, the catch below drops every
                    // discovered device.
                    Sicl scope = I.Scope;
                    // Each address is opened under the fixed name "somedevice". That replaces the
                    // previous connection under this name, so only the last one stays in the
                    // table.
                    Sicl device = I.GetConnection("somedevice", info.SiclAddress);
                    // should be some WTF that is equals check only returns true for reference equals
                    if (scope.Equals(device))
                    {
                        toRemove.Add(info);
                    }
                }
                catch 
                {
                    // not able to open a device with the siclAddress in info - drop it as well.
                    toRemove.Add(info);
                }
                
            }
            // Removal is done after the loop because removing inside the foreach would invalidate
            // its enumerator.
            foreach (ExternalDeviceInfo info in toRemove)
            {
                discoveredDevices.Remove(info);
            }
            pleaseWait.Close();
            if (discoveredDevices.Count == 0)
            {
                UserMsg.Tell("No devices found.\n\n" +
                    " Please check the following:\n" +
                    "1. Ensure the device is turned on and enabled for remote access.\n" +
                    "2a. For GPIB or USB connectivity, ensure device is connected to the scope.\n" +
                    "2b. For LAN connectivity, ensure the Agilent Connection Expert is aware of the device.\n" +
                    "\tOn the scope:\n" +
                    "\t- Right click the Agilent IO Control icon in the system tray and launch the Connection Expert.\n" +
                    "\t- If the device is not listed the LAN node, right click the node and add the device.\n",
                    UserMsg.EMsgType.Warning
                   );
            }
            return discoveredDevices;
        }

        /// <summary>
        /// Accesses the instrumentConnections hashtable to acquire a device.  If it already exists, it is returned
        /// otherwise a connection is created as specified in the devices.xml file located in Location 1 in Bibliography.cs
        /// </summary>
        /// <param name="deviceName">An element in the devices.xml</param>
        /// <returns>A Sicl Object if successful, otherwise it throws an exception</returns>
        public Sicl GetConnection(string deviceName)
        {
            // A null or empty name means the scope.
            if (deviceName == null || deviceName == string.Empty) deviceName = STR_DEVICE_NAME_SCOPE;
            if (instrumentConnections.ContainsKey(deviceName))
            {
                Sicl connection = instrumentConnections[deviceName] as Sicl;
                // A cached connection is connected again on every call. If that fails, it is
                // disconnected and the exception propagates, but the entry stays in the table.
                Connect(connection);
                return connection;
            }
            // New connections are added to the table only after Connect succeeds, so a failed
            // connection is not cached.
            return MakeConnection(GetDevice(deviceName));
        }

        /// <summary>
        /// Accesses the instrumentConnections hashtable to acquire a device with a custom address. The connection must not exist already or
        /// it will be replaced.  Otherwise a connection is created as specified in the devices.xml file located in Location 1 in Bibliography.cs
        /// </summary>
        /// <param name="deviceName">An element in the devices.xml</param>
        /// <param name="address">A custom address to override the one specified in devices.xml</param>
        /// <returns>A Sicl Object if successful, otherwise it throws an exception</returns>
        public Sicl GetConnection(string deviceName, string address)
        {
            // remove the existing connection
            if (instrumentConnections.ContainsKey(deviceName))
            {
                // The old entry has to go first. MakeConnection uses Hashtable.Add, which throws
                // ArgumentException on a duplicate key.
                Sicl instrument = instrumentConnections[deviceName] as Sicl;
                if (instrument != null) instrument.Disconnect();
                instrumentConnections.Remove(deviceName);
            }

            // make a new one
            SiclDevice device = GetDevice(deviceName);
            device.Address = address;
            mAddressHistory[deviceName] = address;
            return MakeConnection(device);
        }

        public string GetAddress(string deviceName)
        {
            // Returns an empty string unless a connection with this name is in the table.
            return instrumentConnections.ContainsKey(deviceName) ? SiclDevices.GetDevice(deviceName).Address : string.Empty;
        }

        static SiclDevice GetDevice(string deviceName)
        {
            SiclDevice device = SiclDevices.GetDevice(deviceName);
            if (device == null)
            {
                throw new ArgumentOutOfRangeException("'" + deviceName + "' is not declared in devices.xml");
            }
            return device;
        }

        Sicl MakeConnection(SiclDevice device)
        {
            Sicl connection = Sicl.Create(device);
            Connect(connection);
            instrumentConnections.Add(device.DeviceName, connection);
            return connection;
        }

        /// <summary>
        /// Used for both new and cached connections. A failed connect is disconnected, and "throw;"
        /// rethrows the original exception with its stack trace.
        /// </summary>
        static void Connect(Sicl connection)
        {
            try
            {
                connection.Connect();
            }
            catch (Exception)
            {
                connection.Disconnect();
                throw;
            }
        }
        
        /// <summary>
        /// Accesses the scope SICL object in the instrumentConnections hashtable.  If it exists it is returned, 
        /// otherwise an exception is thrown.
        /// </summary>
        /// <seealso cref="T:GetConnection()"/>
        /// <returns></returns>
        public Sicl GetConnection()
        {
            return GetConnection(STR_DEVICE_NAME_SCOPE);
        }
        
        /// <summary>
        /// For each connection that the IOManager knows about, set the state of the connection to disconnected
        /// </summary>
        public void Destroy()
        {
            // Entries are disconnected but kept, so a later GetConnection reconnects them.
            foreach (DictionaryEntry entry in instrumentConnections)
            {
                Sicl s = entry.Value as Sicl;
                if (s != null) s.Disconnect();
            }
        }

        /// <summary>
        /// Entries are split on commas without trimming, so "a, b" yields "a" and " b". A device
        /// already listed for the same test is not added again.
        /// </summary>
        public void CreateExternalDeviceRequirements(int testId, string requiredDevices)
        {
            if (string.IsNullOrEmpty(requiredDevices))
            {
                return;
            }

            string[] devices = requiredDevices.Split(',');

            foreach (string device in devices)
            {
                bool match = false;
                foreach(ExternalDeviceTestPair pair in mRequiredExternalDevices)
                {
                    if (pair.TestID == testId && pair.DeviceName == device)
                    {
                        match = true;
                        break;
                    }
                }

                if (!match)
                {
                    mRequiredExternalDevices.Add(new ExternalDeviceTestPair(testId, device));
                }
            }
        }

        public List<Sicl> ValidateExternalDevicesForTests(List<int> testIds)
        {
            List<Sicl> externalDevices = new List<Sicl>();
            foreach(int id in testIds)
            {
                foreach (ExternalDeviceTestPair pair in mRequiredExternalDevices)
                {
                    // Only pairs enabled through EnableExternalDeviceChecking are gathered, and
                    // each device is queried once even if several tests need it.
                    if (pair.TestID == id && pair.DoCheck && !externalDevices.Contains(pair.Device))
                    {
                        externalDevices.Add(pair.Device);
                    }
                }
            }

            List<Sicl> failedDevices = new List<Sicl>();
            PleaseWaitCancelling pleaseWait = new PleaseWaitCancelling();
            pleaseWait.SetMessage("Checking external devices.");

            foreach (Sicl device in externalDevices)
            {
                pleaseWait.Show();
                pleaseWait.Update();
                try
                {
                    // *IDN? is the IEEE 488.2 identification query. Any exception here counts the
                    // device as failed.
                    device.Query("*IDN?");
                }
                catch 
                {
                    failedDevices.Add(device);
                }
            }
            pleaseWait.Close();

            return failedDevices;
        }
    }
}
