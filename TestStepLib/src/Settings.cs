using System;
using System.Collections.Generic;
using System.IO;
using AgtAppUtilClass;
using Agilent.Velmevio.AppFW.Remote;

namespace TestStepLib
{
    /// <summary>
    /// One named setting, as listed by Settings.GetSettings and saved with the project.
    /// </summary>
    public class Setting
    {
        public string Name;
        public string Value;

        public Setting()
        {
        }

        public Setting(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }

    /// <summary>
    /// The station settings: named string values (read in expressions as %STG:name%), the program's
    /// directories, and the configuration variables, which are settings named "_cfg_" + name (see
    /// Config). Each change is offered to SettingChanging, whose handlers may cancel it, and then
    /// reported by SettingChanged; a change of "CurrentConnection" also raises ConnectionChanged.
    /// The configuration variables are saved in the project directory at each change, and
    /// Config.InitializeProjectVariables reads them back.
    /// </summary>
    public class Settings
    {
        public delegate void SettingChangedHandler(object sender, SettingChangingEventArgs e);

        public class SettingChangingEventArgs : EventArgs
        {
            public string Setting;
            public string NewValue;
            public bool Cancel;

            public SettingChangingEventArgs(string setting, string newValue)
            {
                Setting = setting;
                NewValue = newValue;
            }
        }

        public const string CFG_PREFIX = "_cfg_";
        public const string WarnAtSetting = "MarginWarningLevel";
        public const string CriticalAtSetting = "MarginCriticalLevel";
        public const string MarginHighlightingSetting = "MarginHighlightingEnabled";
        private const string CurrentConnectionSetting = "CurrentConnection";
        private const string PROJECT_SETTINGS_FILE = "settings.xml";

        private static Settings sInstance = new Settings();

        public event SettingChangedHandler SettingChanging;
        public event SettingChangedHandler SettingChanged;
        public event SettingChangedHandler ConnectionChanged;

        private Dictionary<string, string> mSettings = new Dictionary<string, string>();
        private List<string> mCompatibleLongAppNames = new List<string>();
        private bool mReadOnly;
        private bool mTestHarnessLoaded;
        private bool mProjectSettingsLoaded;
        private AutoRecoveryType mAutoRecoveryDataMode = AutoRecoveryType.AfterTrialPopulated;

        /// <summary>
        /// The program's folder and the data folders that the host hardware profile gives for it.
        /// </summary>
        private Settings()
        {
            string appDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            mSettings["ProgramFilesDir"] = appDir;
            mSettings["ApplicationDataDir"] = Utils.HostHardwareProfile.GetApplicationDataDir(appDir);
            mSettings["CommonDocumentsDir"] = Utils.HostHardwareProfile.GetCommonDocumentsDir(appDir);
            UpdatePathSettings();
        }

        public static Settings GetInstance()
        {
            return sInstance;
        }

        /// <summary>
        /// Recomputes the directories that lie under ProgramFilesDir, ApplicationDataDir and
        /// CommonDocumentsDir, after these have been set.
        /// </summary>
        public void UpdatePathSettings()
        {
            mSettings["ProgramFilesAppDir"] = Path.Combine(ProgramFilesDir, "app");
            mSettings["ApplicationDataAppDir"] = Path.Combine(ApplicationDataDir, "app");
            mSettings["ApplicationDataLogDir"] = Path.Combine(ApplicationDataDir, "log");
            mSettings["ConfigDir"] = ApplicationDataAppDir;
            mSettings["DataFormatTransformDir"] = Path.Combine(ApplicationDataDir, "transforms");
            mSettings["ProjectDir"] = Path.Combine(ApplicationDataDir, "Project");
            mSettings["ReportDir"] = ProjectDir;
            mSettings["ReportFilesDir"] = Path.Combine(ProjectDir, "report_files");
            mSettings["ProjectAppDir"] = Path.Combine(ProjectDir, "app");
            mSettings["ProjectSLDir"] = Path.Combine(ProjectDir, "sl");
            mSettings["DefaultDocumentsDir"] = CommonDocumentsDir;
        }

        #region settings
        /// <summary>
        /// The value of a setting; "" when there is none.
        /// </summary>
        public string GetSetting(string name)
        {
            return GetOrDefaultSetting(name, "");
        }

        public string GetOrDefaultSetting(string name, string defaultValue)
        {
            string value;
            return mSettings.TryGetValue(name, out value) ? value : defaultValue;
        }

        public void SetSetting(string name, string value)
        {
            SetSetting(name, value, false);
        }

