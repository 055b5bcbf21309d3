/*
 * Attaches context help and remote-control hints to the main form's controls, keeps the
 * run-settings controls in step with the RunMgr singleton, and handles test completion, closing,
 * menus and result clearing. mUpdateFromRunMgr refills the store-mode, repetition, email and event
 * controls from RunMgr under a re-entry flag. mRunMgr_Changed sends RunMgr's change notifications
 * into it and marks the project dirty. When testing finishes, a summary is built from the test
 * manager's state and shown after results are refreshed and the window is raised. Closing the form
 * uses the same save prompt as project changes, then raises the external closing handlers.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Security;
using System.Resources;
using System.Threading;



using Agilent.Velmevio.AppFW.Remote;
using Agilent.Velmevio.AppFW.Remote.ContextHelp;

using AgtAppUtilClass;
using ZenriVio.Framework;
using TestStepLib;
using TestStepLib.Objects;
using System.Security.Permissions;
using TestStepLib.TestPlan;
using Agilent.Velmevio.AppFW.Basics;
using System.Windows.Forms.DataVisualization.Charting;

namespace ZenriVio
{
    public partial class TestHarness : System.Windows.Forms.Form, IMRUClient, TestStepLib.Customizations.IFrameworkExtension, IAnalysis, ITests
    {
        #region Context Help
        public void mCreateContextHelp()
        {
            // Plain tooltips for the five task-flow buttons, with no remote hint attached.
            ContextHelpMgr.I.SetControlToolTipText(this, btnTaskFlowSetupEnvironment, "Follow the instructions to the right to describe your test environment.");
            ContextHelpMgr.I.SetControlToolTipText(this, btnTaskFlowSelectTests, "Select the tests you want to run by checking the test(s) in the right pane.");
            ContextHelpMgr.I.SetControlToolTipText(this, btnTaskFlowConfigTests, "Configure settings related to the selected tests.");
            ContextHelpMgr.I.SetControlToolTipText(this, btnTaskFlowConnect, "Make the required connections to the device under test.");
            ContextHelpMgr.I.SetControlToolTipText(this, btnTaskFlowRunTests, "Run the selected tests.");


            //Quick access
            ContextHelpMgr.I.SetToolBarContextHelp(btnNewDevice, "Start a new project...", RemoteHintFactory.MakeSimpleSingleMethod("NewProject", "discard unsaved results"));

            // Each toolbar hint is built on a fresh RemoteHintFactory, because one factory
            // collects the methods, properties and value descriptions of a single hint and Make
            // turns that set into it. The factory is re-created before every later hint so entries
            // from earlier hints do not carry over.
            RemoteHintFactory factory = new RemoteHintFactory();
            factory.AddMethod("OpenProject", "project name");
            factory.AddMethod("OpenProjectCustom");
            factory.AddProperty("ProjectPath", "base path");
            factory.AddValueInfo("base path", new List<string>(new string[] { "Base path used to define default project location." }));
            factory.AddValueInfo("full path", new List<string>(new string[] { "Full path and filename of project to open." }));
            factory.AddValueInfo("project name", new List<string>(new string[] { "Relative path and filename of project to open." }));
            // "boolean" is registered with no description text, unlike the path values above it.
            factory.AddValueInfo("boolean");

            RemoteHint hint = factory.Make();

            ContextHelpMgr.I.SetToolBarContextHelp(btnOpenProject, "Open an Existing Project...", hint);

            factory = new RemoteHintFactory();
            factory.AddMethod("SaveProject", "project name");
            factory.AddMethod("SaveProjectCustom");
            factory.AddProperty("ProjectPath", "base path");
            factory.AddValueInfo("project name", new List<string>(new string[] { "Relative path and filename of project to open." }));
            factory.AddValueInfo("base path", new List<string>(new string[] { "Base path used to define default project location." }));
            factory.AddValueInfo("base dir", new List<string>(new string[] { "Base path used to define current project location." }));
            factory.AddValueInfo("full path", new List<string>(new string[] { "Full path and filename of project to save." }));
            factory.AddValueInfo("boolean");

            hint = factory.Make();
            ContextHelpMgr.I.SetToolBarContextHelp(btnSaveProject, "Save This Project...", hint);


            // The run hint lists Run and RunCustom. The autosave choices come from the names of
            // the AutoRecoveryType enum, so they follow that enum if it changes.
            factory = new RemoteHintFactory();
            factory.AddMethod("Run");
            factory.AddMethod("RunCustom", "run options");
            factory.AddValueInfo("boolean");
            factory.AddValueInfo("autosave", StringUtils.EnumToStrings(typeof(AutoRecoveryType)));

            hint = factory.Make();

            // One hint object is shared by the two toolbar run buttons and the two run buttons on
            // the task-flow pages.
            ContextHelpMgr.I.SetToolBarContextHelp(btnRunTests, "Run All Checked Tests", hint);
            ContextHelpMgr.I.SetToolBarContextHelp(btnRunBranch, "Run Selected Branch Only", hint);
            ContextHelpMgr.I.SetControlContextHelp(this, btnRunTestsRunTests, "Starts the run. One or more tests must be selected on the 'Select Test' tab", hint);
            ContextHelpMgr.I.SetControlContextHelp(this, btnRunTestsFromConnect, "Starts the run. One or more tests must be selected on the 'Select Test' tab", hint);

            factory = new RemoteHintFactory();
            factory.AddMethod("GetResults");
            factory.AddMethod("GetResultsCustom");
            factory.AddValueInfo("id", new List<string>(new string[] { "The TestID of any of the existing results." }));
            factory.AddValueInfo("boolean");

            hint = factory.Make();

            ContextHelpMgr.I.SetToolBarContextHelp(btnResults, "View results", hint);
            ContextHelpMgr.I.SetControlContextHelp(this, lstResults, "View result details", hint);

            // Clearing results needs only one parameterless method, so the simple single-method
            // helper is used instead of a factory.
            ContextHelpMgr.I.SetToolBarContextHelp(btnDeleteSelectedResults, "Delete Selected Result(s)", RemoteHintFactory.MakeSimpleSingleMethod("ClearAllResults"));

            //Custom controls
            foreach (Control c in mCustomDeviceDescription.GetPersistableControlList())
            {
                // Only controls that implement IPersistableControl get help; any other control in
                // the persistable list is skipped.
                if (c is IPersistableControl)
                {
                    IPersistableControl pc = c as IPersistableControl;
                    string helpText = pc.RemoteDescription;
                    // The hint is built from the control's config variable and remote choice list,
                    // and the control's own RemoteHint text is appended to its suffix.
                    hint = RemoteHintFactory.MakeForConfigVar(pc.ConfigVar, pc.RemoteChoiceList);
                    hint.Suffix += pc.RemoteHint;
                    // A PersistentOptionSet sets its own help from the text and hint, while any
                    // other persistable control is registered directly with ContextHelpMgr.
                    if (c is PersistentOptionSet)
                    {
                        PersistentOptionSet pos = c as PersistentOptionSet;
                        pos.SetContextHelp(helpText, hint);
                    }
                    else
                        ContextHelpMgr.I.SetControlContextHelp(this, c, helpText, hint);
                }
            }

            //Config/Run

            //Mode
            hint = RemoteHintFactory.MakeSimpleSingleProperty(ContextHelpMgr.I.RemoteAteType, "DebugMode", "mode");
            // Both mode radio buttons share the DebugMode property hint and differ only in their
            // description text.
            ContextHelpMgr.I.SetControlContextHelp(this, radioCompliance, "The overall mode of the compliance application. Compliance mode exposes only those options/capabilities compatible with compliance testing.", hint);
            ContextHelpMgr.I.SetControlContextHelp(this, radioDebugMode, "The overall mode of the compliance application. Debug mode exposes additional options/capabilities.", hint);

            // The limit-set button gets help only when user-defined limits are enabled, so with
            // them off it has no hint.
            if(UserDefinedLimitsEnabled)
            {
                factory = new RemoteHintFactory();
                factory.AddProperty("LimitSet");
                // Every OptionInfo built in this method sets both GetAllOptions and
                // GetCurrentOptions.
                RemoteHintFactory.OptionInfo optInfo = new RemoteHintFactory.OptionInfo("OfficialLimitSetNames", "string");
                optInfo.GetAllOptions = true;
                optInfo.GetCurrentOptions = true;
                factory.AddMethod("ActivateLimitSetCustom", optInfo);
                factory.AddValueInfo("name", LimitModel.OfficialLimitSetNames);
                factory.AddValueInfo("boolean");
                // The path value takes a single description string instead of a list of choices.
                factory.AddValueInfo("path", "(Full path to the user-defined limit file)");
                ContextHelpMgr.I.SetControlContextHelp(this, btnConfigActivateLimitSet, "Enables changing the limit set used to determine compliance & margins.", factory.Make());
            }

            hint = RemoteHintFactory.MakeSimpleSingleProperty(ContextHelpMgr.I.RemoteAteType, "ConnectionPromptAction", "action");
            ContextHelpMgr.I.SetControlContextHelp(this, chkCompletedConnectivity, "Check to indicate the current connections are proper.", hint);

            //BIN
            factory = new RemoteHintFactory();

            // The store-mode property hint is tied to the StoreModeNames option list, and the mode
            // values are read from RunMgr.AvailableStoreModes at the time this method runs.
            RemoteHintFactory.OptionInfo opt = new RemoteHintFactory.OptionInfo("StoreModeNames", "string");
            opt.GetAllOptions = true;
            opt.GetCurrentOptions = true;

            factory.AddProperty("StoreMode", "mode", opt);
            factory.AddMethod("SelectStoreModeCustom");
            factory.AddValueInfo("mode", RunMgr.I.AvailableStoreModes);
            factory.AddValueInfo("boolean");

            ContextHelpMgr.I.SetControlContextHelp(this, cbStoreMode, "Determines which types of results will be saved with full trial details.", factory.Make());

            //Repetitions
            factory = new RemoteHintFactory();

            // Repetition choices are read from RunMgr once, here; the hint does not track later
            // changes to that list.
            opt = new RemoteHintFactory.OptionInfo("RunRepetitionNames", "string");
            opt.GetAllOptions = true;
            opt.GetCurrentOptions = true;

            factory.AddProperty("RunRepetition", "mode", opt);
            factory.AddValueInfo("mode", RunMgr.I.RunUntilRepetitionOptions);

            ContextHelpMgr.I.SetControlContextHelp(this, cmbRunUntilRepetition, "The repetition mode to use for the next run.", factory.Make());

            //Email
            ContextHelpMgr.I.SetControlContextHelp(this, chkRunUntilEmail, "Controls whether or not run-related email may be sent.", RemoteHintFactory.MakeSimpleSingleProperty(ContextHelpMgr.I.RemoteAteType, "RunEmailEnabled", "boolean"));

            // The RunEmail hint documents the address and server values and has no option list.
            factory = new RemoteHintFactory();
            factory.AddProperty("RunEmail");
            factory.AddValueInfo("address", "email address");
            factory.AddValueInfo("server", "email server address");

            hint = factory.Make();

            ContextHelpMgr.I.SetControlContextHelp(this, btnConfigureEmail, "Specify properties for the run-related email.", hint);


            //Event

            factory = new RemoteHintFactory();

            opt = new RemoteHintFactory.OptionInfo("RunEventActionNames", "string");
            opt.GetAllOptions = true;
            opt.GetCurrentOptions = true;

            factory.AddProperty("RunEventAction", "action", opt);

            // "None" is added to the list returned by RunEventActionOptions before it becomes the
            // value info for the action hint.
            List<string> lstRunEventActionOptions = RunMgr.I.RunEventActionOptions;
            lstRunEventActionOptions.Add("None");
            factory.AddValueInfo("action", lstRunEventActionOptions);

            hint = factory.Make();

            // The enable checkbox and the action combo box share one hint.
            ContextHelpMgr.I.SetControlContextHelp(this, chkRunUntilEventAction, "Perform an action when the active RunEvent is detected.", hint);
            ContextHelpMgr.I.SetControlContextHelp(this, cmbRunUntilEventAction, "The action to perform when the active RunEvent is detected.", hint);

            ContextHelpMgr.I.SetControlContextHelp(this, cmbRunEvent1, "The event used when StoreMode = 'event' or RunEventAction is enabled.", RemoteHintFactory.MakeForConfigVar("RunEvent", RunMgr.I.PrimaryRunEventOptions));

            // The secondary-event combo box starts from the same config-variable hint as the
            // primary one, with two suffix lines that describe the "primary,secondary" value
            // format.
            hint = RemoteHintFactory.MakeForConfigVar("RunEvent", RunMgr.I.PrimaryRunEventOptions);
            hint.Suffix += "To set secondary events, <value> format is <primaryevent,secondaryevent>\r\n";
            hint.Suffix += "Actual primary and secondary event availability is dynamic and interdependent.\r\n";
            
            ContextHelpMgr.I.SetControlContextHelp(this, cmbRunEvent2, "The event used when StoreMode = 'event' or RunEventAction is enabled.", hint);
        }

        #endregion Context Help

        #region Event Handlers

        /// <summary>
        /// Any change reported by RunMgr refreshes the controls and marks the project dirty.
        /// </summary>
        private void mRunMgr_Changed(object sender, EventArgs e)
        {
            mUpdateFromRunMgr(true);
        }

        #endregion Event Handlers

        #region Updaters

        /// <summary>
        /// Refreshes without marking the project dirty.
        /// </summary>
        private void mUpdateFromRunMgr()
        {
            mUpdateFromRunMgr(false);
        }

        /// <summary>
        /// Copies RunMgr's current state into the run-settings controls and, when dirty is true,
        /// sets the form's Dirty flag.
        /// </summary>
        private void mUpdateFromRunMgr(bool dirty)
        {
            // Setting combo-box selections and checkboxes can raise control events. While this
            // refresh is running, any nested call returns at once, so a change RunMgr reports back
            // through mRunMgr_Changed does not start a second refresh.
            if (mUpdatingFromRunMgr == true)
                return;

            // The finally block clears the flag even if a step throws, so later refreshes are not
            // blocked.
            try
            {
                mUpdatingFromRunMgr = true;

                if (dirty == true)
                    Dirty = true;

                //Store Mode
                this.cbStoreMode.Items.Clear();
                // The store-mode list is rebuilt on every refresh, so it always shows RunMgr's
                // current AvailableStoreModes.
                cbStoreMode.BeginUpdate();
                cbStoreMode.Items.AddRange(RunMgr.I.AvailableStoreModes.ToArray());
                cbStoreMode.EndUpdate();

                // The selection is matched by the store mode's string form, so it works only if
                // that string is one of the items added above.
                this.cbStoreMode.SelectedItem = RunMgr.I.StoreMode.ToString();
                // The label shows the maximum number of extreme trials the reporter keeps, read
                // from ComplianceReporter.
                this.lblStoreModePart2.Text = "trials (up to " + ComplianceReporter.NumExtremeTrialsToStore + ")";

                // The caption reads "Run test plans" when test-plan runs are enabled and "Run
                // tests" otherwise.
                this.lblRunUntilRepetitionCaption.Text = "Run " + (TestPlanMgr.I.TestPlanRunEnabled ? "test plans" : "tests");
                this.cmbRunUntilRepetition.Items.Clear();
                this.cmbRunUntilRepetition.Items.AddRange(RunMgr.I.RunUntilRepetitionOptions.ToArray());
                this.cmbRunUntilRepetition.SelectedItem = RunMgr.I.RunEvent.RepetitionDefinition.Name;
                // The panel is emptied before the active repetition definition's configuration
                // control is added, so it holds one control: the one for the current definition.
                this.pnlRunRepetitionConfig.Controls.Clear();
                this.pnlRunRepetitionConfig.Controls.Add(RunMgr.I.RunEvent.RepetitionDefinition.ConfigurationControl);

                //Email
                this.chkRunUntilEmail.Checked = RunMgr.I.EmailEnabled;
                // The email configure button is shown only while email is enabled.
                this.btnConfigureEmail.Visible = RunMgr.I.EmailEnabled;

                //Event Actions
                this.chkRunUntilEventAction.Checked = RunMgr.I.RunEventActionEnabled;
                this.cmbRunUntilEventAction.Visible = RunMgr.I.RunEventActionEnabled;
                this.cmbRunUntilEventAction.SelectedItem = RunMgr.I.RunEventAction;

                //Events
                this.grpEvent.Visible = RunMgr.I.RunEventEnabled;
                // The event-action list is refilled and the run events are updated only when run
                // events are enabled; otherwise the event group is hidden and left as it was.
                if (RunMgr.I.RunEventEnabled)
                {
                    this.cmbRunUntilEventAction.Items.Clear();
                    this.cmbRunUntilEventAction.Items.AddRange(RunMgr.I.RunEventActionOptions.ToArray());
                    this.cmbRunUntilEventAction.SelectedItem = RunMgr.I.RunEventAction.ToString();

                    mUpdateRunEvents();
                }

                // The read-only description text is rebuilt from RunMgr each time.
                txtRunSettingsDescription.Text = RunMgr.I.GetDescription();
            }
            finally
            {
                mUpdatingFromRunMgr = false;
            }
        }

        /// <summary>
        /// Gives TestPlanMgr the device-description control and this form, then registers the
        /// test-plan checkbox and manage button with it. Both are tagged "FW" first.
        /// </summary>
        private void mSetTestPlanMgrGuiRefs()
        {
            TestPlanMgr.I.SetUpGui = mCustomDeviceDescription;
            TestPlanMgr.I.MainWindow = this;

            chkEnableTestPlanRun.Tag = "FW";
            TestPlanMgr.I.RegisterCheckBox(chkEnableTestPlanRun);
            btnManageTestPlans.Tag = "FW";
            TestPlanMgr.I.RegisterButton(btnManageTestPlans);
        }

        /// <summary>
        /// Helper for setting control indexes properly for proper merging.
        /// </summary>
        /// <param name="mnuItem"></param>
        private void mFixMergeOrder(MenuItem mnuItem)
        {
            // Items get their MergeOrder from the number of "-" separators seen so far. For items
            // Open, Save, -, Exit the orders are 0, 0, 1, 1, because the separator raises the
            // count before it is assigned.
            int i = 0;

            foreach (MenuItem m in mnuItem.MenuItems)
            {
                if (m.Text.Equals("-"))
                    i++;

                m.MergeOrder = i;

                // Each submenu is numbered by its own call starting from zero, so the counts in
                // nested menus are independent of the parent's.
                mFixMergeOrder(m);
            }
        }

        #endregion Updaters

        #region Miscellaneous

        /// <summary>
        /// Navigates both web views once so their browser components are loaded, traces the start
        /// and end, then asks Utils to reduce the process's memory footprint.
        /// </summary>
        private void mAsyncLoadWebDlls()
        {
            TestStepLib.AppDebug.Trace("Loading Web Dlls");
            mWebConnectHTML.SetReport("http://about:blank");
            mWebReport.NavigateToReport();
            TestStepLib.AppDebug.Trace("Done Loading Web Dlls");

            Utils.ReduceMemoryFootprint();
        }

        /// <summary>
        /// Results are refreshed after each test only while the form is visible.
        /// </summary>
        private void mTestManager_TestCompleted(object Sender, System.EventArgs e)
        {
            //If compliance is visible, require update
            if (Visible)
                UpdateTestResults();
        }

        /// <summary>
        /// Builds the end-of-run message in priority order: user cancellation, then the RunEvent
        /// completion message when an event is defined, then the skipped-test notice, and otherwise
        /// the all-completed text.
        /// </summary>
        private void mTestManager_TestingComplete(object Sender, System.EventArgs e)
        {
            string s = String.Empty;
            if (mTestManager.HasCancelledTests == true)
                s += "Run stopped by user.";
            else if (RunMgr.I.RunEvent.EventDefined)
                s += RunMgr.I.CompletionStatusMessage;
            else if (mTestManager.SkippedTestTracker.HasEntries == true)
                s = "One or more selected tests reported problems and did not complete.";
            else
                s = "All selected tests completed.";
            
            // With email enabled, the recipient line is appended whichever completion text was
            // chosen above.
            if(RunMgr.I.EmailEnabled)
            {
                s += "\n\nEmail sent to: " + RunMgr.I.Email.To + "\n";
            }

            // Display if given any message for app developer such as report file locations etc
            if (mAppInfo != null && mAppInfo.TestFinishMessage != string.Empty)
            {
                s += "\n\n";
                s += mAppInfo.TestFinishMessage;
            }

            
            // In debug mode each test's run time is listed, preceded by their total. For two tests
            // taking 1.5 s and 2.5 s the text is "Total Test Time: 4 sec" followed by one line per
            // test name with its seconds.
            if (AppDebug.GetDebug())
            {
                s += "\n\n";

                string strDebugTimings = "";
                Test[] tests = mTestManager.CurrentTestList;
                TimeSpan olTotal = new TimeSpan(0);
                if (tests != null)
                {
                    foreach (Test t in mTestManager.CurrentTestList)
                    {
                        TimeSpan thisOl = t.GetTestTime();
                        olTotal    += thisOl;

                        strDebugTimings += t.Header.Name + ": " + thisOl.TotalSeconds + "s\n";
                   }
                }

                s += "Total Test Time: " + olTotal.TotalSeconds + " sec\n";
                s += strDebugTimings;
            }

            // The app version and active limit-set name are stored in the shared settings before
            // the results are refreshed.
            if (mAppInfo != null)
                TestStepLib.Config.GetInstance().AppVersion = mAppInfo.InternalAppVersionString;
            TestStepLib.Settings.LimitSetName = mActiveLimitSet.Name;

            UpdateTestResults();
            // TopMost is turned on to bring the window above others, and is set back to
            // Utils.KeepApplicationOnTop after the message has been shown.
            this.TopMost = true;
            this.BringToFront();
            Utils.RaiseWindow(this.Handle);
            this.Update();

            // A cancelled run shows no message and gives no beep. The beep is also skipped when
            // the application runs remotely.
            if (!mTestManager.HasCancelledTests)
            {
                if (AgtAppUtilClass.RemoteAppUtils.IsRemote == false)
                    Utils.AttentionBeep();

                UserMsg.Tell(s, UserMsg.EMsgType.Informational);
            }

            this.TopMost = Utils.KeepApplicationOnTop;
        }

        /// <summary>
        /// Creates the most-recently-used manager for the Recent Projects menu, with this form as
        /// its client and a key path that includes the application's long name. The starting
        /// directory is the default documents directory.
        /// </summary>
        private void mSetupMRU()
        {
            mMRUManager = new MRUManager();
            mMRUManager.Initialize(this, mnuRecentProjects, "Software\\ExampleVendor\\AutomatedTestEngine\\" + TestStepLib.Settings.GetInstance().LongAppName);
            mMRUManager.CurrentDir = TestStepLib.Settings.GetInstance().DefaultDocumentsDir;
        }

        /// <summary>
        /// Common method for querying user if they would like to save before proceeding with project load/new
        /// </summary>
        /// <returns></returns>
        private DialogResult QuerySaveChanges()
        {
            // Returns No without asking when nothing is dirty. Otherwise Yes saves the project
            // before returning, and the caller treats Cancel as abandoning the action.
            DialogResult reply = DialogResult.No;

            if (Dirty)
            {
                // An empty user project name falls back to the device name for the prompt text.
                string projectName = TestStepLib.Settings.GetInstance().UserProjectName == "" ? TestStepLib.Settings.GetInstance().DeviceName : TestStepLib.Settings.GetInstance().UserProjectName;
                reply = UserMsg.Ask(this,
                                    "The project \"" + projectName + "\" has changes.\nDo you want to save the changes?",
                                    "Save Changes?",
                                    MessageBoxButtons.YesNoCancel,
                                    MessageBoxDefaultButton.Button1);
                if (reply == DialogResult.Yes) 
                {
                    SaveUserProject();
                }
            }
            return reply;
        }

        /// <summary>
        /// Querys user if a project state change will require existing result deletion
        /// </summary>
        /// <returns></returns>
        private DialogResult QueryChangeRequiresResultDeletion()
        {
            // Always asks the user, Yes or No only, and leaves any deletion to the caller.
            DialogResult reply;
            string projectName = TestStepLib.Settings.GetInstance().UserProjectName == "" ? TestStepLib.Settings.GetInstance().DeviceName : TestStepLib.Settings.GetInstance().UserProjectName;
            reply = UserMsg.Ask(this,
                                "The project \"" + projectName + "\" contains results.\nIf you continue these results will be deleted.  Are you sure you want to continue?",
                                "Continue and Delete Results?",
                                MessageBoxButtons.YesNo,
                                MessageBoxDefaultButton.Button1);

            return reply;
        }

        private void TestHarness_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Starts as OK so the form closes when no prompt is shown. Only a Cancel reply stops
            // the close.
            DialogResult result = DialogResult.OK;
            // With changes pending, the Yes/No/Cancel save prompt is used. With no changes, a
            // plain exit confirmation is shown, and only when running locally and not generating
            // docs. That prompt defaults to the Cancel button.
            if (mCheckForAppChangesOnClosing)
            {
                if (Dirty)
                    result = QuerySaveChanges();
                else
                {
                    //No pending are changes... prompt for exit
                    if(AgtAppUtilClass.RemoteAppUtils.IsRemote == false && mGenerateDocsOnly==false)
                        result = UserMsg.Ask(this,
                                              STR_PROMPT_EXIT_APP, 
                                             "Exit?",
                                            MessageBoxButtons.OKCancel,
                                            MessageBoxDefaultButton.Button2);       
                }
            }
            if (result == DialogResult.Cancel)
            {
                e.Cancel = true;
                return;
            }

            //Finally clear indicator if flagged
            ProjectManager.ClearUnsavedResultsIndicator();

            //Inform any external tools (like scpi recorders) that we are actually shutting down
            EventHandler<RemoteAteEventArgs> eh = AgtAppUtilClass.RemoteAppUtils.AppClosingEventHandlers;

            if (eh != null)
            {
                // Exceptions from closing handlers are ignored so that the form still closes.
                try
                {
                    eh(this, new RemoteAteEventArgs());
                }
                catch(Exception)
                {
                    //Usually Non-Existant, quietly continue
                }
            }
        }

        #endregion Miscellaneous

        #region Custom Menu Handlers

        private void btnEditSteps_Click(object sender, System.EventArgs e)
        {
            // Without an active test, a warning is shown and the method returns. Both paths call
            // AssertLocal before showing a message box.
            if (mActiveTest == null)
            {
                AgtAppUtilClass.RemoteAppUtils.AssertLocal();
                UserMsg.Tell("You must select a test first!\n", UserMsg.EMsgType.Warning);
                return;
            }

            AgtAppUtilClass.RemoteAppUtils.AssertLocal();
            UserMsg.Tell("Not implemented", UserMsg.EMsgType.Informational);
        }

        private void SyncSettings()
        {
        }

        // File menu
        private void mnuFileExit_Click(object sender, System.EventArgs e)
        {
            // Close raises the Closing event, so exiting from the menu goes through the same save
            // and exit prompts as closing the window.
            Close();
        }

         
        // Help menu
        private void mnuHelpAbout_Click(object sender, System.EventArgs e)
        {
           // The About dialog gets the app info and is shown modally over this form.
           About frmAbout = new About(mAppInfo);
           frmAbout.ShowDialog(this);
        }

        private void mnuHelpOtherApps_Click(object sender, System.EventArgs e)
        {
            // Any exception from launching the home page is ignored, so a failed launch leaves the
            // application running.
            try
            {
                Utils.Launch(mAppInfo.HomePageUrl, "", false, true);
            }
            catch (Exception)
            {
            }
        }

        #endregion Custom Menu Handlers

        #region Project File Save & Open Methods

        private void SaveXML()
        {
            throw new Exception("not implemented");
        }

        // Log XML Save Methods
        private void mnuSaveXMLAs_Click(object sender, System.EventArgs e)
        {
            SaveXML();
        }

        // Log XML Open Methods
        private void mnuFileOpenXML_Click(object sender, System.EventArgs e)
        {
            throw new Exception("not implemented");
        }      

        #endregion Project File Save & Open Methods

        #region Result Clearing
        private void mClearReport()
        {
            // Clearing from the menu always asks first.
            mClearReport(true);
        }

        /// <summary>
        /// With Prompt false, results are deleted without asking. With Prompt true, only an
        /// explicit Yes deletes, and the default button is No.
        /// </summary>
        private void mClearReport(bool Prompt)
        {
            bool delete = true;

            if (Prompt)
            {
                if (UserMsg.Ask(this, "Are you sure you want to delete ALL results for ALL tests?", "Delete All Results?", 
                                    MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    delete = false;
            }

            if (delete)
            {
                // After clearing, the scratch-pad project is saved with UPDATING_PROJECT, the
                // trial-details tab selection is removed, and the results view is refreshed, so
                // the saved project and the display both show the empty report.
                mComplianceReport.ClearResults();
                this.SaveScratchPadProject(TestHarness.UPDATING_PROJECT);
                tabTrialDetails.SelectedTab = null;
                this.UpdateTestResults();

            }
        }
        #endregion Result Clearing

        #region Tree Viewer

        #region Event Handling

        private void UpdateToolbar()
        {
            // Running from the toolbar needs a selected tree node.
            btnRunTests.Enabled = (tvctlTests.SelectedNode != null);
        }

        private void tvctlTests_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            UpdateToolbar();
        }

        #endregion Even Handling

        #region Context Menu

        /// <summary>
        /// Enables or disables menu items from the tree selection, the compliance report and the
        /// results list, then syncs the debug checkmarks and the manual viewer item.
        /// </summary>
        private void UpdateContextMenus()
        {
            bool hasTestSelection = (tvctlTests.SelectedNode != null);
            // hasTests is true only for a leaf node, meaning a selected node with no children.
            bool hasTests = tvctlTests.SelectedNode != null && tvctlTests.SelectedNode.Nodes.Count == 0;

            bool hasTestResults = mComplianceReport.ReportedTests.Count > 0;
            bool hasSelectedTestResults = mTestViewer.SelectedNodeHasSomeResults();
            bool hasSelectedContainerResult = mTestViewer.SelectedNodeHasAllResults();

            mnuRetest.Enabled = hasSelectedTestResults;
            mnuViewSelectedResult.Enabled = (hasTests && hasSelectedTestResults);

            mnuClearResults.Enabled = hasSelectedTestResults;
            mnuClearAll.Enabled = hasTestResults;
            mnuRunTestNTimes.Enabled = hasTests;
            // Running the selection is disabled when every test under the selected node already
            // has a result.
            mnuRunSelectedTests.Enabled = hasTestSelection && !hasSelectedContainerResult;

            // Selecting the branch only and running the branch both require just a selection.
            mnuSelectBranchOnly.Enabled = mnuRunBranch.Enabled = hasTestSelection;

            bool hasResults = lstResults.Items.Count > 0;
            bool isResultSelected = lstResults.SelectedItems != null && lstResults.SelectedItems.Count > 0;
            // Deleting a single trial requires exactly one selected result row.
            bool isSingleResultSelected = lstResults.SelectedItems.Count == 1;

            mnuViewHTMLReport.Enabled = hasResults;
            mnuDeleteAll.Enabled = hasResults;

            mnuDeleteResult.Enabled = isResultSelected;
            mnuDeleteTrial.Enabled = isSingleResultSelected;

            //Debug Menu
            mnuStopBeforeEachStep.Checked = AppDebug.SingleStep;
            mnuScopePresent.Checked = AppDebug.ScopePresent;
            mnuDebugKeepAppOnTop.Checked = AppDebug.KeepOnTop;

            // The manual item is shown only when app info gives a non-empty PDF path. Its caption
            // uses the app's manual name when one is set, and otherwise "Test Procedure (pdf)".
            mnuViewTestProcedure.Visible = mAppInfo != null && mAppInfo.PdfUserManual != null && mAppInfo.PdfUserManual != string.Empty;
            string strViewerTitle = "Test Procedure (pdf)";
            if (mAppInfo!=null && mAppInfo.PdfUserManualName!=null)
                strViewerTitle = mAppInfo.PdfUserManualName;
            mnuViewTestProcedure.Text = "View " + strViewerTitle + "...";

       }

        #endregion Context Menu

        #endregion Tree Viewer

        /// <summary>
        /// Compares Value with the two thresholds. With WarnPercent 20 and CriticalPercent 10, a
        /// value of 25 returns White and sets Valid to false, 15 returns Yellow, and 5 returns Red.
        /// Valid is only ever set to false, so otherwise the caller's value is kept.
        /// </summary>
        private System.Drawing.Color GetMarginColor(double Value, double WarnPercent, double CriticalPercent, ref bool Valid)
        {
            if (Value >= WarnPercent)
            {
                Valid = false;
                
                return System.Drawing.Color.White;
            }
            else if (Value >= CriticalPercent)
                return System.Drawing.Color.Yellow;
            else
                return System.Drawing.Color.Red;
        }

        #region Thread Safe Helper Methods
        private void ShowResultsList()
        {
            // On the UI thread the list is shown directly. From another thread the work is
            // marshalled with Invoke, which waits until the UI thread has run it.
            if (!this.InvokeRequired)
                inUI_ShowResultsList();
            else
            {
                AteDelegate.VoidVoid doit = new AteDelegate.VoidVoid(inUI_ShowResultsList);

                this.Invoke(doit);
            }
        }

        private void UpdateTreeNodes()
        {
            // Passes the tree refresh on to the test viewer.
            mTestViewer.UpdateTreeNodes();
        }

        #endregion Thread Safe Helper Methods

        private void tabConfigureTest_Click(object sender, System.EventArgs e)
        {
        }

        #region ResultsPane

        private void lstResults_DoubleClick(object sender, System.EventArgs e)
        {
            // Double-clicking a result opens its HTML view.
            ViewSelectedHTML();
        }

        private void lstResults_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
        }

#endregion ReusltsPane

    }
}
