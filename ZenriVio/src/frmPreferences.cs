/*
 * Runs a preferences dialog that loads values from several application-wide holders (the Settings
 * singleton, static ComplianceReporter members, UserMsg, Utils, RemoteMgr, ContextHelpMgr, RunMgr
 * and ProjectManager) into its controls, tracks user edits through the Changed flag, and writes
 * them back on OK or Apply. The built-in pages are created in a hidden tab control, and the
 * visible tab control gets them only when the owner calls SetCustomPrefs, which also appends one
 * page per module preference group. The Load event drops the Remote page when that interface is
 * unavailable and then calls SyncSettings to fill the controls. Every control handler marks the
 * dialog dirty and calls UpdateEnabled, which keeps dependent controls and the Apply button in
 * step. mApplyChanges saves, reloads, raises ApplyChanges, clears the flag and persists to file,
 * in that order. Two guard flags, one for designer setup and one for programmatic loads, keep
 * handler-driven writes from marking the dialog dirty.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TestStepLib;
using TestStepLib.Objects;
using AgtAppUtilClass;
using Agilent.Velmevio.AppFW.Remote;
using Agilent.Velmevio.AppFW.Remote.ContextHelp;
using Remote=ZenriVio.Remote;
using FW=ZenriVio.Framework.FW;
 
namespace ZenriVio
{
	/// <summary>
	/// Derives from AppFormBase, whose MySettings property is given a fresh Settings object in
	/// InitializeComponent.
	/// </summary>
	public class frmPreferences : AppFormBase
	{
        /// <summary>
        /// Specifies which tab of the preferences dialog to display.
        /// </summary>
        public enum ePreferenceTab
        {
            MESSAGES,
            /// <summary>
            /// Maps in SelectTab to tabPageReport.
            /// </summary>
            REPORT,
            /// <summary>
            /// Maps in SelectTab to tabPageSaveLoad.
            /// </summary>
            SAVE_LOAD
        }
        /// <summary>
        /// Custom preferences implemented by modules
        /// </summary>
        private CustomPrefs mCustomPrefs = null;
        // The compliance reporter
        private TestStepLib.ComplianceReporter mComplianceReporter;
        /// <summary>
        /// Dirty flag behind Changed; set by control handlers, cleared by SyncSettings and
        /// mApplyChanges, and read by UpdateEnabled for the Apply button and by ProcessDialogKey
        /// for Escape.
        /// </summary>
        private bool mChanged;
        /// <summary>
        /// Filled through the out parameter of RegisterCustomDialogToolTip in mCreateToolTips.
        /// </summary>
        private System.Windows.Forms.ToolTip mToolTip;
        /// <summary>
        /// True only while InitializeComponent runs in the constructor; it blocks Changed writes
        /// and makes UpdateEnabled return at once.
        /// </summary>
        private bool mInitializingComponent;
        /// <summary>
        /// True only inside the try block of SyncSettings and reset in its finally block; it blocks
        /// Changed writes while controls are loaded.
        /// </summary>
        private bool mSynchronizingSettings;

        /// <summary>
        /// Raised after settings are saved on OK or Apply; sender is this dialog.
        /// </summary>
        public System.EventHandler ApplyChanges;

        /// <summary>
        /// Disposed in Dispose when not null.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        /// <summary>
        /// The tab control the user sees; it has no pages until SetCustomPrefs moves the fixed
        /// pages into it.
        /// </summary>
        private System.Windows.Forms.TabControl tabctlTabs;
        private System.Windows.Forms.CheckBox chkHideMainWhileTesting;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.TabPage tabPageSaveLoad;
        private System.Windows.Forms.GroupBox grpAuotRecovery;
        private System.Windows.Forms.RadioButton rbAutoSaveNoneAfterTrial;
        private System.Windows.Forms.RadioButton rbAutoSaveFullAfterTrial;
        private System.Windows.Forms.Label lblAutoRecovery;
        private System.Windows.Forms.GroupBox grpLoadProject;
        private System.Windows.Forms.CheckBox chkRestoreSavedTestSelection;
        private System.Windows.Forms.TabPage tabPageReport;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// One decimal place; the two threshold handlers keep this value no greater than
        /// ctlWarnAtPercent.
        /// </summary>
        private System.Windows.Forms.NumericUpDown ctlCriticalAtPercent;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown ctlWarnAtPercent;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox chkEnableMarginHighlighting;
        private System.Windows.Forms.GroupBox grpTrialReportPrefs;
        private System.Windows.Forms.CheckBox chkShowImagesInReport;
        private System.Windows.Forms.Label lblViewFilterShowNTrialsCaptionPrefix;
        private System.Windows.Forms.Label lblTrialDetailOrdering;
        /// <summary>
        /// Its Maximum is set in SyncSettings before Value, and again in mApplyChanges after
        /// saving.
        /// </summary>
        private System.Windows.Forms.NumericUpDown ctlViewFilterExtremeNTrials;
        private System.Windows.Forms.RadioButton rbOrderResultsExtremeFirst;
        private System.Windows.Forms.Label lblViewFilterShowNTrialsCaptionSuffix;
        private System.Windows.Forms.RadioButton rbOrderResultsChronological;
        private System.Windows.Forms.TabPage tabDisplay;
        private System.Windows.Forms.GroupBox grpMessageDialogs;
        private System.Windows.Forms.CheckBox chkShowErrorDialogs;
        private System.Windows.Forms.CheckBox chkShowWarningDialogs;
        private System.Windows.Forms.CheckBox chkShowInformationDialogs;
        /// <summary>
        /// Hidden holder for the built-in pages; SetCustomPrefs empties it by moving each page to
        /// tabctlTabs.
        /// </summary>
        private System.Windows.Forms.TabControl tabctlFixedTabs;
        private System.Windows.Forms.CheckBox chkInvertScreenShot;
        private System.Windows.Forms.Label lblInvertHint;
        private System.Windows.Forms.CheckBox chkLogEvents;
        private System.Windows.Forms.CheckBox chkKeepAppOnTop;
        private System.Windows.Forms.TabPage tabPageRemote;
        private System.Windows.Forms.CheckBox chkEnableRemoteInterface;
        private System.Windows.Forms.CheckBox chkEnableTooltips;
        private System.Windows.Forms.GroupBox grpRemoteOptions;
        private System.Windows.Forms.CheckBox chkIncludeRemoteHintsInTooltips;
        /// <summary>
        /// Item texts must match ContextHelpMgr.RemoteLanguage names, ignoring case, for
        /// SaveSettings to parse them and SyncSettings to select them.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbRemoteHintLanguage;
        private System.Windows.Forms.Label lblRemoteHintDetails1;
        private System.Windows.Forms.Label lblRemoteHintDetails3;
        private System.Windows.Forms.Label lblRemoteHintDetails2;
        private System.Windows.Forms.TabPage tabPageRun;
        private System.Windows.Forms.CheckBox chkBeepWhenUserPrompted;
        private System.Windows.Forms.GroupBox grpPrompts;
        private System.Windows.Forms.CheckBox chkBeepOnlyDuringRun;
        private System.Windows.Forms.GroupBox grpAbortAction;
        private System.Windows.Forms.RadioButton rbStopRunOnTestAbort;
        private System.Windows.Forms.Label lblAbortActionCaption;
        private System.Windows.Forms.RadioButton rbContinueRunOnTestAbort;
        private System.Windows.Forms.Label lblAbortActionHint;
        private System.Windows.Forms.GroupBox grpTestReportPrefs;
        private System.Windows.Forms.RadioButton rbListResultsChronologically;
        private System.Windows.Forms.Label lblTestOrdering;
        private System.Windows.Forms.RadioButton rbListResultsTestTreeOrder;
        private System.Windows.Forms.GroupBox grpNetworkPortStatus;
        private System.Windows.Forms.Label lblAlternatePortStatus;
        private System.Windows.Forms.Label lblPrimaryPortStatus;
        private System.Windows.Forms.Label lblAlternatePortCaption;
        private System.Windows.Forms.Label lblPrimaryPortCaption;
        private System.Windows.Forms.Label lblUserPortStatus;
        private System.Windows.Forms.Label lblUserPortCaption;
        /// <summary>
        /// Shown together with the user port caption and status only when a user port is required
        /// or specified.
        /// </summary>
        private System.Windows.Forms.TextBox txtUserInstructions;
        private System.Windows.Forms.Label lblRemoteInterfaceVersion;

        /// <summary>
        /// Any code that marks the dialog dirty goes through this property, so the guard flags
        /// apply to it.
        /// </summary>
        public bool Changed
        {
            set
            {
                // Writes are dropped while the designer builds the controls or while SyncSettings
                // loads stored values, so only user edits set the dirty flag.
                if (!mInitializingComponent && !mSynchronizingSettings)
                {
                    mChanged = value;
                }
            }
            get
            {
                return mChanged;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public frmPreferences()
		{		
			/// This call is required by the Windows Form Designer.
			mInitializingComponent = true;
			// Designer assignments such as chkEnableMarginHighlighting.Checked and
			// ctlWarnAtPercent.Value raise the handlers while controls are still being created,
			// and the flag keeps them from marking the dialog dirty.
			InitializeComponent();
			// Cleared before SyncSettings can run, so user edits after loading are recorded.
			mInitializingComponent = false;
			// Runs after InitializeComponent because it attaches tooltips to controls that must
			// already exist.
			mCreateToolTips();
		}

        /// <summary>
        /// Displays the custom preferences within their own tabs.
        /// </summary>
        public void SetCustomPrefs(CustomPrefs cp)
        {
            // A null argument still rebuilds the fixed pages, just without any module pages.
            mCustomPrefs = cp;

            // The visible tab control is rebuilt on every call; the fixed pages live in the hidden
            // tabctlFixedTabs and are moved across here, followed by one page per custom
            // preference group.
            tabctlTabs.TabPages.Clear();

            // add our pre-existing tabs
            foreach (System.Windows.Forms.TabPage obj in new System.Collections.ArrayList(tabctlFixedTabs.TabPages))
            {
                // Adding a TabPage to another TabControl moves it there, so the fixed pages end up
                // in tabctlTabs in the order they were added to tabctlFixedTabs.
                tabctlTabs.TabPages.Add(obj);
            }

            // add custom modules' tabs
            if (mCustomPrefs != null && mCustomPrefs.Preferences != null)
            {
                // Each custom preference becomes one page titled with its GroupName.
                foreach (CustomPrefs.CustomPreference cpref in mCustomPrefs.Preferences)
                {
                    System.Windows.Forms.TabPage oTabGroup = new System.Windows.Forms.TabPage(cpref.GroupName);
                    // The module's control is placed on the page as it is; no size or docking is
                    // set here.
                    oTabGroup.Controls.Add(cpref.CustomControl);
                    tabctlTabs.TabPages.Add(oTabGroup);
                }
            }

        }

        /// <summary>
        /// Keep a pointer to the test engine's compliance reporter
        /// </summary>
        public void SetComplianceReport (TestStepLib.ComplianceReporter complianceReporter)
        {
            // The settings this dialog edits are read and written through static
            // ComplianceReporter members, not through this reference.
            mComplianceReporter = complianceReporter;
        }

        /// <summary>
        /// Keeps critical no greater than warn by lowering critical when warn drops below it.
        /// </summary>
        private void ctlWarningPercentage_ValueChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            // For example, critical 3.0 and warn lowered to 2.0 gives critical 2.0; that
            // assignment raises ctlCriticalAtPercent_ValueChanged, which then finds the values
            // equal and leaves warn alone, so the two handlers do not loop.
            if (ctlCriticalAtPercent.Value > ctlWarnAtPercent.Value)
            {
                ctlCriticalAtPercent.Value = ctlWarnAtPercent.Value;
            }
            // Refreshes the Apply button now that Changed may be true.
            UpdateEnabled();
        }

        /// <summary>
        /// Copies every control value into the settings objects and services, then reloads the
        /// dialog from them so it shows what was actually stored.
        /// </summary>
        public void SaveSettings()
        {
            //User Preferences
            TestStepLib.Settings st = TestStepLib.Settings.GetInstance();

            // The margin levels are written as decimals; SyncSettings reads them back as strings
            // through GetOrDefaultSetting.
            TestStepLib.Settings.GetInstance().MarginHighlightingEnabled = this.chkEnableMarginHighlighting.Checked;
            TestStepLib.Settings.GetInstance().MarginWarningLevel = this.ctlWarnAtPercent.Value;
            TestStepLib.Settings.GetInstance().MarginCriticalLevel = this.ctlCriticalAtPercent.Value;

            // st is the same instance returned by the GetInstance calls around it.
            st.HideMainWhileTesting = this.chkHideMainWhileTesting.Checked;

            // ComplianceReporter settings are static and shared by every reporter instance.
            ComplianceReporter.ListResultsChronologically = this.rbListResultsChronologically.Checked;
            // The explicit cast from decimal truncates any fraction toward zero.
            ComplianceReporter.ViewFilterExtremeNTrials = (int)this.ctlViewFilterExtremeNTrials.Value;
            // Any state other than chronological is stored as EXTREME_FIRST.
            ComplianceReporter.TrialOrderingScheme = this.rbOrderResultsChronological.Checked ? ReportedTestTrialContainer.ResultSortingScheme.CHRONOLOGICAL : ReportedTestTrialContainer.ResultSortingScheme.EXTREME_FIRST;
            ComplianceReporter.ViewFilterShowImages = this.chkShowImagesInReport.Checked;
            
            // Any state other than full-after-trial is stored as OnlyAfterRun.
            if (this.rbAutoSaveFullAfterTrial.Checked) {
                TestStepLib.Settings.GetInstance().AutoRecoveryDataMode = AutoRecoveryType.AfterTrialPopulated;
            }
            else {
                TestStepLib.Settings.GetInstance().AutoRecoveryDataMode = AutoRecoveryType.OnlyAfterRun;
            }
            // Stored on the ProjectManager singleton and applied when a project is next loaded.
            ProjectManager.Instance.RestoreSavedTestSelection = this.chkRestoreSavedTestSelection.Checked;
            // The three message-dialog switches are static on UserMsg, unlike the beep options
            // written through UserMsg.I below.
            UserMsg.ShowInformationDialogs = this.chkShowInformationDialogs.Checked;
            UserMsg.ShowWarningDialogs = this.chkShowWarningDialogs.Checked;
            UserMsg.ShowErrorDialogs = this.chkShowErrorDialogs.Checked;
            // Written even when Load has hidden this checkbox, so the stored value is whatever the
            // hidden box holds.
            Utils.InvertScreenShots = this.chkInvertScreenShot.Checked;
            Utils.KeepApplicationOnTop = this.chkKeepAppOnTop.Checked;
            UserMsg.LogEvents = this.chkLogEvents.Checked;
            // SyncSettings shows this box checked only when the interface can also be enabled, so
            // saving after such a load writes false.
            Remote.RemoteMgr.I.EnableRemoteInterface = this.chkEnableRemoteInterface.Checked;
            ContextHelpMgr.I.ShowToolTips = this.chkEnableTooltips.Checked;
            // Written independently of the interface checkbox, although unchecking that box also
            // clears this one through its handler.
            ContextHelpMgr.I.ShowRemoteInterfaceHints = this.chkIncludeRemoteHintsInTooltips.Checked;
            // With no language selected the active remote language is left unchanged. The item
            // text must match a RemoteLanguage name, ignoring case, or Enum.Parse throws.
            if (cmbRemoteHintLanguage.SelectedItem != null)
            {
                ContextHelpMgr.I.ActiveRemoteLanguage = (ContextHelpMgr.RemoteLanguage)System.Enum.Parse(typeof(ContextHelpMgr.RemoteLanguage), cmbRemoteHintLanguage.SelectedItem.ToString(), true);
            }

            // Instance settings on UserMsg.I; chkBeepOnlyDuringRun is saved even while
            // UpdateEnabled has disabled it.
            UserMsg.I.BeepOnUserPrompt = chkBeepWhenUserPrompted.Checked;
            UserMsg.I.BeepOnlyDuringRun = chkBeepOnlyDuringRun.Checked;

            // update the run engine setting
            RunMgr.I.StopRunOnTestAbort = rbStopRunOnTestAbort.Checked;

            // Reloads from the stored values, which also clears Changed and may clamp or adjust
            // values that were just written.
            SyncSettings();    
        }

        /// <summary>
        /// Fills every control from the stored values and status queries; it is called from Load,
        /// at the end of SaveSettings and from tabUIPrefs_Click.
        /// </summary>
        internal void SyncSettings ()
        {
            try
            {
                Changed = false;
                // Raising this flag after clearing Changed keeps every CheckedChanged and
                // ValueChanged handler fired by the assignments below from marking the dialog
                // dirty, because the Changed setter ignores writes while it is set.
                mSynchronizingSettings = true;
		
                // Same singleton that SaveSettings writes to.
                TestStepLib.Settings setting = TestStepLib.Settings.GetInstance();

                // Each stored value falls back to the control's current value, so a missing
                // setting leaves the control unchanged; a stored string that is not a valid
                // decimal or bool throws from Parse.
                ctlWarnAtPercent.Value = Decimal.Parse(setting.GetOrDefaultSetting(TestStepLib.Settings.WarnAtSetting, ctlWarnAtPercent.Value.ToString()));
                // Assigning the warn value first can trigger the clamp in
                // ctlWarningPercentage_ValueChanged, so the pair may be adjusted as they load to
                // keep critical no greater than warn.
                ctlCriticalAtPercent.Value = Decimal.Parse(setting.GetOrDefaultSetting(TestStepLib.Settings.CriticalAtSetting, ctlCriticalAtPercent.Value.ToString()));
                // The fallback comes from Checked.ToString(), which gives "True" or "False", and
                // bool.Parse accepts either, ignoring case.
                chkEnableMarginHighlighting.Checked = bool.Parse(setting.GetOrDefaultSetting(TestStepLib.Settings.MarginHighlightingSetting, chkEnableMarginHighlighting.Checked.ToString()));

                // Read as a typed property, unlike the margin values above, which are parsed from
                // strings.
                this.chkHideMainWhileTesting.Checked = setting.HideMainWhileTesting;

                this.rbListResultsChronologically.Checked = ComplianceReporter.ListResultsChronologically;
                // Both radio buttons are set explicitly so the group always shows exactly one
                // choice, even if both handlers run during the load.
                this.rbListResultsTestTreeOrder.Checked = !rbListResultsChronologically.Checked;
                
                // The suffix is the StoreMode enum name in lower case plus " trial(s)", replacing
                // the designer caption.
                this.lblViewFilterShowNTrialsCaptionSuffix.Text = RunMgr.I.StoreMode.ToString().ToLower() + " trial(s)";
                // we don't want them to delete all the data they've captured unless they really want to
                ctlViewFilterExtremeNTrials.Maximum = TestStepLib.Settings.GetInstance().ReadOnly ? 9999 : TestStepLib.ComplianceReporter.NumExtremeTrialsToStore;
                // Setting Value outside Minimum..Maximum throws, so this must follow the Maximum
                // assignment above.
                ctlViewFilterExtremeNTrials.Value = ComplianceReporter.ViewFilterExtremeNTrials;
                // The ampersand before "first" makes f the mnemonic key for this button.
                this.rbOrderResultsExtremeFirst.Text = RunMgr.I.StoreModeAccumulationString + " &first";
                // Like the test-order pair, both buttons are set explicitly so exactly one is
                // checked.
                this.rbOrderResultsChronological.Checked = ComplianceReporter.TrialOrderingScheme == ReportedTestTrialContainer.ResultSortingScheme.CHRONOLOGICAL;
                this.rbOrderResultsExtremeFirst.Checked = !rbOrderResultsChronological.Checked;
                this.chkShowImagesInReport.Checked = TestStepLib.ComplianceReporter.ViewFilterShowImages;
                // The caption names the store mode, for example with MaxTrialsToStoreFiles of 10:
                // "&Show images for up to 10 <mode> trial(s)".
                this.chkShowImagesInReport.Text = String.Format("&Show images for up to {0} " + RunMgr.I.StoreMode.ToString().ToLower() + " trial(s)", TestStepLib.ComplianceReporter.MaxTrialsToStoreFiles);
                // Any mode other than AfterTrialPopulated shows as "only at the end of a run",
                // which mirrors the mapping in SaveSettings.
                if (TestStepLib.Settings.GetInstance().AutoRecoveryDataMode == AutoRecoveryType.AfterTrialPopulated)
                {
                    this.rbAutoSaveFullAfterTrial.Checked = true;
                }
                else
                {
                    this.rbAutoSaveNoneAfterTrial.Checked = true;
                }
                // Each line below copies one setting back from the same holder that SaveSettings
                // writes to.
                this.chkRestoreSavedTestSelection.Checked = ProjectManager.Instance.RestoreSavedTestSelection;
                this.chkShowInformationDialogs.Checked = UserMsg.ShowInformationDialogs;
                this.chkShowWarningDialogs.Checked = UserMsg.ShowWarningDialogs;
                this.chkShowErrorDialogs.Checked = UserMsg.ShowErrorDialogs;
                this.chkInvertScreenShot.Checked = Utils.InvertScreenShots;
                this.chkKeepAppOnTop.Checked = Utils.KeepApplicationOnTop;
                this.chkLogEvents.Checked = UserMsg.LogEvents;
                // The checkbox shows enabled only when the interface is both turned on and able to
                // be enabled.
                this.chkEnableRemoteInterface.Checked = Remote.RemoteMgr.I.EnableRemoteInterface && Remote.RemoteMgr.I.RemoteInterfaceCanBeEnabled;
                // Replaces the designer placeholder with "(Version " plus the string built by
                // MakeVersionString and a closing parenthesis.
                this.lblRemoteInterfaceVersion.Text = "(Version " + Utils.MakeVersionString(Remote.RemoteAte.REMOTE_INTERFACE_VERSION, 2) + ")";
                this.chkIncludeRemoteHintsInTooltips.Checked = ContextHelpMgr.I.ShowRemoteInterfaceHints;
                this.chkEnableTooltips.Checked = ContextHelpMgr.I.ShowToolTips;
                // Selects by the enum's name, so the round trip with SaveSettings relies on the
                // item texts matching those names.
                this.cmbRemoteHintLanguage.SelectedItem = ContextHelpMgr.I.ActiveRemoteLanguage.ToString();
                // Queries the port whose number appears in the primary port caption.
                this.lblPrimaryPortStatus.Text = Remote.RemoteMgr.I.GetPortStatus(9944.ToString()).ToString();
                // Queries the port whose number appears in the alternate port caption.
                this.lblAlternatePortStatus.Text = Remote.RemoteMgr.I.GetPortStatus(49944.ToString()).ToString();
                // The user port is queried with whatever text RemoteMgr holds for it, and the
                // result is shown as a string.
                this.lblUserPortStatus.Text = Remote.RemoteMgr.I.GetPortStatus(Remote.RemoteMgr.I.UserPortText).ToString();
                // Disabling the checkbox here stops the user from turning on an interface that
                // cannot be enabled.
                this.chkEnableRemoteInterface.Enabled = Remote.RemoteMgr.I.RemoteInterfaceCanBeEnabled;
                // When no user port is specified, the caption keeps the "####" placeholder.
                this.lblUserPortCaption.Text = "User port (" + (Remote.RemoteMgr.I.UserPortSpecified ? Remote.RemoteMgr.I.UserPortText : "####") + "):";
                // The user port caption, its status and the help text appear only when a user port
                // is required or has been given.
                this.lblUserPortCaption.Visible = this.lblUserPortStatus.Visible = this.txtUserInstructions.Visible = Remote.RemoteMgr.I.UserPortRequired || Remote.RemoteMgr.I.UserPortSpecified;
                this.lblUserPortCaption.Visible = this.lblUserPortStatus.Visible = this.txtUserInstructions.Visible = Remote.RemoteMgr.I.UserPortRequired || Remote.RemoteMgr.I.UserPortSpecified;

                this.chkBeepWhenUserPrompted.Checked = UserMsg.I.BeepOnUserPrompt;
                this.chkBeepOnlyDuringRun.Checked = UserMsg.I.BeepOnlyDuringRun;

                // Both abort buttons are set explicitly from one stored bool so exactly one is
                // checked.
                this.rbStopRunOnTestAbort.Checked = RunMgr.I.StopRunOnTestAbort;
                this.rbContinueRunOnTestAbort.Checked = !RunMgr.I.StopRunOnTestAbort;

                // Brings the enabled state of dependent controls and the Apply button in line with
                // the values just loaded.
                UpdateEnabled();
            }
            finally
            {
                // Cleared in finally so that a failed parse of a stored margin value cannot leave
                // the dialog unable to record later edits.
                mSynchronizingSettings = false;
            }  
        }

        /// <summary>
        /// Runs once from the constructor; the chkLogEvents tip depends on Utils.UserDefinedApp,
        /// the same flag frmPreferences_Load uses for that checkbox's caption.
        /// </summary>
        private void mCreateToolTips()
        {
            // Registers this dialog with the framework's tooltip handling; the texts below are set
            // through the same framework calls rather than directly on mToolTip.
            FW.View.RegisterCustomDialogToolTip(this, out mToolTip);
            FW.View.SetCustomDialogToolTipText( this, btnOK, "Apply changes and close dialog.");
            FW.View.SetCustomDialogToolTipText( this, btnCancel, "Abort task (unapplied changes will be abandoned)");
            FW.View.SetCustomDialogToolTipText( this, btnApply, "Apply changes and keep diaog open ('Cancel' will not undo)");
            FW.View.SetCustomDialogToolTipText( this, chkShowInformationDialogs, "If checked, information messages (low importance) will be allowed to display.");
            FW.View.SetCustomDialogToolTipText( this, chkShowWarningDialogs, "If checked, warning messages (medium importance) will be allowed to display.");
            FW.View.SetCustomDialogToolTipText( this, chkShowErrorDialogs, "If checked, error messages (high importance) will be allowed to display.");
            FW.View.SetCustomDialogToolTipText( this, chkInvertScreenShot, "If checked, the scope's display will be inverted (white background) for screen shots.");
            FW.View.SetCustomDialogToolTipText( this, chkKeepAppOnTop, "If checked, the main dialog will stay on top of other applications.");
            // User-defined apps get a performance warning; other builds get a tip that points to
            // the support organization.
            if (Utils.UserDefinedApp)
            {
                FW.View.SetCustomDialogToolTipText( this, chkLogEvents, "This option may adversely affect performance if many events are generated during the run.");
            }
            else
            {
                FW.View.SetCustomDialogToolTipText( this, chkLogEvents, "Only use this option when directed to by Zentrix Support (adversely affects performance).");
            }
            FW.View.SetCustomDialogToolTipText( this, chkEnableTooltips, "If checked, tooltips (such as this one!) will be allowed to display.");
            FW.View.SetCustomDialogToolTipText( this, chkEnableRemoteInterface, "If checked, the application will respond to commands received over the remote interface.");
            FW.View.SetCustomDialogToolTipText( this, chkIncludeRemoteHintsInTooltips, "If checked, the application will provide hints to help you program the remote interface.");
            FW.View.SetCustomDialogToolTipText( this, cmbRemoteHintLanguage, "The programming language to use in remote interface hints.");
            FW.View.SetCustomDialogToolTipText( this, chkEnableMarginHighlighting, "If checked, margin values in the 'Results' tab may be highlighted yellow or red.");
            FW.View.SetCustomDialogToolTipText( this, ctlWarnAtPercent, "Margins worse than this threshold will be highlighted yellow.");
            FW.View.SetCustomDialogToolTipText( this, ctlCriticalAtPercent, "Margins worse than this threshold will be highlighted red.");
            FW.View.SetCustomDialogToolTipText( this, ctlViewFilterExtremeNTrials, "The maximum number of trials (per test) to show details for (detail tabs in the 'Results' tab).\r\n\r\nNote: Results of ALL trials run are always reflected in the statistics.");
            FW.View.SetCustomDialogToolTipText( this, rbOrderResultsChronological, "Sort trial details in the 'Results' tab chronologically.");
            FW.View.SetCustomDialogToolTipText( this, rbOrderResultsExtremeFirst, "Sort trial details in the 'Results' tab extreme-first");
            FW.View.SetCustomDialogToolTipText( this, chkShowImagesInReport, "If checked, screen shots that were captured during the run will be displayed in the 'Results' tab.");
            FW.View.SetCustomDialogToolTipText( this, chkRestoreSavedTestSelection, "If checked, tests that were selected when a project was saved will be selected when the project is loaded.");
            FW.View.SetCustomDialogToolTipText( this, rbAutoSaveFullAfterTrial, "If checked, an autosave will be performed at the end of each trial.");
            FW.View.SetCustomDialogToolTipText( this, rbAutoSaveNoneAfterTrial, "If checked, an autosave will be performed only at the the run.");
        }
        /// <summary>
        /// Skipped during InitializeComponent because handlers fire before all controls exist.
        /// </summary>
        private void UpdateEnabled()
        {
            if (mInitializingComponent)
            {
                return;
            }

            // MeasurementTab
            this.label1.Enabled = this.label2.Enabled = this.ctlWarnAtPercent.Enabled = this.ctlCriticalAtPercent.Enabled = this.chkEnableMarginHighlighting.Checked;
            // Remote Options
            this.grpRemoteOptions.Enabled = this.chkEnableRemoteInterface.Checked;
            // The language list and its explanatory labels follow the hint checkbox only.
            this.cmbRemoteHintLanguage.Enabled = this.lblRemoteHintDetails1.Enabled = this.lblRemoteHintDetails2.Enabled = this.lblRemoteHintDetails3.Enabled = this.chkIncludeRemoteHintsInTooltips.Checked;

            // Run tab
            this.chkBeepOnlyDuringRun.Enabled = chkBeepWhenUserPrompted.Checked;
            // Apply is available only while there are unapplied edits.
            this.btnApply.Enabled = Changed;
        }

        /// <summary>
        /// If mApplyChanges throws, for example from a parse in SaveSettings, Close is not reached
        /// and the dialog stays open.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            mApplyChanges();
            this.Close();
        }

        /// <summary>
        /// Closes without saving; anything already applied with Apply stays in effect.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void tabMeasurementPreferences_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Marks the dialog dirty and refreshes enabled state without the warn/critical clamp that
        /// ctlWarningPercentage_ValueChanged applies.
        /// </summary>
        private void ctlWarnAtPercent_ValueChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        /// <summary>
        /// Toggling this box enables or disables both threshold controls and their labels through
        /// UpdateEnabled.
        /// </summary>
        private void chkEnableMarginReporting_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        /// <summary>
        /// Keeps critical no greater than warn by raising warn to meet it; for example warn 2.0 and
        /// critical set to 3.0 gives warn 3.0.
        /// </summary>
        private void ctlCriticalAtPercent_ValueChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            if (ctlCriticalAtPercent.Value > ctlWarnAtPercent.Value)
            {
                // Raising warn fires ctlWarningPercentage_ValueChanged, which finds the two values
                // equal and stops.
                ctlWarnAtPercent.Value = ctlCriticalAtPercent.Value;
            }
            UpdateEnabled();
        }

        private void chkHideMainWhileTesting_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
        }

        /// <summary>
        /// Reloads stored values, which discards edits not yet applied.
        /// </summary>
        private void tabUIPrefs_Click(object sender, System.EventArgs e)
        {
            SyncSettings();
        }

        /// <summary>
        /// Runs before the form is first shown, after the owner has had a chance to call
        /// SetCustomPrefs. The remote tab is removed when the remote interface is unavailable.
        /// </summary>
        private void frmPreferences_Load(object sender, System.EventArgs e)
        {
            // Hidden on hardware that cannot invert screen shots; its value is still saved and
            // loaded.
            this.chkInvertScreenShot.Visible = Utils.HostHardwareProfile.CanInvertScreenShots;
            // The hint appears only where inversion is possible and the hardware has ColorGrade.
            lblInvertHint.Visible = Utils.HostHardwareProfile.CanInvertScreenShots && Utils.HostHardwareProfile.HasColorGrade;

            // Otherwise the Remote page stays where SetCustomPrefs placed it among the fixed
            // pages.
            if (!Remote.RemoteMgr.I.RemoteInterfaceAvailable)
            {
                tabctlTabs.TabPages.Remove(this.tabPageRemote);
            }

            // Empty for user-defined apps, so the caption becomes just "&Log events".
            string sReturnMsg = Utils.UserDefinedApp ? String.Empty : " (When directed by the Zentrix support organization)";
            // Replaces the designer caption; the ampersand makes L the mnemonic key.
            this.chkLogEvents.Text = "&Log events" + sReturnMsg;

            // Loads current values after the control layout has been settled, so the dialog opens
            // with Changed false.
            SyncSettings();
        }

        /// <summary>
        /// Paired with the TextChanged handler below, so both a committed value and typing in the
        /// box mark the dialog dirty.
        /// </summary>
        private void ctlViewFilterExtremeNTrials_ValueChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        /// <summary>
        /// Text changes are raised while the user types, before NumericUpDown commits the new
        /// Value.
        /// </summary>
        private void ctlViewFilterExtremeNTrials_TextChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        private void btnApply_Click(object sender, System.EventArgs e)
        {
            // Unlike OK, Apply leaves the dialog open, and a later Cancel does not undo what was
            // applied.
            mApplyChanges();
        }
        /// <summary>
        /// Shared by OK and Apply. Order matters: settings are saved and reloaded, listeners are
        /// notified, the dirty flag is cleared and only then are preferences written to file.
        /// </summary>
        private void mApplyChanges ()
        {
            // Saves every control, then reloads the dialog from the stored values; an exception
            // here stops the rest of this method.
            SaveSettings();

            // allow the entry of more values
            this.ctlViewFilterExtremeNTrials.Maximum = ComplianceReporter.NUM_EXTREME_TRIALS_TO_STORE;

            // Subscribers see the settings already saved to their owners, but not yet persisted to
            // file.
            if (ApplyChanges != null)
            {
                // Handlers run synchronously with this dialog as sender, before the file write
                // below.
                ApplyChanges(this, new EventArgs());
            }

            // Cleared again after the event handlers run, in case a handler changed a control.
            this.Changed = false;

            // Disables Apply now that Changed is false.
            this.UpdateEnabled();
            // Runs last, so anything a handler changed in the stored settings is included in the
            // file.
            UserPrefs.PersistToFile();
        }
        /// <summary>
        /// Only SAVE_LOAD and REPORT are handled; any other value, including MESSAGES, throws
        /// InvalidOperationException.
        /// </summary>
        public void SelectTab(ePreferenceTab tab)
        {
            if (tab == ePreferenceTab.SAVE_LOAD)
            {
                // The page must be in tabctlTabs for the selection to show; SetCustomPrefs puts it
                // there.
                this.tabctlTabs.SelectedTab = this.tabPageSaveLoad;
            }

            else if (tab == ePreferenceTab.REPORT)
            {
                this.tabctlTabs.SelectedTab = this.tabPageReport;
            }
            else
            {
                throw new InvalidOperationException("This value is not supported");
            }
        }

        /// <summary>
        /// The extreme-first button has no handler of its own, so this one, raised when either
        /// button in the pair changes, records the switch.
        /// </summary>
        private void rbOrderResultsChronological_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        private void chkShowImagesInReport_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        /// <summary>
        /// Wired to rbAutoSaveFullAfterTrial; a switch in the auto-recovery pair raises this and
        /// rbAutoSaveNoneAfterTrial_CheckedChanged, and both mark the dialog dirty.
        /// </summary>
        private void rbAutoSaveFullAfterRun_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        private void rbAutoSavePartialAfterTrial_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        /// <summary>
        /// Wired to the "only at the end of a run" button of the auto-recovery pair.
        /// </summary>
        private void rbAutoSaveNoneAfterTrial_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        private void chkRestoreSavedTestSelection_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        /// <summary>
        /// Escape closes the dialog only when nothing is pending. With unapplied edits the key
        /// falls through to the base handling and the dialog stays open.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Escape:
                    if (!Changed)
                    {
                        // With nothing pending, Escape closes the dialog without saving, which
                        // matches Cancel.
                        this.Close();
                    }
                    break;
            }

            // Every key, including a handled Escape, still goes through the base dialog-key
            // processing, and its result is returned.
            return base.ProcessDialogKey (keyData);
        }

        private void chkShowInformationDialogs_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        private void chkLogEvents_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        private void chkShowWarningDialogs_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        private void chkShowErrorDialogs_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        /// <summary>
        /// Reached only by user clicks on a visible box; Load hides it on hardware that cannot
        /// invert.
        /// </summary>
        private void chkInvertScreenShot_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        private void chkKeepAppOnTop_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        /// <summary>
        /// Turning the remote interface off also clears the hint option, so the hints cannot stay
        /// on while the interface is off.
        /// </summary>
        private void chkEnableRemoteInterface_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!this.chkEnableRemoteInterface.Checked)
            {
                // Clearing the hint box raises its own handler, which also marks the dialog dirty;
                // UpdateEnabled then disables the whole options group.
                this.chkIncludeRemoteHintsInTooltips.Checked = false;
            }
            Changed = true;
            UpdateEnabled();
        }

        /// <summary>
        /// Wired to chkEnableTooltips, which controls all tooltips, not only the remote hints.
        /// </summary>
        private void chkEnableRemoteTooltips_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        private void chkIncludeRemoteHintsInTooltips_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        /// <summary>
        /// SyncSettings also raises this when it sets SelectedItem, but its guard flag keeps that
        /// from marking the dialog dirty.
        /// </summary>
        private void cmbRemoteHintLanguage_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        /// <summary>
        /// Enables or disables chkBeepOnlyDuringRun through UpdateEnabled.
        /// </summary>
        private void chkBeepWhenUserPrompted_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        private void chkBeepOnlyDuringRun_CheckedChanged(object sender, System.EventArgs e)
        {
            Changed = true;
            UpdateEnabled();
        }

        /// <summary>
        /// Each radio pair raises CheckedChanged on both buttons; acting only on the newly checked
        /// one records a single change per switch.
        /// </summary>
        private void rbStopRunOnTestAbort_CheckedChanged(object sender, System.EventArgs e)
        {
            if (rbStopRunOnTestAbort.Checked)
            {
                Changed = true;
                UpdateEnabled();
            }
        }

        private void rbContinueRunOnTestAbort_CheckedChanged(object sender, System.EventArgs e)
        {
            if (rbContinueRunOnTestAbort.Checked)
            {
                Changed = true;
                UpdateEnabled();
            }
        }

        /// <summary>
        /// Same rule as the abort pair: only the newly checked button records the change.
        /// </summary>
        private void rbListResultsChronologically_CheckedChanged(object sender, System.EventArgs e)
        {
            if (rbListResultsChronologically.Checked)
            {
                Changed = true;
                UpdateEnabled();
            }
        }

        private void rbListResultsTestTreeOrder_CheckedChanged(object sender, System.EventArgs e)
        {
            if (rbListResultsTestTreeOrder.Checked)
            {
                Changed = true;
                UpdateEnabled();
            }
        }

        #region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					// Releases components held by the container, when there is one.
					components.Dispose();
				}
			}
			// The base Form dispose releases the child controls and the form's window handle.
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the layout with mInitializingComponent set: the built-in pages go into the hidden
		/// tabctlFixedTabs, tabctlTabs is added empty and fills the form, and panel1 holding OK,
		/// Cancel and Apply is docked at the bottom. Handlers are attached as each control is
		/// configured, so property assignments made after an attachment raise that handler.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPreferences));
            TestStepLib.AppFormBase.Settings settings1 = new TestStepLib.AppFormBase.Settings();
            this.chkHideMainWhileTesting = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabctlTabs = new System.Windows.Forms.TabControl();
            this.tabPageSaveLoad = new System.Windows.Forms.TabPage();
            this.grpAuotRecovery = new System.Windows.Forms.GroupBox();
            this.rbAutoSaveNoneAfterTrial = new System.Windows.Forms.RadioButton();
            this.rbAutoSaveFullAfterTrial = new System.Windows.Forms.RadioButton();
            this.lblAutoRecovery = new System.Windows.Forms.Label();
            this.grpLoadProject = new System.Windows.Forms.GroupBox();
            this.chkRestoreSavedTestSelection = new System.Windows.Forms.CheckBox();
            this.tabPageRemote = new System.Windows.Forms.TabPage();
            this.grpNetworkPortStatus = new System.Windows.Forms.GroupBox();
            this.txtUserInstructions = new System.Windows.Forms.TextBox();
            this.lblUserPortStatus = new System.Windows.Forms.Label();
            this.lblUserPortCaption = new System.Windows.Forms.Label();
            this.lblAlternatePortStatus = new System.Windows.Forms.Label();
            this.lblPrimaryPortStatus = new System.Windows.Forms.Label();
            this.lblAlternatePortCaption = new System.Windows.Forms.Label();
            this.lblPrimaryPortCaption = new System.Windows.Forms.Label();
            this.grpRemoteOptions = new System.Windows.Forms.GroupBox();
            this.lblRemoteHintDetails3 = new System.Windows.Forms.Label();
            this.lblRemoteHintDetails2 = new System.Windows.Forms.Label();
            this.lblRemoteHintDetails1 = new System.Windows.Forms.Label();
            this.cmbRemoteHintLanguage = new System.Windows.Forms.ComboBox();
            this.chkIncludeRemoteHintsInTooltips = new System.Windows.Forms.CheckBox();
            this.chkEnableRemoteInterface = new System.Windows.Forms.CheckBox();
            this.tabPageReport = new System.Windows.Forms.TabPage();
            this.grpTestReportPrefs = new System.Windows.Forms.GroupBox();
            this.rbListResultsTestTreeOrder = new System.Windows.Forms.RadioButton();
            this.rbListResultsChronologically = new System.Windows.Forms.RadioButton();
            this.lblTestOrdering = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ctlCriticalAtPercent = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.ctlWarnAtPercent = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.chkEnableMarginHighlighting = new System.Windows.Forms.CheckBox();
            this.grpTrialReportPrefs = new System.Windows.Forms.GroupBox();
            this.chkShowImagesInReport = new System.Windows.Forms.CheckBox();
            this.lblViewFilterShowNTrialsCaptionPrefix = new System.Windows.Forms.Label();
            this.lblTrialDetailOrdering = new System.Windows.Forms.Label();
            this.ctlViewFilterExtremeNTrials = new System.Windows.Forms.NumericUpDown();
            this.rbOrderResultsExtremeFirst = new System.Windows.Forms.RadioButton();
            this.lblViewFilterShowNTrialsCaptionSuffix = new System.Windows.Forms.Label();
            this.rbOrderResultsChronological = new System.Windows.Forms.RadioButton();
            this.tabDisplay = new System.Windows.Forms.TabPage();
            this.chkEnableTooltips = new System.Windows.Forms.CheckBox();
            this.chkLogEvents = new System.Windows.Forms.CheckBox();
            this.chkKeepAppOnTop = new System.Windows.Forms.CheckBox();
            this.lblInvertHint = new System.Windows.Forms.Label();
            this.chkInvertScreenShot = new System.Windows.Forms.CheckBox();
            this.grpMessageDialogs = new System.Windows.Forms.GroupBox();
            this.chkShowErrorDialogs = new System.Windows.Forms.CheckBox();
            this.chkShowWarningDialogs = new System.Windows.Forms.CheckBox();
            this.chkShowInformationDialogs = new System.Windows.Forms.CheckBox();
            this.tabctlFixedTabs = new System.Windows.Forms.TabControl();
            this.tabPageRun = new System.Windows.Forms.TabPage();
            this.grpAbortAction = new System.Windows.Forms.GroupBox();
            this.lblAbortActionHint = new System.Windows.Forms.Label();
            this.rbContinueRunOnTestAbort = new System.Windows.Forms.RadioButton();
            this.rbStopRunOnTestAbort = new System.Windows.Forms.RadioButton();
            this.lblAbortActionCaption = new System.Windows.Forms.Label();
            this.grpPrompts = new System.Windows.Forms.GroupBox();
            this.chkBeepOnlyDuringRun = new System.Windows.Forms.CheckBox();
            this.chkBeepWhenUserPrompted = new System.Windows.Forms.CheckBox();
            this.lblRemoteInterfaceVersion = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.tabPageSaveLoad.SuspendLayout();
            this.grpAuotRecovery.SuspendLayout();
            this.grpLoadProject.SuspendLayout();
            this.tabPageRemote.SuspendLayout();
            this.grpNetworkPortStatus.SuspendLayout();
            this.grpRemoteOptions.SuspendLayout();
            this.tabPageReport.SuspendLayout();
            this.grpTestReportPrefs.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ctlCriticalAtPercent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctlWarnAtPercent)).BeginInit();
            this.grpTrialReportPrefs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ctlViewFilterExtremeNTrials)).BeginInit();
            this.tabDisplay.SuspendLayout();
            this.grpMessageDialogs.SuspendLayout();
            this.tabctlFixedTabs.SuspendLayout();
            this.tabPageRun.SuspendLayout();
            this.grpAbortAction.SuspendLayout();
            this.grpPrompts.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkHideMainWhileTesting
            // 
            this.chkHideMainWhileTesting.Location = new System.Drawing.Point(8, 11);
            this.chkHideMainWhileTesting.Name = "chkHideMainWhileTesting";
            this.chkHideMainWhileTesting.Size = new System.Drawing.Size(208, 24);
            this.chkHideMainWhileTesting.TabIndex = 0;
            this.chkHideMainWhileTesting.Text = "Hide main Application while testing";
            this.chkHideMainWhileTesting.CheckedChanged += new System.EventHandler(this.chkHideMainWhileTesting_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnApply);
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 352);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(447, 36);
            this.panel1.TabIndex = 1;
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(184, 6);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 2;
            this.btnApply.Text = "&Apply";
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(20, 6);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "&OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(102, 6);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tabctlTabs
            // 
            this.tabctlTabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabctlTabs.Location = new System.Drawing.Point(0, 0);
            this.tabctlTabs.Name = "tabctlTabs";
            this.tabctlTabs.SelectedIndex = 0;
            this.tabctlTabs.Size = new System.Drawing.Size(447, 388);
            this.tabctlTabs.TabIndex = 2;
            // 
            // tabPageSaveLoad
            // 
            this.tabPageSaveLoad.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabPageSaveLoad.Controls.Add(this.grpAuotRecovery);
            this.tabPageSaveLoad.Controls.Add(this.grpLoadProject);
            this.tabPageSaveLoad.Location = new System.Drawing.Point(4, 22);
            this.tabPageSaveLoad.Name = "tabPageSaveLoad";
            this.tabPageSaveLoad.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSaveLoad.Size = new System.Drawing.Size(439, 326);
            this.tabPageSaveLoad.TabIndex = 5;
            this.tabPageSaveLoad.Text = "Save/Load";
            this.tabPageSaveLoad.UseVisualStyleBackColor = true;
            // 
            // grpAuotRecovery
            // 
            this.grpAuotRecovery.Controls.Add(this.rbAutoSaveNoneAfterTrial);
            this.grpAuotRecovery.Controls.Add(this.rbAutoSaveFullAfterTrial);
            this.grpAuotRecovery.Controls.Add(this.lblAutoRecovery);
            this.grpAuotRecovery.Location = new System.Drawing.Point(8, 66);
            this.grpAuotRecovery.Name = "grpAuotRecovery";
            this.grpAuotRecovery.Size = new System.Drawing.Size(421, 91);
            this.grpAuotRecovery.TabIndex = 3;
            this.grpAuotRecovery.TabStop = false;
            this.grpAuotRecovery.Text = "Auto Recovery";
            // 
            // rbAutoSaveNoneAfterTrial
            // 
            this.rbAutoSaveNoneAfterTrial.AutoSize = true;
            this.rbAutoSaveNoneAfterTrial.Location = new System.Drawing.Point(9, 59);
            this.rbAutoSaveNoneAfterTrial.Name = "rbAutoSaveNoneAfterTrial";
            this.rbAutoSaveNoneAfterTrial.Size = new System.Drawing.Size(136, 17);
            this.rbAutoSaveNoneAfterTrial.TabIndex = 3;
            this.rbAutoSaveNoneAfterTrial.TabStop = true;
            this.rbAutoSaveNoneAfterTrial.Text = "&Only at the end of a run";
            this.rbAutoSaveNoneAfterTrial.UseVisualStyleBackColor = true;
            this.rbAutoSaveNoneAfterTrial.CheckedChanged += new System.EventHandler(this.rbAutoSaveNoneAfterTrial_CheckedChanged);
            // 
            // rbAutoSaveFullAfterTrial
            // 
            this.rbAutoSaveFullAfterTrial.AutoSize = true;
            this.rbAutoSaveFullAfterTrial.Location = new System.Drawing.Point(9, 36);
            this.rbAutoSaveFullAfterTrial.Name = "rbAutoSaveFullAfterTrial";
            this.rbAutoSaveFullAfterTrial.Size = new System.Drawing.Size(254, 17);
            this.rbAutoSaveFullAfterTrial.TabIndex = 1;
            this.rbAutoSaveFullAfterTrial.TabStop = true;
            this.rbAutoSaveFullAfterTrial.Text = "&After each trial or permutation (increases runtime)";
            this.rbAutoSaveFullAfterTrial.UseVisualStyleBackColor = true;
            this.rbAutoSaveFullAfterTrial.CheckedChanged += new System.EventHandler(this.rbAutoSaveFullAfterRun_CheckedChanged);
            // 
            // lblAutoRecovery
            // 
            this.lblAutoRecovery.AutoSize = true;
            this.lblAutoRecovery.Location = new System.Drawing.Point(6, 20);
            this.lblAutoRecovery.Name = "lblAutoRecovery";
            this.lblAutoRecovery.Size = new System.Drawing.Size(130, 13);
            this.lblAutoRecovery.TabIndex = 0;
            this.lblAutoRecovery.Text = "Save AutoRecovery data:";
            // 
            // grpLoadProject
            // 
            this.grpLoadProject.Controls.Add(this.chkRestoreSavedTestSelection);
            this.grpLoadProject.Location = new System.Drawing.Point(8, 6);
            this.grpLoadProject.Name = "grpLoadProject";
            this.grpLoadProject.Size = new System.Drawing.Size(421, 54);
            this.grpLoadProject.TabIndex = 2;
            this.grpLoadProject.TabStop = false;
            this.grpLoadProject.Text = "When Loading a Project";
            // 
            // chkRestoreSavedTestSelection
            // 
            this.chkRestoreSavedTestSelection.AutoSize = true;
            this.chkRestoreSavedTestSelection.Location = new System.Drawing.Point(6, 19);
            this.chkRestoreSavedTestSelection.Name = "chkRestoreSavedTestSelection";
            this.chkRestoreSavedTestSelection.Size = new System.Drawing.Size(160, 17);
            this.chkRestoreSavedTestSelection.TabIndex = 0;
            this.chkRestoreSavedTestSelection.Text = "&Restore saved test selection";
            this.chkRestoreSavedTestSelection.UseVisualStyleBackColor = true;
            this.chkRestoreSavedTestSelection.CheckedChanged += new System.EventHandler(this.chkRestoreSavedTestSelection_CheckedChanged);
            // 
            // tabPageRemote
            // 
            this.tabPageRemote.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabPageRemote.Controls.Add(this.lblRemoteInterfaceVersion);
            this.tabPageRemote.Controls.Add(this.grpNetworkPortStatus);
            this.tabPageRemote.Controls.Add(this.grpRemoteOptions);
            this.tabPageRemote.Controls.Add(this.chkEnableRemoteInterface);
            this.tabPageRemote.Location = new System.Drawing.Point(4, 22);
            this.tabPageRemote.Name = "tabPageRemote";
            this.tabPageRemote.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageRemote.Size = new System.Drawing.Size(439, 326);
            this.tabPageRemote.TabIndex = 6;
            this.tabPageRemote.Text = "Remote";
            this.tabPageRemote.UseVisualStyleBackColor = true;
            // 
            // grpNetworkPortStatus
            // 
            this.grpNetworkPortStatus.Controls.Add(this.txtUserInstructions);
            this.grpNetworkPortStatus.Controls.Add(this.lblUserPortStatus);
            this.grpNetworkPortStatus.Controls.Add(this.lblUserPortCaption);
            this.grpNetworkPortStatus.Controls.Add(this.lblAlternatePortStatus);
            this.grpNetworkPortStatus.Controls.Add(this.lblPrimaryPortStatus);
            this.grpNetworkPortStatus.Controls.Add(this.lblAlternatePortCaption);
            this.grpNetworkPortStatus.Controls.Add(this.lblPrimaryPortCaption);
            this.grpNetworkPortStatus.Location = new System.Drawing.Point(6, 123);
            this.grpNetworkPortStatus.Name = "grpNetworkPortStatus";
            this.grpNetworkPortStatus.Size = new System.Drawing.Size(423, 105);
            this.grpNetworkPortStatus.TabIndex = 2;
            this.grpNetworkPortStatus.TabStop = false;
            this.grpNetworkPortStatus.Text = "Network Port Status";
            // 
            // txtUserInstructions
            // 
            this.txtUserInstructions.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtUserInstructions.Location = new System.Drawing.Point(10, 68);
            this.txtUserInstructions.Multiline = true;
            this.txtUserInstructions.Name = "txtUserInstructions";
            this.txtUserInstructions.ReadOnly = true;
            this.txtUserInstructions.Size = new System.Drawing.Size(408, 34);
            this.txtUserInstructions.TabIndex = 8;
            this.txtUserInstructions.Text = "Please see the N5452A Remote Toolkit Programming Guide, Troubleshooting section, f" +
                "or guidance on configuring a user port to enable the remote interface.";
            // 
            // lblUserPortStatus
            // 
            this.lblUserPortStatus.AutoSize = true;
            this.lblUserPortStatus.Location = new System.Drawing.Point(123, 50);
            this.lblUserPortStatus.Name = "lblUserPortStatus";
            this.lblUserPortStatus.Size = new System.Drawing.Size(78, 13);
            this.lblUserPortStatus.TabIndex = 5;
            this.lblUserPortStatus.Text = "Not Configured";
            // 
            // lblUserPortCaption
            // 
            this.lblUserPortCaption.AutoSize = true;
            this.lblUserPortCaption.Location = new System.Drawing.Point(6, 50);
            this.lblUserPortCaption.Name = "lblUserPortCaption";
            this.lblUserPortCaption.Size = new System.Drawing.Size(90, 13);
            this.lblUserPortCaption.TabIndex = 4;
            this.lblUserPortCaption.Text = "User port (####):";
            // 
            // lblAlternatePortStatus
            // 
            this.lblAlternatePortStatus.AutoSize = true;
            this.lblAlternatePortStatus.Location = new System.Drawing.Point(123, 33);
            this.lblAlternatePortStatus.Name = "lblAlternatePortStatus";
            this.lblAlternatePortStatus.Size = new System.Drawing.Size(52, 13);
            this.lblAlternatePortStatus.TabIndex = 3;
            this.lblAlternatePortStatus.Text = "Not Used";
            // 
            // lblPrimaryPortStatus
            // 
            this.lblPrimaryPortStatus.AutoSize = true;
            this.lblPrimaryPortStatus.Location = new System.Drawing.Point(123, 16);
            this.lblPrimaryPortStatus.Name = "lblPrimaryPortStatus";
            this.lblPrimaryPortStatus.Size = new System.Drawing.Size(52, 13);
            this.lblPrimaryPortStatus.TabIndex = 2;
            this.lblPrimaryPortStatus.Text = "Not Used";
            // 
            // lblAlternatePortCaption
            // 
            this.lblAlternatePortCaption.AutoSize = true;
            this.lblAlternatePortCaption.Location = new System.Drawing.Point(6, 33);
            this.lblAlternatePortCaption.Name = "lblAlternatePortCaption";
            this.lblAlternatePortCaption.Size = new System.Drawing.Size(112, 13);
            this.lblAlternatePortCaption.TabIndex = 1;
            this.lblAlternatePortCaption.Text = "Alternate port (49944):";
            // 
            // lblPrimaryPortCaption
            // 
            this.lblPrimaryPortCaption.AutoSize = true;
            this.lblPrimaryPortCaption.Location = new System.Drawing.Point(6, 16);
            this.lblPrimaryPortCaption.Name = "lblPrimaryPortCaption";
            this.lblPrimaryPortCaption.Size = new System.Drawing.Size(98, 13);
            this.lblPrimaryPortCaption.TabIndex = 0;
            this.lblPrimaryPortCaption.Text = "Primary port (9944):";
            // 
            // grpRemoteOptions
            // 
            this.grpRemoteOptions.Controls.Add(this.lblRemoteHintDetails3);
            this.grpRemoteOptions.Controls.Add(this.lblRemoteHintDetails2);
            this.grpRemoteOptions.Controls.Add(this.lblRemoteHintDetails1);
            this.grpRemoteOptions.Controls.Add(this.cmbRemoteHintLanguage);
            this.grpRemoteOptions.Controls.Add(this.chkIncludeRemoteHintsInTooltips);
            this.grpRemoteOptions.Location = new System.Drawing.Point(6, 30);
            this.grpRemoteOptions.Name = "grpRemoteOptions";
            this.grpRemoteOptions.Size = new System.Drawing.Size(423, 87);
            this.grpRemoteOptions.TabIndex = 1;
            this.grpRemoteOptions.TabStop = false;
            this.grpRemoteOptions.Text = "Remote Options";
            // 
            // lblRemoteHintDetails3
            // 
            this.lblRemoteHintDetails3.AutoSize = true;
            this.lblRemoteHintDetails3.Location = new System.Drawing.Point(31, 65);
            this.lblRemoteHintDetails3.Name = "lblRemoteHintDetails3";
            this.lblRemoteHintDetails3.Size = new System.Drawing.Size(203, 13);
            this.lblRemoteHintDetails3.TabIndex = 4;
            this.lblRemoteHintDetails3.Text = "Description panes: Hint appended to text.";
            // 
            // lblRemoteHintDetails2
            // 
            this.lblRemoteHintDetails2.AutoSize = true;
            this.lblRemoteHintDetails2.Location = new System.Drawing.Point(31, 52);
            this.lblRemoteHintDetails2.Name = "lblRemoteHintDetails2";
            this.lblRemoteHintDetails2.Size = new System.Drawing.Size(156, 13);
            this.lblRemoteHintDetails2.TabIndex = 3;
            this.lblRemoteHintDetails2.Text = "Controls: Right-click to see hint.";
            // 
            // lblRemoteHintDetails1
            // 
            this.lblRemoteHintDetails1.AutoSize = true;
            this.lblRemoteHintDetails1.Location = new System.Drawing.Point(31, 39);
            this.lblRemoteHintDetails1.Name = "lblRemoteHintDetails1";
            this.lblRemoteHintDetails1.Size = new System.Drawing.Size(147, 13);
            this.lblRemoteHintDetails1.TabIndex = 2;
            this.lblRemoteHintDetails1.Text = "Toolbar: Left-click to see hint.";
            // 
            // cmbRemoteHintLanguage
            // 
            this.cmbRemoteHintLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRemoteHintLanguage.FormattingEnabled = true;
            this.cmbRemoteHintLanguage.Items.AddRange(new object[] {
            "Arsl",
            "CSharp"});
            this.cmbRemoteHintLanguage.Location = new System.Drawing.Point(176, 17);
            this.cmbRemoteHintLanguage.Name = "cmbRemoteHintLanguage";
            this.cmbRemoteHintLanguage.Size = new System.Drawing.Size(81, 21);
            this.cmbRemoteHintLanguage.TabIndex = 1;
            this.cmbRemoteHintLanguage.SelectedIndexChanged += new System.EventHandler(this.cmbRemoteHintLanguage_SelectedIndexChanged);
            // 
            // chkIncludeRemoteHintsInTooltips
            // 
            this.chkIncludeRemoteHintsInTooltips.AutoSize = true;
            this.chkIncludeRemoteHintsInTooltips.Location = new System.Drawing.Point(10, 19);
            this.chkIncludeRemoteHintsInTooltips.Name = "chkIncludeRemoteHintsInTooltips";
            this.chkIncludeRemoteHintsInTooltips.Size = new System.Drawing.Size(160, 17);
            this.chkIncludeRemoteHintsInTooltips.TabIndex = 0;
            this.chkIncludeRemoteHintsInTooltips.Text = "Show remote interface hints:";
            this.chkIncludeRemoteHintsInTooltips.UseVisualStyleBackColor = true;
            this.chkIncludeRemoteHintsInTooltips.CheckedChanged += new System.EventHandler(this.chkIncludeRemoteHintsInTooltips_CheckedChanged);
            // 
            // chkEnableRemoteInterface
            // 
            this.chkEnableRemoteInterface.AutoSize = true;
            this.chkEnableRemoteInterface.Location = new System.Drawing.Point(16, 6);
            this.chkEnableRemoteInterface.Name = "chkEnableRemoteInterface";
            this.chkEnableRemoteInterface.Size = new System.Drawing.Size(138, 17);
            this.chkEnableRemoteInterface.TabIndex = 0;
            this.chkEnableRemoteInterface.Text = "&Enable remote interface";
            this.chkEnableRemoteInterface.UseVisualStyleBackColor = true;
            this.chkEnableRemoteInterface.CheckedChanged += new System.EventHandler(this.chkEnableRemoteInterface_CheckedChanged);
            // 
            // tabPageReport
            // 
            this.tabPageReport.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabPageReport.Controls.Add(this.grpTestReportPrefs);
            this.tabPageReport.Controls.Add(this.groupBox1);
            this.tabPageReport.Controls.Add(this.grpTrialReportPrefs);
            this.tabPageReport.Location = new System.Drawing.Point(4, 22);
            this.tabPageReport.Name = "tabPageReport";
            this.tabPageReport.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageReport.Size = new System.Drawing.Size(439, 326);
            this.tabPageReport.TabIndex = 3;
            this.tabPageReport.Text = "Report";
            this.tabPageReport.UseVisualStyleBackColor = true;
            // 
            // grpTestReportPrefs
            // 
            this.grpTestReportPrefs.Controls.Add(this.rbListResultsTestTreeOrder);
            this.grpTestReportPrefs.Controls.Add(this.rbListResultsChronologically);
            this.grpTestReportPrefs.Controls.Add(this.lblTestOrdering);
            this.grpTestReportPrefs.Location = new System.Drawing.Point(8, 112);
            this.grpTestReportPrefs.Name = "grpTestReportPrefs";
            this.grpTestReportPrefs.Size = new System.Drawing.Size(421, 68);
            this.grpTestReportPrefs.TabIndex = 1;
            this.grpTestReportPrefs.TabStop = false;
            this.grpTestReportPrefs.Text = "Test Display";
            // 
            // rbListResultsTestTreeOrder
            // 
            this.rbListResultsTestTreeOrder.AutoSize = true;
            this.rbListResultsTestTreeOrder.Location = new System.Drawing.Point(102, 42);
            this.rbListResultsTestTreeOrder.Name = "rbListResultsTestTreeOrder";
            this.rbListResultsTestTreeOrder.Size = new System.Drawing.Size(150, 17);
            this.rbListResultsTestTreeOrder.TabIndex = 2;
            this.rbListResultsTestTreeOrder.TabStop = true;
            this.rbListResultsTestTreeOrder.Text = "Same as 'Select &Tests' tab";
            this.rbListResultsTestTreeOrder.UseVisualStyleBackColor = true;
            this.rbListResultsTestTreeOrder.CheckedChanged += new System.EventHandler(this.rbListResultsTestTreeOrder_CheckedChanged);
            // 
            // rbListResultsChronologically
            // 
            this.rbListResultsChronologically.AutoSize = true;
            this.rbListResultsChronologically.Location = new System.Drawing.Point(102, 19);
            this.rbListResultsChronologically.Name = "rbListResultsChronologically";
            this.rbListResultsChronologically.Size = new System.Drawing.Size(96, 17);
            this.rbListResultsChronologically.TabIndex = 1;
            this.rbListResultsChronologically.TabStop = true;
            this.rbListResultsChronologically.Text = "C&hronologically";
            this.rbListResultsChronologically.UseVisualStyleBackColor = true;
            this.rbListResultsChronologically.CheckedChanged += new System.EventHandler(this.rbListResultsChronologically_CheckedChanged);
            // 
            // lblTestOrdering
            // 
            this.lblTestOrdering.AutoSize = true;
            this.lblTestOrdering.Location = new System.Drawing.Point(8, 21);
            this.lblTestOrdering.Name = "lblTestOrdering";
            this.lblTestOrdering.Size = new System.Drawing.Size(61, 13);
            this.lblTestOrdering.TabIndex = 0;
            this.lblTestOrdering.Text = "Order tests:";
            this.lblTestOrdering.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ctlCriticalAtPercent);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.ctlWarnAtPercent);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.chkEnableMarginHighlighting);
            this.groupBox1.Location = new System.Drawing.Point(8, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(421, 100);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Margin Reporting";
            // 
            // ctlCriticalAtPercent
            // 
            this.ctlCriticalAtPercent.DecimalPlaces = 1;
            this.ctlCriticalAtPercent.Location = new System.Drawing.Point(96, 64);
            this.ctlCriticalAtPercent.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.ctlCriticalAtPercent.Name = "ctlCriticalAtPercent";
            this.ctlCriticalAtPercent.Size = new System.Drawing.Size(76, 20);
            this.ctlCriticalAtPercent.TabIndex = 4;
            this.ctlCriticalAtPercent.ValueChanged += new System.EventHandler(this.ctlCriticalAtPercent_ValueChanged);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Red;
            this.label2.Location = new System.Drawing.Point(96, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(76, 23);
            this.label2.TabIndex = 3;
            this.label2.Text = "Critical at (%):";
            // 
            // ctlWarnAtPercent
            // 
            this.ctlWarnAtPercent.DecimalPlaces = 1;
            this.ctlWarnAtPercent.Location = new System.Drawing.Point(12, 64);
            this.ctlWarnAtPercent.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.ctlWarnAtPercent.Name = "ctlWarnAtPercent";
            this.ctlWarnAtPercent.Size = new System.Drawing.Size(76, 20);
            this.ctlWarnAtPercent.TabIndex = 2;
            this.ctlWarnAtPercent.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.ctlWarnAtPercent.ValueChanged += new System.EventHandler(this.ctlWarningPercentage_ValueChanged);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Yellow;
            this.label1.Location = new System.Drawing.Point(12, 48);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(76, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = "Warn at (%):";
            // 
            // chkEnableMarginHighlighting
            // 
            this.chkEnableMarginHighlighting.Checked = true;
            this.chkEnableMarginHighlighting.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkEnableMarginHighlighting.Location = new System.Drawing.Point(12, 20);
            this.chkEnableMarginHighlighting.Name = "chkEnableMarginHighlighting";
            this.chkEnableMarginHighlighting.Size = new System.Drawing.Size(160, 24);
            this.chkEnableMarginHighlighting.TabIndex = 0;
            this.chkEnableMarginHighlighting.Text = "&Enable Margin Highlighting";
            this.chkEnableMarginHighlighting.CheckedChanged += new System.EventHandler(this.chkEnableMarginReporting_CheckedChanged);
            // 
            // grpTrialReportPrefs
            // 
            this.grpTrialReportPrefs.Controls.Add(this.chkShowImagesInReport);
            this.grpTrialReportPrefs.Controls.Add(this.lblViewFilterShowNTrialsCaptionPrefix);
            this.grpTrialReportPrefs.Controls.Add(this.lblTrialDetailOrdering);
            this.grpTrialReportPrefs.Controls.Add(this.ctlViewFilterExtremeNTrials);
            this.grpTrialReportPrefs.Controls.Add(this.rbOrderResultsExtremeFirst);
            this.grpTrialReportPrefs.Controls.Add(this.lblViewFilterShowNTrialsCaptionSuffix);
            this.grpTrialReportPrefs.Controls.Add(this.rbOrderResultsChronological);
            this.grpTrialReportPrefs.Location = new System.Drawing.Point(8, 186);
            this.grpTrialReportPrefs.Name = "grpTrialReportPrefs";
            this.grpTrialReportPrefs.Size = new System.Drawing.Size(421, 130);
            this.grpTrialReportPrefs.TabIndex = 2;
            this.grpTrialReportPrefs.TabStop = false;
            this.grpTrialReportPrefs.Text = "Trial Display";
            // 
            // chkShowImagesInReport
            // 
            this.chkShowImagesInReport.AutoSize = true;
            this.chkShowImagesInReport.Checked = true;
            this.chkShowImagesInReport.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkShowImagesInReport.Location = new System.Drawing.Point(11, 100);
            this.chkShowImagesInReport.Name = "chkShowImagesInReport";
            this.chkShowImagesInReport.Size = new System.Drawing.Size(89, 17);
            this.chkShowImagesInReport.TabIndex = 6;
            this.chkShowImagesInReport.Text = "&Show images";
            this.chkShowImagesInReport.UseVisualStyleBackColor = true;
            this.chkShowImagesInReport.CheckedChanged += new System.EventHandler(this.chkShowImagesInReport_CheckedChanged);
            // 
            // lblViewFilterShowNTrialsCaptionPrefix
            // 
            this.lblViewFilterShowNTrialsCaptionPrefix.AutoSize = true;
            this.lblViewFilterShowNTrialsCaptionPrefix.Location = new System.Drawing.Point(8, 21);
            this.lblViewFilterShowNTrialsCaptionPrefix.Name = "lblViewFilterShowNTrialsCaptionPrefix";
            this.lblViewFilterShowNTrialsCaptionPrefix.Size = new System.Drawing.Size(109, 13);
            this.lblViewFilterShowNTrialsCaptionPrefix.TabIndex = 0;
            this.lblViewFilterShowNTrialsCaptionPrefix.Text = "Show details for up to";
            this.lblViewFilterShowNTrialsCaptionPrefix.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTrialDetailOrdering
            // 
            this.lblTrialDetailOrdering.AutoSize = true;
            this.lblTrialDetailOrdering.Location = new System.Drawing.Point(8, 52);
            this.lblTrialDetailOrdering.Name = "lblTrialDetailOrdering";
            this.lblTrialDetailOrdering.Size = new System.Drawing.Size(88, 13);
            this.lblTrialDetailOrdering.TabIndex = 3;
            this.lblTrialDetailOrdering.Text = "Order trial details:";
            this.lblTrialDetailOrdering.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ctlViewFilterExtremeNTrials
            // 
            this.ctlViewFilterExtremeNTrials.Location = new System.Drawing.Point(122, 17);
            this.ctlViewFilterExtremeNTrials.Name = "ctlViewFilterExtremeNTrials";
            this.ctlViewFilterExtremeNTrials.Size = new System.Drawing.Size(50, 20);
            this.ctlViewFilterExtremeNTrials.TabIndex = 1;
            this.ctlViewFilterExtremeNTrials.TextChanged += new System.EventHandler(this.ctlViewFilterExtremeNTrials_TextChanged);
            this.ctlViewFilterExtremeNTrials.ValueChanged += new System.EventHandler(this.ctlViewFilterExtremeNTrials_ValueChanged);
            // 
            // rbOrderResultsExtremeFirst
            // 
            this.rbOrderResultsExtremeFirst.AutoSize = true;
            this.rbOrderResultsExtremeFirst.Location = new System.Drawing.Point(102, 73);
            this.rbOrderResultsExtremeFirst.Name = "rbOrderResultsExtremeFirst";
            this.rbOrderResultsExtremeFirst.Size = new System.Drawing.Size(82, 17);
            this.rbOrderResultsExtremeFirst.TabIndex = 5;
            this.rbOrderResultsExtremeFirst.TabStop = true;
            this.rbOrderResultsExtremeFirst.Text = "E&xtreme first";
            this.rbOrderResultsExtremeFirst.UseVisualStyleBackColor = true;
            // 
            // lblViewFilterShowNTrialsCaptionSuffix
            // 
            this.lblViewFilterShowNTrialsCaptionSuffix.AutoSize = true;
            this.lblViewFilterShowNTrialsCaptionSuffix.Location = new System.Drawing.Point(178, 21);
            this.lblViewFilterShowNTrialsCaptionSuffix.Name = "lblViewFilterShowNTrialsCaptionSuffix";
            this.lblViewFilterShowNTrialsCaptionSuffix.Size = new System.Drawing.Size(34, 13);
            this.lblViewFilterShowNTrialsCaptionSuffix.TabIndex = 2;
            this.lblViewFilterShowNTrialsCaptionSuffix.Text = "trial(s)";
            this.lblViewFilterShowNTrialsCaptionSuffix.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rbOrderResultsChronological
            // 
            this.rbOrderResultsChronological.AutoSize = true;
            this.rbOrderResultsChronological.Location = new System.Drawing.Point(102, 52);
            this.rbOrderResultsChronological.Name = "rbOrderResultsChronological";
            this.rbOrderResultsChronological.Size = new System.Drawing.Size(96, 17);
            this.rbOrderResultsChronological.TabIndex = 4;
            this.rbOrderResultsChronological.TabStop = true;
            this.rbOrderResultsChronological.Text = "Ch&ronologically";
            this.rbOrderResultsChronological.UseVisualStyleBackColor = true;
            this.rbOrderResultsChronological.CheckedChanged += new System.EventHandler(this.rbOrderResultsChronological_CheckedChanged);
            // 
            // tabDisplay
            // 
            this.tabDisplay.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabDisplay.Controls.Add(this.chkEnableTooltips);
            this.tabDisplay.Controls.Add(this.chkLogEvents);
            this.tabDisplay.Controls.Add(this.chkKeepAppOnTop);
            this.tabDisplay.Controls.Add(this.lblInvertHint);
            this.tabDisplay.Controls.Add(this.chkInvertScreenShot);
            this.tabDisplay.Controls.Add(this.grpMessageDialogs);
            this.tabDisplay.Location = new System.Drawing.Point(4, 22);
            this.tabDisplay.Name = "tabDisplay";
            this.tabDisplay.Size = new System.Drawing.Size(439, 326);
            this.tabDisplay.TabIndex = 1;
            this.tabDisplay.Text = "Display";
            this.tabDisplay.UseVisualStyleBackColor = true;
            this.tabDisplay.Click += new System.EventHandler(this.tabMeasurementPreferences_Click);
            // 
            // chkEnableTooltips
            // 
            this.chkEnableTooltips.AutoSize = true;
            this.chkEnableTooltips.Location = new System.Drawing.Point(16, 188);
            this.chkEnableTooltips.Name = "chkEnableTooltips";
            this.chkEnableTooltips.Size = new System.Drawing.Size(89, 17);
            this.chkEnableTooltips.TabIndex = 4;
            this.chkEnableTooltips.Text = "&Show tooltips";
            this.chkEnableTooltips.UseVisualStyleBackColor = true;
            this.chkEnableTooltips.CheckedChanged += new System.EventHandler(this.chkEnableRemoteTooltips_CheckedChanged);
            // 
            // chkLogEvents
            // 
            this.chkLogEvents.AutoSize = true;
            this.chkLogEvents.Location = new System.Drawing.Point(16, 164);
            this.chkLogEvents.Name = "chkLogEvents";
            this.chkLogEvents.Size = new System.Drawing.Size(217, 17);
            this.chkLogEvents.TabIndex = 3;
            this.chkLogEvents.Text = "&Log events (for use with Zentrix Support)";
            this.chkLogEvents.UseVisualStyleBackColor = true;
            this.chkLogEvents.CheckedChanged += new System.EventHandler(this.chkLogEvents_CheckedChanged);
            // 
            // chkKeepAppOnTop
            // 
            this.chkKeepAppOnTop.AutoSize = true;
            this.chkKeepAppOnTop.Location = new System.Drawing.Point(16, 141);
            this.chkKeepAppOnTop.Name = "chkKeepAppOnTop";
            this.chkKeepAppOnTop.Size = new System.Drawing.Size(304, 17);
            this.chkKeepAppOnTop.TabIndex = 3;
            this.chkKeepAppOnTop.Text = "&Keep application on top (Mid-run dialogs are always on top)";
            this.chkKeepAppOnTop.UseVisualStyleBackColor = true;
            this.chkKeepAppOnTop.CheckedChanged += new System.EventHandler(this.chkKeepAppOnTop_CheckedChanged);
            // 
            // lblInvertHint
            // 
            this.lblInvertHint.AutoSize = true;
            this.lblInvertHint.Location = new System.Drawing.Point(31, 124);
            this.lblInvertHint.Name = "lblInvertHint";
            this.lblInvertHint.Size = new System.Drawing.Size(224, 13);
            this.lblInvertHint.TabIndex = 2;
            this.lblInvertHint.Text = "(Won\'t invert if scope\'s ColorGrade is enabled)";
            // 
            // chkInvertScreenShot
            // 
            this.chkInvertScreenShot.AutoSize = true;
            this.chkInvertScreenShot.Location = new System.Drawing.Point(16, 104);
            this.chkInvertScreenShot.Name = "chkInvertScreenShot";
            this.chkInvertScreenShot.Size = new System.Drawing.Size(198, 17);
            this.chkInvertScreenShot.TabIndex = 1;
            this.chkInvertScreenShot.Text = "I&nvert scope display for screen shots";
            this.chkInvertScreenShot.UseVisualStyleBackColor = true;
            this.chkInvertScreenShot.CheckedChanged += new System.EventHandler(this.chkInvertScreenShot_CheckedChanged);
            // 
            // grpMessageDialogs
            // 
            this.grpMessageDialogs.Controls.Add(this.chkShowErrorDialogs);
            this.grpMessageDialogs.Controls.Add(this.chkShowWarningDialogs);
            this.grpMessageDialogs.Controls.Add(this.chkShowInformationDialogs);
            this.grpMessageDialogs.Location = new System.Drawing.Point(8, 3);
            this.grpMessageDialogs.Name = "grpMessageDialogs";
            this.grpMessageDialogs.Size = new System.Drawing.Size(421, 90);
            this.grpMessageDialogs.TabIndex = 0;
            this.grpMessageDialogs.TabStop = false;
            this.grpMessageDialogs.Text = "Message Dialogs";
            // 
            // chkShowErrorDialogs
            // 
            this.chkShowErrorDialogs.AutoSize = true;
            this.chkShowErrorDialogs.Location = new System.Drawing.Point(8, 66);
            this.chkShowErrorDialogs.Name = "chkShowErrorDialogs";
            this.chkShowErrorDialogs.Size = new System.Drawing.Size(113, 17);
            this.chkShowErrorDialogs.TabIndex = 2;
            this.chkShowErrorDialogs.Text = "Show &error dialogs";
            this.chkShowErrorDialogs.UseVisualStyleBackColor = true;
            this.chkShowErrorDialogs.CheckedChanged += new System.EventHandler(this.chkShowErrorDialogs_CheckedChanged);
            // 
            // chkShowWarningDialogs
            // 
            this.chkShowWarningDialogs.AutoSize = true;
            this.chkShowWarningDialogs.Location = new System.Drawing.Point(8, 43);
            this.chkShowWarningDialogs.Name = "chkShowWarningDialogs";
            this.chkShowWarningDialogs.Size = new System.Drawing.Size(129, 17);
            this.chkShowWarningDialogs.TabIndex = 1;
            this.chkShowWarningDialogs.Text = "Show &warning dialogs";
            this.chkShowWarningDialogs.UseVisualStyleBackColor = true;
            this.chkShowWarningDialogs.CheckedChanged += new System.EventHandler(this.chkShowWarningDialogs_CheckedChanged);
            // 
            // chkShowInformationDialogs
            // 
            this.chkShowInformationDialogs.AutoSize = true;
            this.chkShowInformationDialogs.Location = new System.Drawing.Point(8, 20);
            this.chkShowInformationDialogs.Name = "chkShowInformationDialogs";
            this.chkShowInformationDialogs.Size = new System.Drawing.Size(143, 17);
            this.chkShowInformationDialogs.TabIndex = 0;
            this.chkShowInformationDialogs.Text = "Show &information dialogs";
            this.chkShowInformationDialogs.UseVisualStyleBackColor = true;
            this.chkShowInformationDialogs.CheckedChanged += new System.EventHandler(this.chkShowInformationDialogs_CheckedChanged);
            // 
            // tabctlFixedTabs
            // 
            this.tabctlFixedTabs.Controls.Add(this.tabDisplay);
            this.tabctlFixedTabs.Controls.Add(this.tabPageRemote);
            this.tabctlFixedTabs.Controls.Add(this.tabPageReport);
            this.tabctlFixedTabs.Controls.Add(this.tabPageRun);
            this.tabctlFixedTabs.Controls.Add(this.tabPageSaveLoad);
            this.tabctlFixedTabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabctlFixedTabs.Location = new System.Drawing.Point(0, 0);
            this.tabctlFixedTabs.Name = "tabctlFixedTabs";
            this.tabctlFixedTabs.SelectedIndex = 0;
            this.tabctlFixedTabs.Size = new System.Drawing.Size(447, 352);
            this.tabctlFixedTabs.TabIndex = 0;
            this.tabctlFixedTabs.Visible = false;
            // 
            // tabPageRun
            // 
            this.tabPageRun.Controls.Add(this.grpAbortAction);
            this.tabPageRun.Controls.Add(this.grpPrompts);
            this.tabPageRun.Location = new System.Drawing.Point(4, 22);
            this.tabPageRun.Name = "tabPageRun";
            this.tabPageRun.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageRun.Size = new System.Drawing.Size(439, 326);
            this.tabPageRun.TabIndex = 7;
            this.tabPageRun.Text = "Run";
            this.tabPageRun.UseVisualStyleBackColor = true;
            // 
            // grpAbortAction
            // 
            this.grpAbortAction.Controls.Add(this.lblAbortActionHint);
            this.grpAbortAction.Controls.Add(this.rbContinueRunOnTestAbort);
            this.grpAbortAction.Controls.Add(this.rbStopRunOnTestAbort);
            this.grpAbortAction.Controls.Add(this.lblAbortActionCaption);
            this.grpAbortAction.Location = new System.Drawing.Point(8, 86);
            this.grpAbortAction.Name = "grpAbortAction";
            this.grpAbortAction.Size = new System.Drawing.Size(423, 102);
            this.grpAbortAction.TabIndex = 2;
            this.grpAbortAction.TabStop = false;
            this.grpAbortAction.Text = "Test Abort Action";
            // 
            // lblAbortActionHint
            // 
            this.lblAbortActionHint.AutoSize = true;
            this.lblAbortActionHint.Location = new System.Drawing.Point(6, 80);
            this.lblAbortActionHint.Name = "lblAbortActionHint";
            this.lblAbortActionHint.Size = new System.Drawing.Size(278, 13);
            this.lblAbortActionHint.TabIndex = 3;
            this.lblAbortActionHint.Text = "(Note: The \'Stop\' button is not affected by these settings.)";
            // 
            // rbContinueRunOnTestAbort
            // 
            this.rbContinueRunOnTestAbort.AutoSize = true;
            this.rbContinueRunOnTestAbort.Location = new System.Drawing.Point(29, 37);
            this.rbContinueRunOnTestAbort.Name = "rbContinueRunOnTestAbort";
            this.rbContinueRunOnTestAbort.Size = new System.Drawing.Size(368, 17);
            this.rbContinueRunOnTestAbort.TabIndex = 2;
            this.rbContinueRunOnTestAbort.TabStop = true;
            this.rbContinueRunOnTestAbort.Text = "Continue the run (problem descriptions may be viewed after the run ends)";
            this.rbContinueRunOnTestAbort.UseVisualStyleBackColor = true;
            this.rbContinueRunOnTestAbort.CheckedChanged += new System.EventHandler(this.rbContinueRunOnTestAbort_CheckedChanged);
            // 
            // rbStopRunOnTestAbort
            // 
            this.rbStopRunOnTestAbort.AutoSize = true;
            this.rbStopRunOnTestAbort.Location = new System.Drawing.Point(29, 60);
            this.rbStopRunOnTestAbort.Name = "rbStopRunOnTestAbort";
            this.rbStopRunOnTestAbort.Size = new System.Drawing.Size(249, 17);
            this.rbStopRunOnTestAbort.TabIndex = 1;
            this.rbStopRunOnTestAbort.TabStop = true;
            this.rbStopRunOnTestAbort.Text = "Stop the run and report the problem immediately";
            this.rbStopRunOnTestAbort.UseVisualStyleBackColor = true;
            this.rbStopRunOnTestAbort.CheckedChanged += new System.EventHandler(this.rbStopRunOnTestAbort_CheckedChanged);
            // 
            // lblAbortActionCaption
            // 
            this.lblAbortActionCaption.AutoSize = true;
            this.lblAbortActionCaption.Location = new System.Drawing.Point(6, 21);
            this.lblAbortActionCaption.Name = "lblAbortActionCaption";
            this.lblAbortActionCaption.Size = new System.Drawing.Size(77, 13);
            this.lblAbortActionCaption.TabIndex = 0;
            this.lblAbortActionCaption.Text = "If a test aborts:";
            // 
            // grpPrompts
            // 
            this.grpPrompts.Controls.Add(this.chkBeepOnlyDuringRun);
            this.grpPrompts.Controls.Add(this.chkBeepWhenUserPrompted);
            this.grpPrompts.Location = new System.Drawing.Point(8, 6);
            this.grpPrompts.Name = "grpPrompts";
            this.grpPrompts.Size = new System.Drawing.Size(423, 74);
            this.grpPrompts.TabIndex = 1;
            this.grpPrompts.TabStop = false;
            this.grpPrompts.Text = "Prompts";
            // 
            // chkBeepOnlyDuringRun
            // 
            this.chkBeepOnlyDuringRun.AutoSize = true;
            this.chkBeepOnlyDuringRun.Location = new System.Drawing.Point(29, 42);
            this.chkBeepOnlyDuringRun.Name = "chkBeepOnlyDuringRun";
            this.chkBeepOnlyDuringRun.Size = new System.Drawing.Size(123, 17);
            this.chkBeepOnlyDuringRun.TabIndex = 1;
            this.chkBeepOnlyDuringRun.Text = "Beep only during run";
            this.chkBeepOnlyDuringRun.UseVisualStyleBackColor = true;
            this.chkBeepOnlyDuringRun.CheckedChanged += new System.EventHandler(this.chkBeepOnlyDuringRun_CheckedChanged);
            // 
            // chkBeepWhenUserPrompted
            // 
            this.chkBeepWhenUserPrompted.AutoSize = true;
            this.chkBeepWhenUserPrompted.Location = new System.Drawing.Point(8, 19);
            this.chkBeepWhenUserPrompted.Name = "chkBeepWhenUserPrompted";
            this.chkBeepWhenUserPrompted.Size = new System.Drawing.Size(150, 17);
            this.chkBeepWhenUserPrompted.TabIndex = 0;
            this.chkBeepWhenUserPrompted.Text = "Beep when user prompted";
            this.chkBeepWhenUserPrompted.UseVisualStyleBackColor = true;
            this.chkBeepWhenUserPrompted.CheckedChanged += new System.EventHandler(this.chkBeepWhenUserPrompted_CheckedChanged);
            // 
            // lblRemoteInterfaceVersion
            // 
            this.lblRemoteInterfaceVersion.AutoSize = true;
            this.lblRemoteInterfaceVersion.Location = new System.Drawing.Point(160, 7);
            this.lblRemoteInterfaceVersion.Name = "lblRemoteInterfaceVersion";
            this.lblRemoteInterfaceVersion.Size = new System.Drawing.Size(66, 13);
            this.lblRemoteInterfaceVersion.TabIndex = 3;
            this.lblRemoteInterfaceVersion.Text = "(Version xxx)";
            // 
            // frmPreferences
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(447, 388);
            this.ControlBox = false;
            this.Controls.Add(this.tabctlFixedTabs);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.tabctlTabs);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MySettings = settings1;
            this.Name = "frmPreferences";
            this.Text = "Preferences";
            this.Load += new System.EventHandler(this.frmPreferences_Load);
            this.panel1.ResumeLayout(false);
            this.tabPageSaveLoad.ResumeLayout(false);
            this.grpAuotRecovery.ResumeLayout(false);
            this.grpAuotRecovery.PerformLayout();
            this.grpLoadProject.ResumeLayout(false);
            this.grpLoadProject.PerformLayout();
            this.tabPageRemote.ResumeLayout(false);
            this.tabPageRemote.PerformLayout();
            this.grpNetworkPortStatus.ResumeLayout(false);
            this.grpNetworkPortStatus.PerformLayout();
            this.grpRemoteOptions.ResumeLayout(false);
            this.grpRemoteOptions.PerformLayout();
            this.tabPageReport.ResumeLayout(false);
            this.grpTestReportPrefs.ResumeLayout(false);
            this.grpTestReportPrefs.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ctlCriticalAtPercent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctlWarnAtPercent)).EndInit();
            this.grpTrialReportPrefs.ResumeLayout(false);
            this.grpTrialReportPrefs.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ctlViewFilterExtremeNTrials)).EndInit();
            this.tabDisplay.ResumeLayout(false);
            this.tabDisplay.PerformLayout();
            this.grpMessageDialogs.ResumeLayout(false);
            this.grpMessageDialogs.PerformLayout();
            this.tabctlFixedTabs.ResumeLayout(false);
            this.tabPageRun.ResumeLayout(false);
            this.grpAbortAction.ResumeLayout(false);
            this.grpAbortAction.PerformLayout();
            this.grpPrompts.ResumeLayout(false);
            this.grpPrompts.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion
    }
}