        /// <summary>
        /// An unchanged value raises no event. With force, the change is made without asking the
        /// SettingChanging handlers, for a change the user has already confirmed.
        /// </summary>
        public void SetSetting(string name, string value, bool force)
        {
            string old;
            if (mSettings.TryGetValue(name, out old) && old == value)
            {
                return;
            }
            SettingChangingEventArgs e = new SettingChangingEventArgs(name, value);
            if (!force && SettingChanging != null)
            {
                SettingChanging(this, e);
                if (e.Cancel)
                {
                    return;
                }
            }
            mSettings[name] = value;
            if (name.StartsWith(CFG_PREFIX, StringComparison.Ordinal))
            {
                mSaveProjectSettings();
            }
            if (SettingChanged != null)
            {
                SettingChanged(this, e);
            }
            if (name == CurrentConnectionSetting && ConnectionChanged != null)
            {
                ConnectionChanged(this, e);
            }
        }

        public Setting[] GetSettings()
        {
            List<Setting> all = new List<Setting>();
            foreach (KeyValuePair<string, string> kv in mSettings)
            {
                all.Add(new Setting(kv.Key, kv.Value));
            }
            return all.ToArray();
        }

        /// <summary>
        /// The name the user knows a setting by: a configuration variable without "_cfg_".
        /// </summary>
        public string UserSettingName(string name)
        {
            return name.StartsWith(CFG_PREFIX, StringComparison.Ordinal) ? name.Substring(CFG_PREFIX.Length) : name;
        }

        private string mProjectSettingsFile
        {
            get { return Path.Combine(ProjectDir, PROJECT_SETTINGS_FILE); }
        }

        /// <summary>
        /// Writes the configuration variables into the project directory, once it exists and its
        /// saved ones have been read: until then they are the last session's, which a restore reads.
        /// </summary>
        private void mSaveProjectSettings()
        {
            if (!mProjectSettingsLoaded || !Directory.Exists(ProjectDir))
            {
                return;
            }
            List<Setting> cfg = new List<Setting>();
            foreach (Setting s in GetSettings())
            {
                if (s.Name.StartsWith(CFG_PREFIX, StringComparison.Ordinal))
                {
                    cfg.Add(s);
                }
            }
            Utils.SendObjectToFile(cfg.ToArray(), typeof(Setting[]), mProjectSettingsFile);
        }

        /// <summary>
        /// Replaces the configuration variables with those saved in the project directory (none
        /// when it holds no saved ones). No event is raised for each; the caller tells of the change.
        /// </summary>
        internal void LoadProjectSettings()
        {
            mProjectSettingsLoaded = true;
            foreach (Setting s in GetSettings())
            {
                if (s.Name.StartsWith(CFG_PREFIX, StringComparison.Ordinal))
                {
                    mSettings.Remove(s.Name);
                }
            }
            if (File.Exists(mProjectSettingsFile))
            {
                Setting[] saved = (Setting[])Utils.GetObjectFromFile(typeof(Setting[]), mProjectSettingsFile);
                foreach (Setting s in saved)
                {
                    mSettings[s.Name] = s.Value;
                }
            }
        }
        #endregion

        #region named settings
        public static string LimitSetName
        {
            get { return sInstance.GetSetting("LimitSetName"); }
            set { sInstance.SetSetting("LimitSetName", value); }
        }

        public string CurrentConnnection
        {
            get { return GetSetting(CurrentConnectionSetting); }
            set { SetSetting(CurrentConnectionSetting, value); }
        }

        public string DeviceName
        {
            get { return GetSetting("DeviceName"); }
            set { SetSetting("DeviceName", value); }
        }

        public string LongAppName
        {
            get { return GetSetting("LongAppName"); }
            set { SetSetting("LongAppName", value); }
        }

        public string GetScopeAddress()
        {
            return GetSetting("ScopeAddress");
        }

        /// <summary>
        /// Whether compliance steps report their results as they finish (on unless set "False").
        /// </summary>
        public bool GetAutoReport()
        {
            return bool.Parse(GetOrDefaultSetting("AutoReport", "True"));
        }

        public bool HideMainWhileTesting
        {
            get { return bool.Parse(GetOrDefaultSetting("HideMainWhileTesting", "False")); }
            set { SetSetting("HideMainWhileTesting", value.ToString()); }
        }

        public bool MarginHighlightingEnabled
        {
            get { return bool.Parse(GetOrDefaultSetting(MarginHighlightingSetting, "True")); }
            set { SetSetting(MarginHighlightingSetting, value.ToString()); }
        }

        /// <summary>
        /// Margin (%) below which a result is shown as a warning.
        /// </summary>
        public decimal MarginWarningLevel
        {
            get { return decimal.Parse(GetOrDefaultSetting(WarnAtSetting, "2")); }
            set { SetSetting(WarnAtSetting, value.ToString()); }
        }

        /// <summary>
        /// Margin (%) below which a result is shown as critical.
        /// </summary>
        public decimal MarginCriticalLevel
        {
            get { return decimal.Parse(GetOrDefaultSetting(CriticalAtSetting, "0")); }
            set { SetSetting(CriticalAtSetting, value.ToString()); }
        }

