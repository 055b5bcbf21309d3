/*
 * Holds the application's settings and answers version questions about the running application;
 * its messages name the settings file AppInfo.xml. Most members are plain properties with initial
 * values, while LongAppName, SetDefaultProjectName and AddCompatibleLongAppName also push values
 * into the Settings singleton. FileVersion must hold "1" before GetScopeVersionCompatibilityInfo
 * is called; on its first call that method builds a frame-version lookup table from
 * ScopeCompatibility and caches it. The version strings and the beta flag come from
 * ApplicationVersion for user-defined applications, and otherwise from the version of the
 * CustomTypes.CustomStepsAssembly assembly.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using Microsoft.Win32;
using TestStepLib;
using TestStepLib.Objects;
namespace ZenriVio
{
using ZenriVio.Framework;
    public class AppInfo : ZenriVio.Framework.IAppInfo
    {
        /// <summary>
        /// Highest file format version that FileVersion accepts; its setter rejects any larger
        /// number.
        /// </summary>
        private const int CURRENT_FILE_VERSION = 1;
        /// <summary>
        /// Starts as "0", which GetScopeVersionCompatibilityInfo rejects, so FileVersion must be
        /// set to "1" before that call can succeed.
        /// </summary>
        private string mFileVersion = "0";
        public string LargeButton;
        public string PdfUserManual;
        public string PdfUserManualName = "Test Document (pdf)";
        public string DefaultReportBaseDir;
        public string DefaultDeviceName;
        public string GoodModelRegex;
        public string HelpFile
        {
            get { return mHelpFile; }
            set { mHelpFile = value; }
        }

        private string mHelpFile;
        private bool mShowTaskFlowPane = true;
		
        private string mPrimaryInstrumentNickname;
		
        public ScopeCompatibilityInfo [] ScopeCompatibility;
        private ScopeOptions mScopeOptions;
        private bool mShowAdvancedRunControl = true;
        private bool mDefaultAllConfigsOnModeChange;
        public bool DisableSWVersionCheck;
        public bool CheckCapabilities;
        private bool mStopRunOnTestAbort;
        private string mLongAppName;
        private string mShortAppName;
        private string mHomePageUrl = "http://www.scope-vendor.example/find/oscilloscopes/";
        private bool mSuperFrame;
        private string mInternalAppName;
        private bool mUserDefinedApp;
        private bool mForceReleaseVersion;
        
        public string TestFinishMessage = String.Empty;
        
        public bool RestoreSetupOnExit = true;
        public int FullyExpandedTestTreeLevels = 2;
        public string LimitSetDir = String.Empty;
        private string mDefaultLimitSet = String.Empty;

        public string ConnectionHelpDir = "help";
        
        /// <summary>
        /// Initial limits of 25 trials with stored details and 1 trial with stored files, kept
        /// unless a setter replaces them.
        /// </summary>
        private int mMaxTrialsToStoreDetails = 25;
        private int mMaxTrialsToStoreFiles = 1;
        private int mDefaultViewFilterExtremeNTrials = 1;

        /// <summary>
        /// Both start as new Version(), which is 0.0 with Build -1, so the Build &gt; 0 tests below
        /// stay false until a real version is assigned.
        /// </summary>
        private Version mApplicationVersion = new Version();
        private Version mAslVersion = new Version();
        
        private bool mShowCurrentTestStatsDuringRun = true;
        private bool mShowTestProgressDuringRun = true;
        private bool mLocalStopInitiatesAbort = true;
        /// <summary>
        /// Kept as text and parsed by GetMcrVersion on each call: McrVersionFrame0 serves frame
        /// version 0, and McrVersion serves every frame version of 1 or more.
        /// </summary>
        public string McrVersionFrame0;
        public string McrVersion;

        /// <summary>
        /// Cache for GetScopeVersionCompatibilityInfo, filled once from ScopeCompatibility and
        /// never rebuilt, so later edits to that array are not seen.
        /// </summary>
        private Hashtable mFrameVersionMinInfiniiumVersionMap;

        private bool mInfiniiSim;

        #region IAppInfo interface
        /// <summary>
        /// AutoOp reads and writes the mSuperFrame field, so the two names refer to one flag.
        /// </summary>
        public bool AutoOp
        {
            get
            {
                return this.mSuperFrame;
            }
            set
            {
                this.mSuperFrame = value;
            }
        }

        public string FileVersion
        {
            get
            {
                return mFileVersion;
            }
            set
            {
                // int.Parse throws FormatException for non-numeric text and ArgumentNullException
                // for null. Any value up to 1, negatives included, is kept as the original text;
                // for example "1" is stored and "2" throws.
                int tmp = int.Parse(value);
                if (tmp > CURRENT_FILE_VERSION)
                {
                    throw new FormatException(string.Format("Unknown AppInfo.xml file version: {0}; current version is {1}.", value, CURRENT_FILE_VERSION));
                }
                mFileVersion = value;
            }
        }

        /// <summary>
        /// This is the application name specified in the AppInfo.xml file
        /// </summary>
        public string InternalAppName
        {
            get
            {
                // Falls back to LongAppName while no internal name is set, so null comes back only
                // when LongAppName is also null.
                if (mInternalAppName == null)
                {
                    return LongAppName;
                }
                return mInternalAppName;
            }
            set
            {
                mInternalAppName = value;
            }
        }

        public void AddCompatibleLongAppName(string longAppName)
        {
            // Forwards to the Settings singleton; this object stores nothing.
            Settings.GetInstance().AddCompatibleLongAppName(longAppName);
        }

        /// <summary>
        /// This method formats the ASL version number for display as needed
        /// </summary>
        public string InternalAslVersionString
        {
            get
            {
                // Minor is padded to two digits, and Build is added with four digits only when it
                // is positive. For example, 2.5.37 gives "2.05.0037", and 2.5 (Build -1) gives
                // "2.05".
                string ret = string.Format("{0}.{1:00}", AslVersion.Major, AslVersion.Minor);
                if (AslVersion.Build > 0)
                {
                    string s = string.Format(".{0:0000}", AslVersion.Build);
                    ret += s;
                }
                return ret;
            }
        }

        /// <summary>
        /// This method formats the application version number for display as needed
        /// </summary>
        public string InternalAppVersionString
        {
            get
            {
                Version version;
                // User-defined applications report their configured ApplicationVersion; otherwise
                // the version stamped on the custom steps assembly is used. Both are formatted the
                // same way as InternalAslVersionString.
                if (UserDefinedApp)
                {
                    version = ApplicationVersion;
                }
                else
                {
                    version = CustomTypes.CustomStepsAssembly.GetName().Version;
                }
                string ret = string.Format("{0}.{1:00}", version.Major, version.Minor);
                if (version.Build > 0)
                {
                    string s = string.Format(".{0:0000}", version.Build);
                    ret += s;
                }
                return ret;
            }
        }

        internal bool BetaVersion
        {
            get
            {
                // ForceReleaseVersion overrides both rules below. For user-defined apps any
                // positive Build counts as beta; otherwise a major version of 0 or a build of 1000
                // or more does. For example, 3.10.1002 is beta and 3.10.12 is not.
                if (ForceReleaseVersion)
                {
                    return false;
                }
                if (UserDefinedApp)
                {
                    return (ApplicationVersion.Build > 0);
                }
                else
                {
                    Version version = CustomTypes.CustomStepsAssembly.GetName().Version;
                    bool beta = version.Major == 0 || (version.Build >= 1000);
                    return beta;
                }        
            }
        }


        public int MaxTrialsToStoreDetails
        {
            get { return mMaxTrialsToStoreDetails; }
            set { mMaxTrialsToStoreDetails = value; }
        }

        public int MaxTrialsToStoreFiles
        {
            get { return mMaxTrialsToStoreFiles; }
            set { mMaxTrialsToStoreFiles = value; }
        }
        public int DefaultViewFilterExtremeNTrials
        {
            get { return mDefaultViewFilterExtremeNTrials; }
            set { mDefaultViewFilterExtremeNTrials = value; }
        }

        public AppDebug.ProductReleaseStatus ReleaseStatus
        {
            // The getter reports RELEASED whatever was assigned; the setter only warns about any
            // other value and then discards it.
            get { return AppDebug.ProductReleaseStatus.RELEASED; }
            set
            {
                if (value != AppDebug.ProductReleaseStatus.RELEASED)
                {
                    AgtAppUtilClass.UserMsg.Tell(string.Format("The AppInfo 'ReleaseStatus' setting is deprecated. The default and only legal value is now 'RELEASED'. \n\n Your value, '{0}' will be ignored.", value), AgtAppUtilClass.UserMsg.EMsgType.Warning);
                }
            }
        }

        public bool DefaultAllConfigsOnModeChange
        {
            get { return mDefaultAllConfigsOnModeChange; }
            set { mDefaultAllConfigsOnModeChange = value; }
        }

        public Version GetMcrVersion(int frameVersion)
        {
            // Frame version 0 reads McrVersionFrame0, 1 and above read McrVersion, and negative
            // numbers or unset strings yield new Version() (0.0). new Version(string) throws on
            // text that is not a valid version.
            if (0 == frameVersion)
            {
                if (null == McrVersionFrame0)
                    return new Version();
                else
                    return new Version(McrVersionFrame0);
            }
            else if (1 <= frameVersion)
            {
                if (null == McrVersion)
                    return new Version();
                else
                    return new Version(McrVersion);
            }
            else
            {
                return new Version();
            }
        }
        /// <summary>
        /// Returns the version of the MATLAB CR currently installed as recorded in the registry
        /// </summary>
        /// <returns>The installed MCR version</returns>
        public static Version GetInstalledMcrVersion()
        {
            // get MCR version from regkey
            RegistryKey lm = Registry.LocalMachine;
            // If either the subkey or the value is absent, a warning is shown and 0.0 is returned.
            // A present value is converted with ToString and parsed, which throws if the text is
            // not a version.
            lm = lm.OpenSubKey(@"Software\Agilent\Infinium");
            Object objMcrInstallVer = (lm == null) ? null : lm.GetValue("MATLABCRVersion");
            Version mcrInstallVersion = new Version();
            if (null == objMcrInstallVer)
            {
                AgtAppUtilClass.UserMsg.Tell("Unable to verify installed MCR version; registry key 'HKEY_LOCAL_MACHINE\\Software\\Agilent\\Infinium' missing value 'MATLABCRVersion'", AgtAppUtilClass.UserMsg.EMsgType.Warning);
            }
            else
            {
                mcrInstallVersion = new Version(objMcrInstallVer.ToString());
            }

            return mcrInstallVersion;
        }

        public InternalScopeCompatibilityInfo GetScopeVersionCompatibilityInfo(int frameVersion)
        {
            // FileVersion is compared as text, so only exactly "0" and "1" select these branches;
            // any other text reaches the SystemException.
            if ("0" == FileVersion)
            {
                throw new Exception("AppInfo FileVersion 0 is no longer supported.");
            }
            else if (FileVersion == "1")
            {
                if (null == mFrameVersionMinInfiniiumVersionMap)
                {
                    mFrameVersionMinInfiniiumVersionMap = new Hashtable();
                    // Hashtable.Add throws ArgumentException if two ScopeCompatibility entries
                    // share a FrameVersion.
                    foreach (ScopeCompatibilityInfo scopeCI in ScopeCompatibility)
                    {
                        mFrameVersionMinInfiniiumVersionMap.Add(scopeCI.FrameVersion, new InternalScopeCompatibilityInfo(new Version(scopeCI.MinInfiniiumVersion)));
                    }
                }
                // The lookup key is frameVersion as decimal text, so 2 becomes "2". A frame
                // version with no entry gets a default InternalScopeCompatibilityInfo instead of
                // null.
                InternalScopeCompatibilityInfo info = mFrameVersionMinInfiniiumVersionMap[frameVersion.ToString()] as InternalScopeCompatibilityInfo;
                if (null == info)
                {
                    return new InternalScopeCompatibilityInfo();
                }
                return info;   
            }
            else
                throw new SystemException("Unknown AppInfo.xml file version");
        }
          
        public bool UserDefinedApp
        {
            get { return mUserDefinedApp; }
            set { mUserDefinedApp = value; }
        }
        
        /// <summary>
        /// An alias for LongAppName. Setting it also derives ShortAppName by passing the value and
        /// the suffix " Application" to StringUtils.TrimEnd.
        /// </summary>
        public string ApplicationName
        {
            get { return LongAppName; }
            set
            {
                LongAppName = value;
                ShortAppName = Agilent.Velmevio.AppFW.Remote.StringUtils.TrimEnd(value," Application");
            }
        }
		
        public void SetDefaultProjectName(string name)
        {
            // The chained assignment first writes the name into the Settings singleton's
            // DeviceName, then copies the same value into DefaultDeviceName.
            DefaultDeviceName = Settings.GetInstance().DeviceName = name;
        }

        public Version ApplicationVersion
        {
            get { return mApplicationVersion; }
            set { mApplicationVersion = value; }
        }

        public string DefaultLimitSet
        {
            get { return mDefaultLimitSet; }
            set { mDefaultLimitSet = value; }
        }

        public string LongAppName
        {
            get { return mLongAppName; }
            set 
            {
                mLongAppName = value;
                // Every assignment, null included, is mirrored into the Settings singleton, which
                // is how LongAppName and ApplicationName changes reach it.
                Settings.GetInstance().LongAppName = mLongAppName;
            }
        }

        public string ShortAppName
        {
        
            get { return mShortAppName; }
            set { mShortAppName = value; }
        }

        public bool ShowTaskFlowPane
        {
            get { return mShowTaskFlowPane; }
            set { mShowTaskFlowPane = value; }
        }

        public bool ShowCurrentTestStatsDuringRun
        {
            get { return mShowCurrentTestStatsDuringRun; }
            set { mShowCurrentTestStatsDuringRun = value; }
        }

        public bool ShowTestProgressDuringRun
        {
            get { return mShowTestProgressDuringRun; }
            set { mShowTestProgressDuringRun = value; }
        }

        public bool LocalStopInitiatesAbort
        {
            get { return mLocalStopInitiatesAbort; }
            set { mLocalStopInitiatesAbort = value; }
        }

        public ScopeOptions ScopeOptions
        {
            get { return mScopeOptions; }
            set { mScopeOptions = value; }
        }

        public bool ShowAdvancedRunControl
        {
            get { return mShowAdvancedRunControl; }
            set { mShowAdvancedRunControl = value; }
        }
        public string PrimaryInstrumentNickname
        {
            get
            {
                return mPrimaryInstrumentNickname;
            }
            set
            {
                mPrimaryInstrumentNickname = value;
            }
        }

        public bool InfiniiSim
        {
            get { return mInfiniiSim; }
            set { mInfiniiSim = value; }
        }

        public Version AslVersion
        {
            get { return mAslVersion; }
            set { mAslVersion = value; }
        }

        public bool StopRunOnTestAbort
        {
            get { return mStopRunOnTestAbort; }
            set { mStopRunOnTestAbort = value; }
        }
        public string HomePageUrl
        {
            get { return mHomePageUrl; }
            set { mHomePageUrl = value; }
        }

        public bool ForceReleaseVersion
        {
            get { return mForceReleaseVersion; }
            set { mForceReleaseVersion = value; }
        }
        #endregion IAppInfo interface
    } // class AppInfo

} // namespace ZenriVio
