using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting; //Need this for RemotingConfiguration.Configure in InitializeRemoting
using Microsoft.Win32;
using Agilent.Velmevio.AppFW.Basics;
using static Agilent.Velmevio.AppFW.Basics.AteType;
using Agilent.Velmevio.AppFW.Remote;
using AgtAppUtilClass;

namespace ZenriVio.Remote
{
    /// <summary>
    /// Singleton that holds the plugin methods and properties published under their published
    /// names, and the outcome of configuring remoting on each port tried.
    /// </summary>
    public class RemoteMgr : IRemote
    {
        /// <summary>
        /// This is the one and only instance of RemoteMgr - It follows the Singleton pattern
        /// </summary>
        private static readonly RemoteMgr sInstance = new RemoteMgr();
        public static RemoteMgr I
        {
            get { return sInstance; }
        }

        /// <summary>
        /// Every occurrence of this text in the config template is replaced by the port number.
        /// </summary>
        const string PortNumberPlaceHolder = "PORT_NUMBER";
        
        private readonly List<PluginMethodInfo> mAppPluginMethods = new List<PluginMethodInfo>();
        public List<PluginMethodInfo> AppPluginMethods { get { return mAppPluginMethods; } }

        private readonly List<PluginPropertyInfo> mAppPluginProperties = new List<PluginPropertyInfo>();
        public List<PluginPropertyInfo> AppPluginProperties { get { return mAppPluginProperties; } }

        private readonly List<PluginMethodInfo> mFwPluginMethods = new List<PluginMethodInfo>();
        public List<PluginMethodInfo> FwPluginMethods { get { return mFwPluginMethods; } }

        private readonly List<PluginPropertyInfo> mFwPluginProperties = new List<PluginPropertyInfo>();
        public List<PluginPropertyInfo> FwPluginProperties { get { return mFwPluginProperties; } }

        /// <summary>
        /// Keyed by port number text, such as "9944". A port that was never tried reads as
        /// NotSpecified.
        /// </summary>
        private readonly Dictionary<string, RemoteInterfacePortStatus> mPortStatuses = new Dictionary<string, RemoteInterfacePortStatus>();

        private bool mRemoteInterfaceActivated;
        private bool mRemoteInterfaceAvailable;
        public bool RemoteInterfaceAvailable { get { return mRemoteInterfaceAvailable; } set { mRemoteInterfaceAvailable = value;  } }
        internal bool RemoteInterfaceActivated { get { return mRemoteInterfaceActivated; } set { mRemoteInterfaceActivated = value; } }

        private bool mEnableRemoteInterface = true;
        internal bool EnableRemoteInterface { get { return mEnableRemoteInterface; } set { mEnableRemoteInterface = value; } }

        /// <summary>
        /// True only when the user setting allows the interface and remoting was actually
        /// configured on some port.
        /// </summary>
        internal bool RemoteInterfaceEnabled { get { return mEnableRemoteInterface && mRemoteInterfaceActivated; } }

        internal string UserPortText
        { get
            {
                var userPortInt = RemoteAteUtilities.GetUserPort(Registry.LocalMachine);
                return userPortInt;
            }
        }

        public void AddProperty(string publishedName, object owner, string actualName)
        {
            AppPluginProperties.Add(new PluginPropertyInfo(publishedName, owner, actualName));
        }

        public void AddMethod(string publishedName, Delegate del)
        {
            AppPluginMethods.Add(new PluginMethodInfo(publishedName, del));
        }

        public void AddFwMethod(string publishedName, Delegate del)
        {
            FwPluginMethods.Add(new PluginMethodInfo(publishedName, del));
        }

        public void AddFwProperty(string publishedName, object owner, string actualName)
        {
            FwPluginProperties.Add(new PluginPropertyInfo(publishedName, owner, actualName));
        }