        public AutoRecoveryType AutoRecoveryDataMode
        {
            get { return mAutoRecoveryDataMode; }
            set { mAutoRecoveryDataMode = value; }
        }

        /// <summary>
        /// AutoRecoveryDataMode as a flag, for the remote interface.
        /// </summary>
        public bool SaveAutoRecoveryDataEveryTrial
        {
            get { return mAutoRecoveryDataMode == AutoRecoveryType.AfterTrialPopulated; }
            set { mAutoRecoveryDataMode = value ? AutoRecoveryType.AfterTrialPopulated : AutoRecoveryType.OnlyAfterRun; }
        }

        /// <summary>
        /// True while the loaded project may not be changed.
        /// </summary>
        public bool ReadOnly
        {
            get { return mReadOnly; }
            set { mReadOnly = value; }
        }

        public bool TestHarnessLoaded
        {
            get { return mTestHarnessLoaded; }
            set { mTestHarnessLoaded = value; }
        }

        /// <summary>
        /// Other applications whose projects this one can open.
        /// </summary>
        public void AddCompatibleLongAppName(string longAppName)
        {
            if (!mCompatibleLongAppNames.Contains(longAppName))
            {
                mCompatibleLongAppNames.Add(longAppName);
            }
        }

        public IEnumerable<string> GetCompatibleLongAppNames()
        {
            return mCompatibleLongAppNames;
        }
        #endregion

        #region directories
        public string ProgramFilesDir
        {
            get { return GetSetting("ProgramFilesDir"); }
            set { SetSetting("ProgramFilesDir", value); }
        }

        public string ProgramFilesAppDir
        {
            get { return GetSetting("ProgramFilesAppDir"); }
        }

        public string ApplicationDataDir
        {
            get { return GetSetting("ApplicationDataDir"); }
            set { SetSetting("ApplicationDataDir", value); }
        }

        public string ApplicationDataAppDir
        {
            get { return GetSetting("ApplicationDataAppDir"); }
        }

        public string ApplicationDataLogDir
        {
            get { return GetSetting("ApplicationDataLogDir"); }
        }

        public string CommonDocumentsDir
        {
            get { return GetSetting("CommonDocumentsDir"); }
            set { SetSetting("CommonDocumentsDir", value); }
        }

        public string DefaultDocumentsDir
        {
            get { return GetSetting("DefaultDocumentsDir"); }
            set { SetSetting("DefaultDocumentsDir", value); }
        }

        /// <summary>
        /// The application's definition files (tests.xml, userconfig.xml, devices.xml, ...).
        /// </summary>
        public string ConfigDir
        {
            get { return GetSetting("ConfigDir"); }
        }

        /// <summary>
        /// The folder that holds the application folder ("app") and its help ("help").
        /// </summary>
        public string GetTestConfigDir()
        {
            return ApplicationDataDir;
        }

        /// <summary>
        /// The connection instructions (connections.xml's HtmlInstructions); a relative folder lies under GetTestConfigDir().
        /// </summary>
        public string ConnectivityHelpDir
        {
            get { return Path.Combine(GetTestConfigDir(), GetSetting("ConnectivityHelpDir")); }
            set { SetSetting("ConnectivityHelpDir", value); }
        }

        /// <summary>
        /// The limit sets; a relative folder lies under ConfigDir.
        /// </summary>
        public string LimitSetDir
        {
            get { return Path.Combine(ConfigDir, GetSetting("LimitSetDir")); }
            set { SetSetting("LimitSetDir", value); }
        }

        public string DataFormatTransformDir
        {
            get { return GetSetting("DataFormatTransformDir"); }
        }

        /// <summary>
        /// The working ("scratch pad") project, which holds report.dat and the HTML report.
        /// </summary>
        public string ProjectDir
        {
            get { return GetSetting("ProjectDir"); }
        }

        public string ProjectAppDir
        {
            get { return GetSetting("ProjectAppDir"); }
        }

        public string ProjectSLDir
        {
            get { return GetSetting("ProjectSLDir"); }
        }

        public string ReportDir
        {
            get { return GetSetting("ReportDir"); }
        }

        public string ReportFilesDir
        {
            get { return GetSetting("ReportFilesDir"); }
        }

        public string GetReportFile()
        {
            return Path.Combine(ReportDir, "report.html");
        }

        public string UserProjectBaseDir
        {
            get { return GetSetting("UserProjectBaseDir"); }
            set { SetSetting("UserProjectBaseDir", value); }
        }

        public string UserProjectDir
        {
            get { return GetSetting("UserProjectDir"); }
            set { SetSetting("UserProjectDir", value); }
        }

        public string UserProjectName
        {
            get { return GetSetting("UserProjectName"); }
            set { SetSetting("UserProjectName", value); }
        }
        #endregion
    }
}
