using System;

namespace TestStepLib
{
    /// <summary>
    /// The configuration variables (read in expressions as %CFG:name%): string values kept as the
    /// settings named "_cfg_" + name, so they share the settings' change events and are saved with
    /// the project. Also holds the application and instrument information of the session.
    /// </summary>
    public class Config
    {
        private static Config sInstance = new Config();

        /// <summary>
        /// Raised after a configuration variable has changed.
        /// </summary>
        public event EventHandler ConfigChanged;

        private string mLongAppName;
        private string mAppVersion;
        private string mIdnString;
        private string mOptString;
        private string mModelNumber;
        private string mSerialNumber;
        private string mInfiniiumSWVersion;

        private Config()
        {
            Settings.GetInstance().SettingChanged += new Settings.SettingChangedHandler(mSettingChanged);
        }

        public static Config GetInstance()
        {
            return sInstance;
        }

        private void mSettingChanged(object sender, Settings.SettingChangingEventArgs e)
        {
            if (e.Setting.StartsWith(Settings.CFG_PREFIX, StringComparison.Ordinal))
            {
                mRaiseConfigChanged();
            }
        }

        private void mRaiseConfigChanged()
        {
            if (ConfigChanged != null)
            {
                ConfigChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The value of a variable; "" when it is not set.
        /// </summary>
        public string GetVariable(string name)
        {
            return Settings.GetInstance().GetSetting(Settings.CFG_PREFIX + name);
        }

        /// <summary>
        /// Reads a flag variable ("1.0"/"0.0", or "True"/"False"); val is left as it is when the
        /// variable holds neither a number nor a bool.
        /// </summary>
        public void GetVariable(string name, ref bool val)
        {
            string value = GetVariable(name);
            double d;
            bool b;
            if (double.TryParse(value, out d))
            {
                val = d != 0;
            }
            else if (bool.TryParse(value, out b))
            {
                val = b;
            }
        }

        public void SetVariable(string name, string value)
        {
            Settings.GetInstance().SetSetting(Settings.CFG_PREFIX + name, value);
        }

        public bool VariableExists(string name)
        {
            return Settings.GetInstance().GetOrDefaultSetting(Settings.CFG_PREFIX + name, null) != null;
        }

        /// <summary>
        /// Takes the variables of the working project: those it saved, or none for a new project.
        /// </summary>
        public void InitializeProjectVariables()
        {
            Settings.GetInstance().LoadProjectSettings();
            mRaiseConfigChanged();
        }

        #region application and instrument information
        public string LongAppName
        {
            get { return mLongAppName; }
            set { mLongAppName = value; }
        }

        public string AppVersion
        {
            get { return mAppVersion; }
            set { mAppVersion = value; }
        }

        /// <summary>
        /// The instrument's *IDN? reply ("maker,model,serial,software version"); setting it also
        /// sets ModelNumber, SerialNumber and InfiniiumSWVersion from its fields.
        /// </summary>
        public string IdnString
        {
            get { return mIdnString; }
            set
            {
                mIdnString = value;
                string[] fields = (value ?? "").Trim().Split(',');
                if (fields.Length >= 4)
                {
                    mModelNumber = fields[1].Trim();
                    mSerialNumber = fields[2].Trim();
                    mInfiniiumSWVersion = fields[3].Trim();
                }
            }
        }

        public string OptString
        {
            get { return mOptString; }
            set { mOptString = value; }
        }

        public string ModelNumber
        {
            get { return mModelNumber; }
            set { mModelNumber = value; }
        }

        public string SerialNumber
        {
            get { return mSerialNumber; }
            set { mSerialNumber = value; }
        }

        public string InfiniiumSWVersion
        {
            get { return mInfiniiumSWVersion; }
            set { mInfiniiumSWVersion = value; }
        }
        #endregion
    }
}