        /// <summary>
        /// Remoting is activated when no license is required, when the host supports localhost but
        /// has no framework, when the scope's option list contains "cri", or when the host does not
        /// support localhost. In every other case the method returns without marking the interface
        /// available.
        /// </summary>
        internal void InitializeRemoting()
        {
            var activateRemoting = false;

            var profile = Utils.HostHardwareProfile;
            
            if (!profile.RemoteInterfaceRequiresLicense)
            {
                //This scope doesn't require remote interface licensing (Mask Test etc.) activate remoting
                activateRemoting = true;
            }
            else if (profile.SupportsLocalHost)
            {
                //Scope does support LocalHost 
                //If no framework is present then we can't talk to the scope - activate remoting
                if (Framework.FW.IO.Scope.FrameVersion <= 0)
                {
                    activateRemoting = true;
                }
                else //We have the framework so we can ask the scope something about remote interface licensing
                {
                    var optSting = TestStepLib.IOManager.I.Scope.Query("*OPT?"); //This license should always be present on SOFTWARE loadings
                    var optionsList = Utils.HostHardwareProfile.ParseOptions(optSting);
                    foreach (var ele in optionsList)
                    {
                        //Does the scope have the "cri" = Capability Remote Interface - license?
                        if (ele.Equals("cri", StringComparison.OrdinalIgnoreCase))
                        {
                            activateRemoting = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                activateRemoting = true;
            }

            if (!activateRemoting)
                return;
            
            //
            // License is found. Remote Interface port IS available.
            // Inform Plugin Manager remote interface is available.
            //
            RemoteInterfaceAvailable = true;
            mActivateRemoting();

        }

        internal RemoteInterfacePortStatus GetPortStatus(string portText)
        {
            var portStatus = RemoteInterfacePortStatus.NotSpecified;
            if (mPortStatuses.ContainsKey(portText))
            {
                portStatus = mPortStatuses[portText];
            }

            return portStatus;
        }

        internal void SetPortStatus(string portText, RemoteInterfacePortStatus status)
        {
            mPortStatuses[portText] = status;
        }

        /// <summary>
        /// Returns false without logging if the template can't be read or the output can't be
        /// written. In that case no port status is recorded, so the port stays NotSpecified.
        /// </summary>
        internal bool CreateConfigFile(string configTemplateFullPath, string configFullPath, int portNumber)
        {
            string text; //The text of the config file with the port number inserted into the Port="PORT_NUMBER".

            //Read in the file as a single string representing the entire config file including the text: "PORT_NUMBER"
            StreamReader readStream = null;
            try
            {
                readStream = new StreamReader(configTemplateFullPath);
                text = readStream.ReadToEnd();
                text = text.Replace(PortNumberPlaceHolder, portNumber.ToString());
            }
            catch
            {
                return false;
            }
            finally
            {
                if (readStream != null)
                    readStream.Close();
            }

            //Write out the new file the same as the existing file but with the text: "PORT_NUMBER"
            //  replaced with the actual port number.
            StreamWriter writeStream = null;
            try
            {
                writeStream = new StreamWriter(configFullPath); //overwrites existing file
                writeStream.Write(text);
            }
            catch
            {
                return false;
            }
            finally
            {
                if (writeStream != null)
                    writeStream.Close();
            }

            return true;
        }

        internal bool UserPortSpecified
        {
            get
            {
                var appsKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Agilent\\Infinium\\Apps");
                if (appsKey == null)
                    return false; // If for some reason RegKey does not exist.  Or could be an unusual install.

                // Only the presence of the registry value counts here. Whether it is a valid port
                // is checked in mInitializeRemotingUserPort.
                bool iRetCode = (appsKey.GetValue("RemoteInterfacePort") != null);
                return iRetCode;
            }
        }

        internal bool UserPortRequired
        {
            get
            {
                // A user port is needed only when both 9944 and 49944 failed to configure. Ports
                // never tried are NotSpecified, so before activation this is false.
                var primary = (GetPortStatus(9944.ToString()) == RemoteInterfacePortStatus.InUse);
                var alternate = (GetPortStatus(49944.ToString()) == RemoteInterfacePortStatus.InUse);

                var retVal = (primary && alternate);
                return retVal;
            }
        }

        /// <summary>
        ///     Determines if the remote interface is significant - I.E. it can be enabled/disabled.
        ///     If the remote interface was activated during a previous install (before upgrade or 
        ///     use of a tool like Stinger then the interface can't be enabled/disabled).
        /// </summary>
        /// <returns></returns>
        // Functionality could be added to this hook function to determine if the remote interface was
        //  activated during a previous install (before upgrade or use of a tool like Stinger).
        // If this is the case, a message could be returned indicating that the remote interface
        //  can not be enabled/disabled.
        public bool RemoteInterfaceCanBeEnabled
        {
            get
            {
                // True when no user port is needed, or when the user port from the registry
                // configured successfully.
                var retVal = !UserPortRequired || (GetPortStatus(UserPortText) == RemoteInterfacePortStatus.Successful);
                return retVal;
            }
        }

        /// <summary>
        /// Ports are tried in order: the registry user port, then 9944, then 49944. The first one
        /// that configures wins. Messages are shown only while EnableRemoteInterface is set;
        /// otherwise failures are silent.
        /// </summary>
        private void mActivateRemoting()
        {
            var configTemplateFullPath = Utils.GetFile("AutomatedTestEngine.exe.config");
            bool activated;
            if (UserPortSpecified)
            {
                activated = mInitializeRemotingUserPort(configTemplateFullPath);
                if (activated)
                    return;
            }
            
            // Checked after the user port attempt. With a missing template that attempt fails in
            // CreateConfigFile and falls through to this check.
            if (!System.IO.File.Exists(configTemplateFullPath))
            {
                if(EnableRemoteInterface)
                    UserMsg.Tell(
                        "Unable to activate this application's remote interface. Reason: Remoting config file is missing:" +
                        configTemplateFullPath + "\n\nPlease try reinstalling this application."
                    );
                return;
            }
            
            activated = mInitializeRemotingPrimaryPort(configTemplateFullPath);
            if (activated)
                return;
            
            activated = mInitializeRemotingAlternatePort(configTemplateFullPath);
            if (activated)
                return;
            
            if (EnableRemoteInterface)
                UserMsg.Tell("Unable to activate this application's remote interface. Reason: Remote port conflicts.\n\nPlease see the View->Preferences::Remote tab for details.");
        }

        private bool mInitializeRemotingPrimaryPort(string configTemplateFullPath)
        {
            var functionStatus = mInitializeRemotingOnPort(configTemplateFullPath, 9944);
            return functionStatus;
        }

        private bool mInitializeRemotingAlternatePort(string configTemplateFullPath)
        {
            var functionStatus = mInitializeRemotingOnPort(configTemplateFullPath, 49944);
            return functionStatus;
        }

        private bool mInitializeRemotingUserPort(string configTemplateFullPath)
        {
            try
            {
                var userPortText = RemoteAteUtilities.GetUserPort(Registry.LocalMachine);
                var validInput = RemoteAteUtilities.ValidatePortNumber(userPortText);
                if (!validInput)
                {
                    // An invalid registry value is recorded as Unavailable under its own text, so
                    // GetPortStatus(UserPortText) reports it.
                    SetPortStatus(userPortText, RemoteInterfacePortStatus.Unavailable);
                    return false;
                }

                // Reached only after validation. Any exception from here on is logged and counts
                // as a failed attempt.
                var portNumber = int.Parse(userPortText);
                var functionStatus = mInitializeRemotingOnPort(configTemplateFullPath, portNumber);
                return functionStatus;
            }
            catch(Exception ex)
            {
                UserMsg.WriteToLog("Init Remoting User Port threw: " + ex.Message);                
                return false;
            }
        }

        private bool mInitializeRemotingOnPort(string configTemplateFullPath, int portNumber)
        {
            var configFile = System.IO.Path.GetFileName(configTemplateFullPath);
            // The generated config goes into the application data folder under the template's file
            // name, and each attempt overwrites it.
            var configFullPath = System.IO.Path.Combine(TestStepLib.Settings.GetInstance().ApplicationDataDir, configFile);
            var configCreated = CreateConfigFile(configTemplateFullPath, configFullPath, portNumber);
            if (!configCreated)
                return false;
            
            try
            {
                // Any exception from Configure is taken as the port being in use and recorded as
                // InUse, which feeds UserPortRequired.
                RemotingConfiguration.Configure(configFullPath, false);
                mRemoteInterfaceActivated = true;
                SetPortStatus(portNumber.ToString(), RemoteInterfacePortStatus.Successful);
            }
            catch (Exception ex)
            {
                mRemoteInterfaceActivated = false;
                SetPortStatus(portNumber.ToString(), RemoteInterfacePortStatus.InUse);
                UserMsg.WriteToLog("mInitializeRemotingOnPort portNumber=" + portNumber + " threw:\n" + ex.Message);
                return false;
            }
            return true;
        }
    }
}
