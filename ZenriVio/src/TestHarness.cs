/*
 * Builds and starts the main window of a test application, which acts as the host for test
 * selection, configuration, connection, run and report views. The constructor works in a fixed
 * order: it sets up culture and settings event handlers, applies command-line and settings files,
 * and reads the application info into settings and static limits. It then builds the designer
 * controls, loads the application definition, starts the run manager and registers tests with the
 * I/O and test plan managers. The one instance is kept in s_obj, and two static properties return
 * it as the analysis and test interfaces.
 */
using System;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.Win32;
using System.Globalization;

using ZenriVio;
using ZenriVio.Events;
using Agilent.Velmevio.AppFW.Basics;
using AgtAppUtilClass;
using Agilent.Velmevio.AppFW.Remote.ContextHelp;

namespace ZenriVio
    {
	public partial class TestHarness
        : System.Windows.Forms.Form, IMRUClient, TestStepLib.Customizations.IFrameworkExtension, ZenriVio.Framework.IAnalysis, ZenriVio.Framework.ITests
		{
            /// <summary>
            /// Three setting-name strings that share the "distrib_CSIDL_" prefix, one for each of
            /// three shell folder kinds.
            /// </summary>
            private const string Distrib_CSIDL_PROGRAM_FILES = "distrib_CSIDL_PROGRAM_FILES";
            private const string Distrib_CSIDL_COMMON_APPDATA = "distrib_CSIDL_COMMON_APPDATA";
            private const string Distrib_CSIDL_COMMON_DOCUMENTS = "distrib_CSIDL_COMMON_DOCUMENTS";
            /// <summary>
            /// Name of the setting that holds the user debug mode choice.
            /// </summary>
            private const string UserDebugModeSetting = "_cfg_UserDebugMode";
            private const int SETTING_IMAGE_INDEX = 36;
            private const int sScrollBarFudgeWidth = 25;
            /// <summary>
            /// Question text for the exit confirmation prompt.
            /// </summary>
            private const string STR_PROMPT_EXIT_APP = "Exit the application?";
            private const string PASS_IMAGE_WIDTH_FUDGE = "XX";
            private const string DIRTY_INDICATOR = "*";
            private const string UPDATING_PROJECT = "Updating project";
            /// <summary>
            /// Both flags start true, so the checks they name are on unless something clears them.
            /// </summary>
            bool mCheckForAppChangesOnClosing = true;
            bool mCheckForScopeChangesOnClosing = true;

            /// <summary>
            /// Created with the form, so it exists before any constructor code runs.
            /// </summary>
            ScopeOptionValidator mScopeOptionValidator = new ScopeOptionValidator();

            /// <summary>
            /// A System.Threading.Timer runs its callback on a thread-pool thread rather than the
            /// UI thread, so any control access from that callback has to be marshalled back with
            /// Invoke.
            /// </summary>
            private System.Threading.Timer mAppStartedTimer;
            AppEventConnector mAppEventConnector;

            bool mEnableDirty = true;
            bool mForceResultUpdate = false;

            /// <summary>
            /// Created with default state at field initialisation; the constructor gives it its
            /// persistence directory only after command-line and framework settings have been
            /// processed.
            /// </summary>
            private TestStepLib.Objects.CoreResultsManager mCoreResultsManager = new TestStepLib.Objects.CoreResultsManager();
            /// <summary>
            /// No project access is recorded until a project is opened or created.
            /// </summary>
            private TestStepLib.Objects.ProjectAccess m_CurrentProjectAccess = TestStepLib.Objects.ProjectAccess.None;
            private bool mReloadingAppDef = false;

            bool mFirstAppLoad = true;
            private TestStepLib.Objects.TestLimitSet mActiveLimitSet = new TestStepLib.Objects.TestLimitSet();
            /// <summary>
            /// The "\n\n" splits the message into a statement and a question on separate
            /// paragraphs.
            /// </summary>
            private string STR_RESTORE_PREVIOUS_SESSION = "The previous session had unsaved results and terminated unexpectedly. \n\n" +
                                    "Restore recovered data?";

            /// <summary>
            /// Starts at -1, which lies outside any zero-based list index.
            /// </summary>
            private int mLastSelectedTrialIndex = -1;
            /// <summary>
            /// The remembered run repetition starts as the framework's run-once value.
            /// </summary>
            private string mPreviousRunRepetition = Agilent.Velmevio.AppFW.Basics.AteConstants.RUN_UNTIL_ONCE;
            private TestStepLib.ReportHeader mReportHeaders = new TestStepLib.ReportHeader();
            private bool mShowTestTree = true;
            private bool mShowTaskFlow = true;
            private bool mPreHtmlReportViewTaskFlow = true;
            private bool mStartingUp;
            /// <summary>
            /// This instance does not last: the constructor passes the field as an out argument to
            /// RegisterControlToolTip, which has to assign a tooltip object to it.
            /// </summary>
            private ToolTip mToolTip = new ToolTip();
            private List<TestStepLib.Test> mOldUnavailable;
            private string mBaseTitle = "Automated Test";
            private System.Windows.Forms.ToolTip mResultDetailsTip;
            private System.Windows.Forms.ToolTip mResultsTip;
            /// <summary>
            /// The wait dialog is built once with its caption and kept on the form for later use.
            /// </summary>
            PleaseWaitCancelling mPleaseWaitLoadingConnect = new PleaseWaitCancelling("Loading Web Content");
            ListViewColumnSorter mColumnSorter;

            bool mExportingHtml = false;
            bool mInUpdateResultDetails = false;
            bool mUserTabChange;

            bool UpdatingButtons;
            bool InsideUpdateConnect;
            bool InsideUpdateRunTestInfo;
            bool mInTestFilterChanged;
            bool InsideCheckChanged;
            bool mUpdatingFromRunMgr;
            bool mGenerateDocsOnly;
            bool mDevelopmentEnvironment;
            bool mIgnorePreviousCrash;
            string mSupportFilesDir;

            /// <summary>
            /// The designer-style fields from here on have no initialisers, so they are null until
            /// InitializeComponent assigns them; the constructor reads them only after that call.
            /// </summary>
            private System.ComponentModel.IContainer components;
            private MainMenu mainMenu1;
            private MenuItem menuItem3;
            private MenuItem mnuFileExit;
            private MenuItem mnuHelpOtherApps;
            private MenuItem mnuHelpAbout;
            private MenuItem menuItem9;
            private Button btnEditSteps;
            private MenuItem mnuSaveXMLAs;
            private MenuItem mnuFileOpenXML;
            private OpenFileDialog dlgOpenFile;
            private MenuItem menuItem11;
            private RestoreWindowPos mSavePos;
            private System.Windows.Forms.TreeView tvctlTests;
            private System.Windows.Forms.StatusBar statusBar1;
            private Panel panelLeftPane;
            private TabPage tabConfigureTest;
            private ImageList imglistToolbar;
            private TabControl tabControl;
            private TabPage tabReport;
            private System.Windows.Forms.ListView lstResults;
            private System.Windows.Forms.ColumnHeader columnHeaderTestName;
            private ContextMenu mnuResult;
            private MenuItem mnuDeleteResult;
            private MenuItem mnuDeleteTrial;
            private MenuItem mnuRetestResult;
            private ContextMenu mnuTest;
            private MenuItem mnuRunTestNTimes;
            private StatusBarPanel statusMain;
            private StatusBarPanel statusConfig;
            private StatusBarPanel statusRemote;
            private MenuItem menuItem2;
            private MenuItem mnuViewOptions;
            private MenuItem mnuViewHTMLReport;
            private MenuItem mnuRunSelectedTests;
            private MenuItem mnuRunAllTests;
            private MenuItem menuItem4;
            private MenuItem mnuClearResults;
            private MenuItem mnuRetest;
            private MenuItem menuItem5;
            private MenuItem mnuClearAll;
            private ErrorProvider mErrorProvider;
            private Point mLastTabRelativeClickPos;
            private TestStepLib.UserConfigs mConfigs;
            private TestStepLib.OneOfNCombo[] mUnadulteratedConfigsForConfigInfo;
            private TestStepLib.Evaluator mEvaluator;
            private TestTree mTestTree;
            private TestTreeViewer mTestViewer;
            private TestStepLib.Test mActiveTest;
            private Floaticon mFloaticon;
            private TestStepLib.Test mSelectedTest;
            private TestStepLib.ComplianceReporter mComplianceReport;
            private MenuItem mnuViewSelectedResult;
            private MenuItem menuItem7;
            private MenuItem mnuViewHTMLResults;
            private Button button1;
            private TestStepLib.TestList mTestList;
            private ToolBarButton toolBarButton1;
            private Panel panelMain;
            private Splitter splitter1;
            private Panel panelMinimizedTaskFlow;
            private Button btnShowTaskFlow;
            private Button btnMinimizeTestTree;
            private Label label8;
            private MenuItem menuItem6;
            private MenuItem mnuViewTaskFlow;
            private MenuItem mnuViewTestTree;
            private MenuItem mnuViewToolbar;
            private Button btnMinimizeTaskFlow;
            private Panel panelTaskFlow;
            private TabPage tabTestSelection;
            private Panel panelRight;
            private ToolBar toolbarMain;
            private ToolBarButton btnSaveAs;
            private ToolBarButton btnPrintPreview;
            private ToolBarButton btnPrintSilent;
            private ToolBarButton btnReloadXML;
            private TabPage tabHtmlReport;
            private ToolBarButton btnRunBranch;
            private Button btnSelectAllTests;
            private Button btnDeselectAllTests;
            private MenuItem mnuFileNewDevice;
            private MenuItem menuItem10;
            private MenuItem mnuFilePrint;
            private MenuItem mnuFilePageSetup;
            private MenuItem mnuFilePrintPreview;
            private MenuItem menuItem15;
            private bool mTaskFlowClosed = false;
            private MenuItem mnuFileMenu;
            private Button btnRunCheckedTests;
            private TestStepLib.WebReport mWebReport;
            private TestStepLib.WebReport mWebConnectHTML;
            private System.Windows.Forms.Panel panelTestSelection;
            private System.Windows.Forms.Panel panelResults;
            private System.Windows.Forms.Panel panelConfiguration;
            private System.Windows.Forms.Button btnConfigureTests;
            private System.Windows.Forms.MenuItem menuItem12;
            private System.Windows.Forms.MenuItem mnuRunAllCheckedTests;
            private System.Windows.Forms.MenuItem mnuRunBranch;
            private System.Windows.Forms.MenuItem mnuDeleteAll;
            /// <summary>
            /// Stays null until a tab is recorded.
            /// </summary>
            private object mLastTab = null;
            private System.Windows.Forms.Button btnViewResults;
            private System.Windows.Forms.ColumnHeader SpecRange;
            private System.Windows.Forms.ColumnHeader columnHeaderMeasuredValue;
            private System.Windows.Forms.ContextMenu mnuTaskFlow;
            private System.Windows.Forms.MenuItem mnuCloseTaskFlowWindow;
            private System.Windows.Forms.ContextMenu mnuLargeTaskFlow;
            private System.Windows.Forms.MenuItem mnuCloseLargeTaskFlow;
            private System.Windows.Forms.MenuItem mnuMinimizeLargeTaskFlow;
            private System.Windows.Forms.GroupBox grpTestSelection;
            private ComboboxTreeView tvctlTestSettings;
            private System.Windows.Forms.TabPage tabConnect;
            private System.Windows.Forms.RadioButton btnTaskFlowSelectTests;
            private System.Windows.Forms.RadioButton btnTaskFlowConfigTests;
            private System.Windows.Forms.RadioButton btnTaskFlowConnect;
            private System.Windows.Forms.Button btnTaskFlowRunTests;
            private System.Windows.Forms.WebBrowser mWebConnect;
            private System.Windows.Forms.MenuItem menuItem1;
            private System.Windows.Forms.MenuItem mnuViewPreferences;
            private System.Windows.Forms.ColumnHeader columnHeaderMargin;
            private System.Windows.Forms.Splitter splitter3;
            private System.Windows.Forms.Splitter splitter2;
            private System.Windows.Forms.Panel panelTestSelectionRight;
            private System.Windows.Forms.MenuItem mnuSelectNone;
            private System.Windows.Forms.MenuItem mnuSelectAll;
            private System.Windows.Forms.MenuItem mnuSelectBranchOnly;
            private System.Windows.Forms.MenuItem menuItem8;
            private frmPreferences mPreferencesForm;
            private System.Windows.Forms.TextBox txtTestDescription;
            private System.Windows.Forms.Panel panelTestDescription;
            private System.Windows.Forms.Splitter splitter4;
            private System.Windows.Forms.Panel panelTestSelectionTree;
            private System.Windows.Forms.Label lblSelectedTestName;
            private System.Windows.Forms.ToolBarButton btnRunTests;
            private System.Windows.Forms.ToolBarButton btnSelectNone;
            private System.Windows.Forms.ToolBarButton btnSelectAll;
            private System.Windows.Forms.ToolBarButton btnToggleInfo;
            private System.Windows.Forms.ToolBarButton sep1;
            private System.Windows.Forms.ToolBarButton sep2;
            private System.Windows.Forms.ToolBarButton btnConfigure;
            private System.Windows.Forms.ToolBarButton btnResults;
            private System.Windows.Forms.ToolBarButton sep3;
            private System.Windows.Forms.ToolBarButton btnDeleteSelectedResults;
            private System.Windows.Forms.ToolBarButton btnPreferences;
            private System.Windows.Forms.ToolBarButton btnNewDevice;
            private System.Windows.Forms.ToolBarButton btnBack;
            private System.Windows.Forms.ToolBarButton btnForward;
            private AppInfo mAppInfo;
            private System.Windows.Forms.Panel panelConfigDetails;
            private System.Windows.Forms.Panel panelConfigDetailsControls;
            private System.Windows.Forms.StatusBarPanel statusTestsSelected;
            private CustomPrefs mCustomPrefs;
            private System.Windows.Forms.Panel panelResultDetails;
            private System.Windows.Forms.Label lblSelectedResultName;
            private System.Windows.Forms.ListView lstResultDetails;
            private System.Windows.Forms.ColumnHeader columnHeader2;
            private System.Windows.Forms.ColumnHeader columnHeader3;
            private System.Windows.Forms.Panel panelResultImages;
            private System.Windows.Forms.Splitter splitter5;
            private int mNumCheckedTests;
            private ShowImage mShowImage;
            private bool mViewCheckedConfigsOnly;
            private double mRatioHDetailsForm;
            private System.Windows.Forms.ContextMenu mnuDebug;
            private System.Windows.Forms.MenuItem mnuReloadAppDefinition;
            private System.Windows.Forms.MenuItem mnuStopBeforeEachStep;
            private System.Windows.Forms.MenuItem mnuScopePresent;
            private System.Windows.Forms.MenuItem menuItem13;
            private double mRatioWImgDetailsForm;
            private MenuItem mnuSaveProject;
            private MenuItem mnuSaveProjectAs;
            private MenuItem menuItem14;
            private MenuItem mnuOpenProject;
            private MenuItem mnuRecentProjects;
            private MRUManager mMRUManager;
            private bool mIsDirty;
            private Splitter splitter7;
            private Label lblSelectedSetting;
            private ToolBarButton btnOpenProject;
            private ToolBarButton btnSaveProject;
            private Panel panel1;
            private Label lblConnectionNumTestsChecked;
            private Label lblNumPhysicalConnections;
            private Label label9;
            private Label label10;
            private Panel panelCompletedInstructions;
            private CheckBox chkCompletedConnectivity;
            private Label lblFirstConnection;
            private Label lblConnectFollowInstructions;
            private Splitter splitterConnect;
            private ConnectionDefs mConnectionDefs;
            /// <summary>
            /// All three arrays start null, so code that reads them must handle the null case
            /// before any definition fills them.
            /// </summary>
            private SpecialVarActions[] mSpecialVarActions = null;
            private MutualExclusionVarSet[] mMutualExclusionVarSets = null;
            private TestStepLib.TestOrderSuggestionGroup[] mTestOrderSuggestionGroups = null;
            private bool mLoadingProject;
            private TestStepLib.CustomDeviceDescription mCustomDeviceDescription;
            private System.Windows.Forms.Label lblUnavailable;
            private System.Windows.Forms.Panel panelTestDetailName;
            private System.Windows.Forms.Panel panelTestAndAvailability;
            private Button btnConfigureTest;
            private TestManager mTestManager;
            private MenuItem mnuHelpContents;
            private MenuItem mnuViewTestProcedure;
            private TabPage tabPageRunTests;
            private System.Windows.Forms.Panel pnlRunTestsLeft;
            private Label label13;
            private Label label4;
            private Label lblRunTestTitle;
            private Button btnRunTestsRunTests;
            private Label lblRunTestsCurrentConnection;
            private Label lblRunTestsNumConnections;
            private Label lblRunTestNumChecked;
            private System.Windows.Forms.Panel pnlRunTestsRightBottom;
            private TextBox txtSelectedConfigDescription;
            /// <summary>
            /// Null by default, meaning no address is forced.
            /// </summary>
            private string mForcedScopeAddress = null;
            private System.Windows.Forms.Panel panelUserDebugMode;
            private System.Windows.Forms.RadioButton radioCompliance;
            private System.Windows.Forms.RadioButton radioDebugMode;
            private Button btnViewWfm;
            private ConnectionDefinition mFirstConnection;
            private TabControl tabTrialDetails;
            private TabPage tabPage2;
            private System.Windows.Forms.Splitter splitterResultDetails;
            private System.Windows.Forms.Panel panelTrialSummaryOverview;
            private System.Windows.Forms.ColumnHeader columnHeader4;
            private System.Windows.Forms.ColumnHeader columnHeader5;
            private System.Windows.Forms.Splitter splitterTrialSummary;
            private System.Windows.Forms.ColumnHeader columnHeader6;
            private System.Windows.Forms.ColumnHeader columnHeader7;
            private System.Windows.Forms.ColumnHeader columnHeader8;
            private System.Windows.Forms.ColumnHeader columnHeader9;
            private System.Windows.Forms.ListView lstTrialSummaryDetails;
            private System.Windows.Forms.Panel panelCompletedInstructionsCheckbox;
            private MenuItem mnuShowDebugOutput;
            private RadioButton btnTaskFlowSetupEnvironment;
            private TabPage tabSetupEnvironment;
            /// <summary>
            /// Null until the constructor sets it to tabSetupEnvironment, which happens right after
            /// InitializeComponent creates that tab.
            /// </summary>
            private TabPage mDefaultTab = null;
            private Button btnRunTestsFromConnect;

            private MenuItem mnuDebugKeepAppOnTop;

            /// <summary>
            /// Declares the Win32 SHGetFolderPath export from shfolder.dll. It writes the path of
            /// the shell folder chosen by nFolder into lpszPath and returns an HRESULT, where zero
            /// means success. The StringBuilder has to be given enough capacity for a full path
            /// before the call.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("shfolder.dll", EntryPoint = "SHGetFolderPath", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
            private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder lpszPath);

            private GroupBox grpEvent;
            private ComboBox cmbRunEvent1;
            private Button button2;
            private Label label11;
            private Label lblViewFilterExtremeNTrials2;
            private GroupBox grpShowDetails;
            private GroupBox grpExtremeTrial;
            private LinkLabel lnkModifyViewFilterNExtreme;
            private GroupBox grpExtremeTrialLink;
            private LinkLabel lnkTrialSummaryExtremeTrial;
            private Label lblTrialSummaryNumTrials;
            private Label lblMultiConfigWarning;
            private WebBrowser mctlWebBrowserReport;
            private MenuItem mnuExportResults;
            private MenuItem mnuExportCsv;
            private MenuItem mnuExportHtml;
            private MenuItem mnuToolsMhtRepair;
            private MenuItem mnuTools;
            private MenuItem menuComplianceLimits;
            private MenuItem menuActivateLimitSet;
            private MenuItem menuCreateLimitSet;
            private Panel panelComplianceLimits;
            private Label lblMode;
            private Button btnConfigActivateLimitSet;
            private Label lblActiveLimitSet;
            private Label lblActiveLimitSetCaption;
            private TextBox txtRunSettingsDescription;
            private Panel pnlRunEvent1Configuration;
            private GroupBox grpStoreMode;
            private ComboBox cbStoreMode;
            private Label lblStoreModePart2;
            private Label lblStoreModePart1;
            private Label lblStopConditionORCaption;
            private ComboBox cmbRunEvent2;
            private Panel pnlRunEvent2Configuration;
            private GroupBox grpPermutations;
            private Button btnManageTestPlans;
            private CheckBox chkEnableTestPlanRun;
            private Button btnShowPermutationStatus;
            private Panel pnlRunTestsRightTop;
            private Panel pnlRunTestsRight;
            private GroupBox grpRunUntil;
            private ComboBox cmbRunUntilRepetition;
            private Label lblRunUntilRepetitionCaption;
            private CheckBox chkRunUntilEventAction;
            private ComboBox cmbRunUntilEventAction;
            private CheckBox chkRunUntilEmail;
            private Panel pnlRunRepetitionConfig;
            private Button btnConfigureEmail;
            private MenuItem menuItemExportHtmlSingleFile;
            private MenuItem menuItemExportHtmlMultiFile;
            private MenuItem mnuFileConnectToScope;
            private Panel pnlResultsSkipped;
            private Label lblSkippedTestCaption;
            private Panel pnlResultsSummary;
            private Panel panelResultsList;
            private LinkLabel lnkLblResultsSkippedDetails;

            /// <summary>
            /// Builds the form in a strict order. Settings handlers come before argument parsing,
            /// arguments before framework settings, application info before InitializeComponent,
            /// and the application definition before the run manager. After that, tests are
            /// registered with the I/O and test plan managers, and the splash screen is closed
            /// last. Any exception thrown on the way leaves the form partly built.
            /// </summary>
            public TestHarness(SplashScreen splashScreen, string[] args)
                {
                // Assigned first, so the static AnalysisMgr and TestMgr return this form to any
                // code that runs during the rest of construction.
                s_obj = this;
                // Marks the startup phase; it is cleared only on the last line of this
                // constructor.
                mStartingUp = true;
                //save our UI thread so we can squawk if someone calls from a non-UI thread
                AgtAppUtilClass.Utils.ParentDialog = this;
                // Takes its initial topmost state from the shared utility setting; the handler
                // subscribed next is notified when that setting changes.
                this.TopMost = Utils.KeepApplicationOnTop;
                Utils.KeepAppOnTopSettingChanged += new EventHandler(KeepAppOnTopHandler);

                //this forces a ',' to be the thousands separator instead of ' '
                Application.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                // A CultureInfo made with its constructor can be written to, so these separators
                // take effect. For example, 1234567.5 formatted with "N1" becomes "1,234,567.5".
                Application.CurrentCulture.NumberFormat.NumberGroupSeparator = ",";
                Application.CurrentCulture.NumberFormat.NumberDecimalSeparator = ".";
                if (!this.DesignMode)
                {
                    // Window position is persisted under the executing assembly's short name, and
                    // falls back to the top-left corner (0,0) because UseDefault is set.
                    mSavePos = new RestoreWindowPos(this, System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);
                    mSavePos.DefaultX = 0;
                    mSavePos.DefaultY = 0;
                    mSavePos.UseDefault = true;
                }
                // Uses the shared evaluator instance and sets SkipSignalCheck to the string "0"
                // before anything else can read it.
                mEvaluator = TestStepLib.Evaluator.Instance;
                mEvaluator.SetVar("SkipSignalCheck", "0");

                ContextHelpMgr.I.RegisterControlToolTip(this, out mToolTip);

                mComplianceReport = new TestStepLib.ComplianceReporter();

                // SettingChanging, SettingChanged and ConnectionChanged share one delegate type,
                // and each goes to its own handler.
                TestStepLib.Settings.GetInstance().SettingChanging +=
                    new TestStepLib.Settings.SettingChangedHandler
                    (TestHarness_SettingChanging);

                TestStepLib.Settings.GetInstance().SettingChanged +=
                    new TestStepLib.Settings.SettingChangedHandler
                    (TestHarness_SettingChanged);
                TestStepLib.Settings.GetInstance().ConnectionChanged +=
                    new TestStepLib.Settings.SettingChangedHandler
                    (TestHarness_ConnectionChanged);

                // Created before argument parsing; later it is handed to ProjectManager.Instance.
                mAppEventConnector = new AppEventConnector();

                // now that all of the TestStepLib.Settings callbacks are initialized, do
                // Command Line Processing which may uncover some settings that the user sets in
                // the .exe.config file.
                DoArgs(args);

                // process the debug_settings. These are overide others
                // since the debug_settings are in the users area
                Agilent.Velmevio.AppFW.Basics.InternalSettingsMgr.I.ProcessFwSettings(
                    TestStepLib.Settings.GetInstance().ApplicationDataDir);

                // the result manager uses this to generate it's directory name
                mCoreResultsManager.PersistenceDirectory = TestStepLib.Settings.GetInstance().ProjectDir;

                // this ensure that any resource dlls the user might have been building can be found
                TestStepLib.CustomTypes.LoadSatelliteAssemblies(mSupportFilesDir);

                // The remote interface is configured before the application info is read and
                // checked.
                TestStepLib.CustomTypes.ConfigureAppRemoteInterface();
                // May return null; everything that reads the application info below is guarded by
                // the null check that follows.
                mAppInfo = mGetValidateAppInfo();

                // Used as the device name unless the application info supplies its own
                // DefaultDeviceName.
                string deviceName = "New Device1";
                if (mAppInfo != null)
                    {
                    AgtAppUtilClass.Utils.UserDefinedApp = this.mAppInfo.UserDefinedApp;

                    // for change programSplashImage to "largeIconImage" from app.config
                    string splashImage = null;
                    // The splash image path is resolved only when a large button file is named;
                    // otherwise null is passed to the splash screen.
                    if (null != mAppInfo.LargeButton)
                        {
                        splashImage = AgtAppUtilClass.Utils.GetFile(
                            TestStepLib.Settings.GetInstance().ProgramFilesAppDir, mAppInfo.LargeButton);
                        }
                    splashScreen.SetAppImage(mAppInfo.LongAppName, splashImage);

                    // The short application name replaces the "Automated Test" default window
                    // title.
                    mBaseTitle = mAppInfo.ShortAppName;

                    // Each optional value overrides the current setting only when it is present,
                    // so missing entries leave the existing defaults in place.
                    if (mAppInfo.DefaultDeviceName != null)
                        deviceName = mAppInfo.DefaultDeviceName;
                    if (mAppInfo.ConnectionHelpDir != null)
                        TestStepLib.Settings.GetInstance().ConnectivityHelpDir = mAppInfo.ConnectionHelpDir ;
                    if (mAppInfo.LimitSetDir != null)
                        TestStepLib.Settings.GetInstance().LimitSetDir = mAppInfo.LimitSetDir;
                    // These limits are written to static members, so they apply to every
                    // ComplianceReporter in the process and not just mComplianceReport.
                    TestStepLib.ComplianceReporter.MaxTrialsToStoreDetails = mAppInfo.MaxTrialsToStoreDetails;
                    TestStepLib.ComplianceReporter.MaxTrialsToStoreFiles = mAppInfo.MaxTrialsToStoreFiles;
                    TestStepLib.ComplianceReporter.SetDefaultViewFilterExtremeNTrials(mAppInfo.DefaultViewFilterExtremeNTrials) ;
                    TestStepLib.AppDebug.ReleaseStatus = mAppInfo.ReleaseStatus;
                    // Whether a run stops when a test aborts is decided once here from the
                    // application info.
                    TestStepLib.Objects.RunMgr.I.StopRunOnTestAbort = mAppInfo.StopRunOnTestAbort;
                    // A null or empty nickname leaves the hardware profile's current primary
                    // instrument nickname unchanged.
                    if (!string.IsNullOrEmpty(this.mAppInfo.PrimaryInstrumentNickname))
                        Utils.HostHardwareProfile.PrimaryInstrumentNickname = this.mAppInfo.PrimaryInstrumentNickname;
                    }
                else
                    {
                    // Without application info, the long name becomes "Unknown App" and the splash
                    // screen gets no name or image.
                    TestStepLib.Settings.GetInstance().LongAppName = "Unknown App";
                    splashScreen.SetAppImage(null, null);
                    }

                // Reached on both branches, so the device name is always set, either from the
                // application info or to "New Device1".
                TestStepLib.Settings.GetInstance().DeviceName = deviceName;
                // Asks the splash screen to refresh so the name and image set above appear before
                // the slower work that follows.
                splashScreen.Update();

                // Controls exist only after this call; the menu, tab and other designer fields
                // below are read after it.
                InitializeComponent();
                // mFixMergeOrder is applied to each top-level item of the main menu.
                foreach (MenuItem item in mainMenu1.MenuItems)
                    mFixMergeOrder(item);
                mDefaultTab = tabSetupEnvironment;

                // Any configuration change is sent to Something_Changed from now on.
                TestStepLib.Config.GetInstance().ConfigChanged +=
                    new EventHandler(Something_Changed);

                try
                    {
                    // Loads the application definition and reports progress on the splash screen.
                    mReloadAppDefinition(splashScreen);
                    }
                catch(AgtAppUtilClass.Sicl.SiclIOTimeoutException)
                    {
                    // An I/O timeout while loading is replaced by a new exception of the same type
                    // that carries recovery steps for the user. That exception leaves the
                    // constructor, so the form is not completed.
                    string msg = "Infiniium seems unresponsive.\n\n" +
                        "If it is currently processing data, please wait until it completes.\n" +
                        "Otherwise, save your setup/waveform (if desired) and press the " +
                        "'Default Setup' button on the scope to\n" +
                        "attempt to clear the problem.\n\n" +
                        "Then launch this application again.";
                    throw new AgtAppUtilClass.Sicl.SiclIOTimeoutException(msg);
                    }

		        // The run manager is started only after the application definition has loaded.
		        mInitializeRunMgr();

                // In documentation-only mode, the user documentation is written to the application
                // data directory and the constructor returns. Everything after this point is
                // skipped, including linking the connection manager, the test plan setup and
                // closing the splash screen.
                if (mGenerateDocsOnly)
                    {
                    mCreateUserDocumentation(TestStepLib.Settings.GetInstance().ApplicationDataDir);
                    return;
                    } ;

                // The test manager becomes the run manager's connection manager.
                TestStepLib.Objects.RunMgr.I.ConnectionMgr = mTestManager;

                // The version counts as good when any of these holds: the SCPI interface is not
                // used, localhost is not supported, there is no application info, the required
                // version equals new Version() (0.0), or it equals the installed version. For
                // example, with SCPI and localhost both on, a required 1.2 against an installed
                // 1.1 gives false. The null check on mAppInfo comes before the GetMcrVersion
                // calls, so the short-circuit keeps those calls from running on a null object.
                Utils.GoodMcrVersion = (!Utils.HostHardwareProfile.UseScpiInterface || !Utils.HostHardwareProfile.SupportsLocalHost ||
                    mAppInfo == null ||
                    mAppInfo.GetMcrVersion(TestStepLib.IOManager.I.Scope.FrameVersion) == new Version() || 
                    mAppInfo.GetMcrVersion(TestStepLib.IOManager.I.Scope.FrameVersion) == AppInfo.GetInstalledMcrVersion());
                // A mismatch only raises a warning and startup goes on. mAppInfo is non-null here,
                // because a null value would have made GoodMcrVersion true.
                if (!Utils.GoodMcrVersion)
                    UserMsg.Tell(Utils.MakeMcrVersionErrorString(mAppInfo.GetMcrVersion(TestStepLib.IOManager.I.Scope.FrameVersion).ToString(),
                        AppInfo.GetInstalledMcrVersion().ToString()), UserMsg.EMsgType.Warning);
                // Application settings are processed after the framework settings read earlier,
                // using the application-specific data directory.
                Agilent.Velmevio.AppFW.Basics.InternalSettingsMgr.I.ProcessAppSettings(
                    TestStepLib.Settings.GetInstance().ApplicationDataAppDir) ;

                // Every displayable test registers the external devices listed in its header with
                // the I/O manager.
                foreach (int testId in mTestTree.GetDisplayableTestIds())
                    TestStepLib.IOManager.I.CreateExternalDeviceRequirements(
                        testId, mTestTree.GetTest(testId).Header.Devices);

                // The test plan setup runs only when the test plan capability is enabled.
                if (TestStepLib.TestPlan.TestPlanMgr.I.CapabilityEnabled)
                    {
                    // Each displayable test becomes a TestInfo that holds its id, its name and a
                    // predicate container built from its TestPlanExclude header value.
                    List<TestStepLib.TestPlan.TestInfo> myTestArray = new List<TestStepLib.TestPlan.TestInfo>();
                    foreach (int id in mTestTree.GetDisplayableTestIds())
                        {
                        string name = mTestTree.GetTest(id).Header.Name;
                        // If a test's exclusion definition throws an ArgumentException, it is
                        // rethrown as a general Exception that names the test's id and name. The
                        // first bad test stops startup.
                        try
                            {
                            TestStepLib.TestPlan.TestInfo testInfo = new TestStepLib.TestPlan.TestInfo(id,
                                name,
                                new TestStepLib.TestPlan.PermutationPredicateContainer(
                                mTestTree.GetTest(id).Header.TestPlanExclude));
                            myTestArray.Add(testInfo);
                            }
                        catch(ArgumentException ex)
                            {
                            string message = "Error in XML definition for test id=" + id + 
                                " name='" + name + "'. Details:\r\n" + ex.Message;
                            throw new Exception(message);
                            }
                        }

                    // Initialize the TestPlanMgr - this will also attempt to load configuration files for any
                    // runNext objects and update their availability status as required
                    TestStepLib.TestPlan.TestPlanMgr.I.Initialize(myTestArray, mComplianceReport);

                    // Both handlers are subscribed only after Initialize has run.
                    TestStepLib.TestPlan.TestPlanMgr.I.SkipCompletedPermutationsChanged += new
                        EventHandler(TestPlanMgr_SkipCompletedPermutationsChanged);
                    TestStepLib.TestPlan.TestPlanMgr.I.TestPlanChanged += new EventHandler(
                        TestPlanMgr_TestPlanChanged);
                    }

                // The project manager gets the same event connector that this form created.
                ProjectManager.Instance.AppEventConnector = mAppEventConnector;

                // Default documents go to the common documents directory unless the check below
                // replaces it.
                TestStepLib.Settings.GetInstance().DefaultDocumentsDir =
                    TestStepLib.Settings.GetInstance().CommonDocumentsDir;

                // With SCPI and localhost support, a scope frame version of zero or less switches
                // the default documents directory to the report base directory from the
                // application info.
                if (Utils.HostHardwareProfile.UseScpiInterface && Utils.HostHardwareProfile.SupportsLocalHost &&
                    TestStepLib.IOManager.I.Scope.FrameVersion <= 0)
                    TestStepLib.Settings.GetInstance().DefaultDocumentsDir = mAppInfo.DefaultReportBaseDir;

                // Stored as the string "0.0" before any run starts.
                TestStepLib.Settings.GetInstance().SetSetting("FirstTestInTrialRun", "0.0");
                // The splash screen is closed only here, on the normal path.
                splashScreen.Close();

                // Startup ends here; on the paths that return early or throw, this flag is never
                // cleared.
                mStartingUp = false;
                }

            /// <summary>
            /// Returns the single form instance typed as the analysis interface.
            /// </summary>
            public static ZenriVio.Framework.IAnalysis AnalysisMgr
                {
                get
                    {
                    return s_obj;
                    }
                }

            /// <summary>
            /// Returns the same form instance as AnalysisMgr, typed as the test interface.
            /// </summary>
            public static ZenriVio.Framework.ITests TestMgr
                {
                get
                    {
                    return s_obj;
                    }
                }
            }
        }
