/*
 * Handles the start-up side of the main test form: it turns name=value command-line arguments into
 * ExeParameters, reacts to setting changes, keeps test availability in the test tree in step with
 * configuration, forwards test results into the compliance report, and runs the long Load
 * sequence. The setting handlers read the mLoadingProject and mReloadingAppDef flags to skip
 * prompts and availability refreshes while a project or app definition is loading. Load sets up
 * shared singletons such as Config, ProjectManager, UserMsg, RunMgr and remoting in a fixed order.
 * It can close the form early, and it ends by starting a timer that turns dirty tracking back on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.IO;
using AgtAppUtilClass;
using TestStepLib;
using TestStepLib.Objects;
using TestStepLib.Customizations;
using TestStepLib.Steps;
using ZenriVio.Events;
using System.Runtime.InteropServices;
using ZenriVio.Framework;
using Agilent.Velmevio.AppFW.Basics;
using Agilent.Velmevio.AppFW.Remote.ContextHelp;
using ZenriVio.Remote;

namespace ZenriVio
{
	public partial class TestHarness : Form, IMRUClient, IFrameworkExtension, IAnalysis, ITests
	{
		/// <summary>
		/// Builds an ExeParameters from arguments of the form name=value. Each argument must split
		/// on '=' into exactly two parts, so an argument with no '=' or with a value that itself
		/// contains '=' throws ArgumentException. Names that are not recognised are ignored without
		/// error. A repeated name overwrites the earlier value, because arguments are applied in
		/// order.
		/// </summary>
		private ExeParameters ParseArgs(string [] args)
		{
			ExeParameters ret = new ExeParameters();
			
			foreach (string arg in args)
			{
                string[] splitArg = arg.Split('=');
                if (splitArg.Length != 2)
                {
                    throw new ArgumentException("Invalid argument passed to AutomatedTestEngine.exe: " + arg + "\n\nExpected: parameter=value");
                }

                // The name is lower-cased; the value keeps its case (paths are case-sensitive on
                // some file systems) except the profile name, which is compared in lower case.
                string parameter = splitArg[0].Trim().ToLower();
                string inputString = splitArg[1].Trim();

                if (parameter == "addr") // Visa address
                {
                    // Both addr and ip write ScopeAddress, so whichever of them comes later on the
                    // command line wins.
                    ret.ScopeAddress = inputString;
                }
                else if (parameter == "ip")  // Short-hand LAN Ip address
                {
                    // A value already in bracketed form is used as a full address; otherwise it is
                    // wrapped, so ip=host1 becomes lan[host1]:inst0.
                    if (inputString.Contains("[") && inputString.Contains("]"))
                    {
                        ret.ScopeAddress = inputString;
                    }
                    else
                    {
                        ret.ScopeAddress = "lan[" + inputString + "]:inst0";
                    }
                }
                else if (parameter == "app") // App xml file path
                {
                    ret.AppPath = inputString;
                }
                else if (parameter == "sl") // support layer name
                {
                    ret.SupportPath = inputString;
                }
                else if(parameter == "profile") // Overrides the scope-provided hw profile with one provided with name value
                {
                     ret.HardwareProfile = inputString.ToLower();
                }
                else if(parameter.ToLower() == "docs") // Generates documentation, then closes
                {
                    ret.GenerateDocsOnly = inputString;
                }
                else if (parameter.ToLower() == "noscope") // Runs as if not scope was attached
                {
                    ret.NoScope = inputString;
                }
                else if (parameter.ToLower() == "ignorecrash") // Won't prompt user about previous crash
                {
                    // Only the presence of ignorecrash matters and its value is never read, but it
                    // still needs an '=' to pass the split check above.
                    ret.IgnorePreviousCrash = true;
                }
			}
			
			return ret;
		}

		public AppInfo AppInfo
		{
			get { return mAppInfo; }
		}

		/// <summary>
		/// Builds and shows an informational message explaining why attemptedSetting was refused.
		/// Each setting is shown by its user-config label when UserConfigs knows it, or else by its
		/// user-facing name. The value is shown as its combo text when one exists, or else as the
		/// raw value. It only informs; the caller is the one that sets e.Cancel.
		/// </summary>
		void mPromptVariableExclusionSet(string attemptedSetting, string attemptedValue, MutualExclusionVarSet ExclusionSet, 
										 string conflictingSetting)
		{
            string attemptedSettingUserName = Settings.GetInstance().UserSettingName(attemptedSetting);
            OneOfNCombo attemptedSettingConfig = UserConfigs.GetConfig(attemptedSettingUserName);
            string attemptedSettingLabel = attemptedSettingConfig == null ? attemptedSettingUserName 
                                                                          : attemptedSettingConfig.LabelString;

            string attemptedSettingValue = attemptedValue;
            if (attemptedSettingConfig != null)
            {
                string attemptedSettingComboTextValue = attemptedSettingConfig.GetComboText(attemptedValue);
                if (!string.IsNullOrEmpty(attemptedSettingComboTextValue))
                {
                    attemptedSettingValue = attemptedSettingComboTextValue;
                }
            }

            string conflictingSettingUserName = Settings.GetInstance().UserSettingName(conflictingSetting);
            OneOfNCombo conflictingSettingConfig = UserConfigs.GetConfig(conflictingSettingUserName);
            string conflictingSettingLabel = conflictingSettingConfig == null ? conflictingSettingUserName
                                                                              : conflictingSettingConfig.LabelString;
			
			// The 'something other than' clause reuses attemptedSettingValue because the
			// conflicting setting already holds that same value.
			string message = "\"" + attemptedSettingLabel + "\" cannot be set to \"" + attemptedSettingValue + "\" right now.\n\n" +
				"In order to set \"" + attemptedSettingLabel + "\" to \"" + attemptedSettingValue + "\",\n" +
				"you must first set \"" + conflictingSettingLabel + "\" to something other than \"" + attemptedSettingValue + "\".\n\n" + 
				"Note that the each of the following configuration parameters must have its own unique value:\n";

            string label;
            OneOfNCombo config;
            // Members of the set are looked up by their raw names, without going through
            // UserSettingName, and the raw name is shown when no config exists.
            foreach (string s in ExclusionSet.VarNames)
			{
                label = s;
                config = UserConfigs.GetConfig(s);
                if (config != null)
                {
                    label = config.LabelString; 
                }
				message += "   " + label + "\n";
			}
			
			UserMsg.Tell(this, message, "Conflicting Variable", UserMsg.EMsgType.Informational);
		}

		/// <summary>
		/// Asks before a setting that invalidates results is changed, but only when the report
		/// already holds results; with none, the change goes ahead without a prompt. OK clears all
		/// results and sets CurrentConnnection to "UNKNOWN". Cancel sets e.Cancel, so the setting
		/// keeps its old value.
		/// </summary>
		void mPromptResetProject(SpecialVarActions Var, Settings.SettingChangingEventArgs e)
		{
			// if the user is changing a setting that requires a reset of the project
			if (mComplianceReport.ReportedTests.Count > 0)
			{
				string message = Var.Message;

				// For example, 3 results give 'all 3 existing test results', while a count of 1
				// gives '1 existing test result'.
				string howManyResults = "all " + mComplianceReport.ReportedTests.Count + " existing test results";
				if (mComplianceReport.ReportedTests.Count == 1)
					howManyResults = "1 existing test result";

				message += "\nIf you change this setting, " + howManyResults + " will be deleted.  Press OK to continue " +
					"and delete existing test results.  Press cancel to cancel this action";

				RemoteAppUtils.AssertLocal();
				DialogResult response = UserMsg.Ask(this, message, "Existing Results Will Be Deleted?",
					MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button2);

				if (response == DialogResult.OK)
				{
					mComplianceReport.ClearResults();
					Settings.GetInstance().CurrentConnnection = "UNKNOWN";
				}
				else
					e.Cancel = true;
			}
		}

		/// <summary>
		/// Runs before a setting is committed and can veto it through e.Cancel. Setting names may
		/// carry a '_cfg_' prefix. keyname holds the name without that prefix, while the exclusion
		/// sets are compared against the full e.Setting.
		/// </summary>
		void TestHarness_SettingChanging(object sender, TestStepLib.Settings.SettingChangingEventArgs e)
		{
			string keyname = e.Setting;
			if (keyname.StartsWith("_cfg_"))
			{
				// For example, '_cfg_Mode' becomes 'Mode' once the 5 prefix characters are
				// removed.
				keyname = keyname.Substring(5);
			}


			// ignore mutually exclusive variable sets if we're loading a project
			if (!mLoadingProject && mMutualExclusionVarSets != null)
			{
				// The first set that finds a conflict cancels the change and ends this loop, so at
				// most one conflict message is shown for each attempted change.
				foreach (MutualExclusionVarSet VarSet in mMutualExclusionVarSets)
				{
					bool settingIsInExclusionSet = false;
					bool exclusionSetHasConflict = false;
					string conflictingSetting = "";

					Settings s = Settings.GetInstance();

					// see if the user is trying to change one of the mutually exclusive settings
					if (VarSet.VarNames != null)
					{
						foreach (string mutualSetting in VarSet.VarNames)
						{
							if (mutualSetting.Equals(e.Setting))
							{
								settingIsInExclusionSet = true;
								break;
							}
						}
					}

					// if the user is trying to change a mutually exclusive setting
					if (settingIsInExclusionSet)
					{
						foreach (string mutualSetting in VarSet.VarNames)
						{
							// if another setting in the exclusion set has this value
							if (mutualSetting != e.Setting && e.NewValue.Equals(s.GetSetting(mutualSetting)))
							{
								exclusionSetHasConflict = true;
								conflictingSetting = mutualSetting;
								break;
							}
						}
					}

					// this value cannot be set because another setting in the exclusion set has this value
					if (exclusionSetHasConflict)
					{
						mPromptVariableExclusionSet(e.Setting, e.NewValue, VarSet, conflictingSetting);

						e.Cancel = true;
						break;
					}
				}
			}

			// do special variable actions
			if (!mLoadingProject && mSpecialVarActions != null)
			{
				foreach (SpecialVarActions Var in mSpecialVarActions)
				{
					// Either the stripped or the full name may match, so a special action listed
					// without the '_cfg_' prefix still fires for the prefixed setting.
					if (keyname == Var.VarName || Var.VarName == e.Setting)
					{
						switch (Var.Action)
						{
							case SpecialVarActions.ActionType.ResetProject:
								mPromptResetProject(Var, e);
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the connectivity and run-test displays when the connection changes; the event
		/// arguments are not used.
		/// </summary>
		void TestHarness_ConnectionChanged(object sender, TestStepLib.Settings.SettingChangingEventArgs e)
		{
			mUpdateConnectivityInfo();
			mUpdateRunTestInfo();
		}

		/// <summary>
		/// Runs after a setting is committed. A change to a '_cfg_' user configuration re-evaluates
		/// which tests are available, except while an app definition or project is loading. A
		/// change to the user debug mode setting is re-read from Settings and parsed with
		/// bool.Parse, so the stored value must be "true" or "false" in any case.
		/// </summary>
		void TestHarness_SettingChanged(object sender, TestStepLib.Settings.SettingChangingEventArgs e)
		{
			bool isUserConfig = false;
			if (e.Setting.StartsWith("_cfg_"))
			{
				isUserConfig = true;
			}

			if (!mReloadingAppDef && !mLoadingProject)
			{
				if (isUserConfig)
				{
					mUpdateTestAvailability();
				}
			}

			if (e.Setting == UserDebugModeSetting)
			{
				mAppEventConnector.UserDebugModeChanged(bool.Parse(TestStepLib.Settings.GetInstance().GetSetting(UserDebugModeSetting)));
			}
		}

		/// <summary>
		/// This UI-thread entry point always passes Prompt=true, so refreshes driven by setting
		/// changes may show the 'Tests Disabled' message.
		/// </summary>
		private void inUI_mUpdateTestAvailability()
		{
			mUpdateTestAvailability(true);
		}

		/// <summary>
		/// When called from another thread, the refresh is moved onto the UI thread with a blocking
		/// Invoke, because the test viewer controls are changed there.
		/// </summary>
		private void mUpdateTestAvailability()
		{
			if (!InvokeRequired)
			{
				inUI_mUpdateTestAvailability();
				return;
			}

			Invoke(new Agilent.Velmevio.AppFW.Basics.AteDelegate.VoidVoid(inUI_mUpdateTestAvailability));
		}

		/// <summary>
		/// Splits the test list by Available and hands the unavailable tests to
		/// RemoveUnavailableTests. It then re-marks the tests that were unavailable on the previous
		/// call, so any that have become available again are shown as such. mOldUnavailable carries
		/// that list from one call to the next. Nothing happens when mTestList is null.
		/// </summary>
		private void mUpdateTestAvailability(bool Prompt)
		{
			List<Test> Unavailable = new List<Test>();
			List<Test> Regular = new List<Test>();

			if (mTestList != null)
			{
				foreach (Test test in mTestList.Tests)
				{
					if (test.Available == false)
					{
						Unavailable.Add(test);
					}
					else
					{
						Regular.Add(test);
					}
				}
				RemoveUnavailableTests(Unavailable, Prompt);

				// update all the tests that were unavailable with their new states
				if (null != mOldUnavailable)
				{
					// The re-marking runs inside the viewer's UsingLongUpdate scope, which is
					// disposed when the block ends.
					using (mTestViewer.UsingLongUpdate)
					{
						foreach (Test test in mOldUnavailable)
						{
							mTestViewer.MarkAvailable(test, test.Available, false);
						}
					}
				}
				// The list is saved after the re-marking, so the next call re-marks exactly the
				// tests flagged on this call.
				mOldUnavailable = Unavailable;

				// mark tests as unavailable
				mTestViewer.UpdateUnavailableTags(Unavailable);
			}
		}

		/// <summary>
		/// Marks each unavailable test in the viewer, but lists in the message only those whose
		/// Header ID is currently checked in the tree. The message is shown only when Prompt is
		/// true and at least one checked test was listed, so unchecked tests that become
		/// unavailable change state without a prompt.
		/// </summary>
		private void RemoveUnavailableTests(List<Test> Unavailable, bool Prompt)
		{
			// only complain if the test that is unavailable is checked
			List<int> checkedTestIds = mTestViewer.GetCheckedTestList();
			List<Test> tests = new List<Test>();

			foreach (Test t in Unavailable)
			{
				tests.Add(t);
			}

			string message = "The following test" + (tests.Count > 0 ? "s" : "") + " cannot be checked:\n\n";
			int numTests = 0;

			foreach (Test t in tests)
			{
				// only display the message if the test that's unavailable is checked in the tree
				if (checkedTestIds.Contains(t.Header.ID))
				{
					numTests++;
					message += "Test: " + t.Header.Name + "\n   Reason: " + t.Header.DisableReason + "\n";
				}

				// Passes true as the last argument here, while the re-marking in
				// mUpdateTestAvailability passes false.
				mTestViewer.MarkAvailable(t, t.Available, true);
			}

			if (Prompt && numTests > 0)
			{
				RemoteAppUtils.AssertLocal();
				UserMsg.Tell(this, message, "Tests Disabled", UserMsg.EMsgType.Informational);
			}
		}

		/// <summary>
		/// A shared handler that only marks the project as changed.
		/// </summary>
		private void Something_Changed(object sender, EventArgs e)
		{
			Changed();
		}

		/// <summary>
		/// Stores the step's image in the compliance report, with its caption and circled red
		/// points, and then marks the project changed.
		/// </summary>
		private void Test_ReportNewImage(object sender, TestStep.ReportImageArgs e)
		{
			mComplianceReport.ReportImage(e.compliancestep, e.test, e.compliancestep.ImageCaption, e.CircleRedPoints);
			Changed();
		}

		/// <summary>
		/// The result is always added to the report and the project marked changed. The result list
		/// and the selection are refreshed only while the form is visible, so a hidden form still
		/// records results.
		/// </summary>
		private void Test_NewResult(object sender, TestStep.ReportResultArgs e)
		{
			mComplianceReport.AddItem(e.compliancestep, e.test, e.result, e.AppendTrialResults);
    	    Changed();
    	    
    	    if(Visible) 
    	    {
        	    UpdateTestResults();
        	    SelectResult(e.test);
    	    }
		}

		private void Test_ResultChanged(object sender, ComplianceReporter.ResultEventArgs e)
		{
			Changed();

    	    // Unlike Test_NewResult, this also refreshes the buttons after the result list.
    	    if(Visible) 
    	    {
    		    UpdateTestResults();
    		    UpdateButtons();
    		    SelectResult(e.test);
    	    }
		}

		private void StartFloaticon()
		{
		}

        // ROT13 encode/decode
        private string EncRot13(string Input)
        {
            string ret = "";

            for (int ix = 0; ix < Input.Length; ix++)
            {
                // Letters in the second half of each alphabet move back 13 and those in the first
                // half move forward 13. So 'N' (78) becomes 'A' (65) and 'a' (97) becomes 'n'
                // (110). Digits, spaces and non-ASCII letters pass through unchanged, and applying
                // the method twice returns the input.
                if ((Input[ix] >= 'n' && Input[ix] <= 'z') || (Input[ix] >= 'N' && Input[ix] <= 'Z'))
                {
                    ret += (char)((int)Input[ix] - 13);
                }
                else if ((Input[ix] >= 'a' && Input[ix] <= 'm') || (Input[ix] >= 'A' && Input[ix] <= 'M'))
                {
                    ret += (char)((int)Input[ix] + 13);
                }
                else
                {
                    ret += Input[ix];
                }
            }

            return ret;
        }

        /// <summary>
        /// The form's Load handler, which runs the start-up sequence. When only documentation is
        /// being generated, it clears Dirty and the scope-change check so that closing raises no
        /// prompts, and it returns before any other setup. The log directory and UserMsg are set up
        /// before the first prompt or log write. Remoting starts only after the instrument-option
        /// check passes. The project is restored or created before RunMgr is configured.
        /// </summary>
        private void TestHarness_Load(object sender, EventArgs e)
		{
			if (mGenerateDocsOnly)
			{
				this.Dirty = false;
				this.mCheckForScopeChangesOnClosing = false;
				this.Close();
				return;
			}
			AgtAppUtilClass.Utils.MainGui = this;

			mFloaticon = new Floaticon(this);
			mFloaticon.Size = new Size(60, 40);

			// Raises the priority of the UI thread, which runs this handler, and the priority
			// stays raised after Load returns.
			Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
			
			// Holding Shift while the form loads turns on debug mode, which makes the reload-XML
			// button below visible.
			if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
				AppDebug.SetDebug(true);
				
			if (mAppInfo != null) 
			{
				this.Text = mAppInfo.LongAppName;

                // For user-defined apps, the short name becomes the base title and the limits menu
                // item is renamed.
                if (AgtAppUtilClass.Utils.UserDefinedApp)
                {
                    mBaseTitle = mAppInfo.ShortAppName;
                    menuComplianceLimits.Text = "Pass/Fail limits";
                }

				Config.GetInstance().LongAppName = mAppInfo.LongAppName;
				Config.GetInstance().AppVersion = mAppInfo.InternalAppVersionString;
				Config.GetInstance().ModelNumber = "Not Yet Determined";
				Config.GetInstance().SerialNumber = "Not Yet Determined";
				Config.GetInstance().InfiniiumSWVersion = "Not Yet Determined";

                // The identification query is sent only when NoScope is off and the hardware
                // profile uses SCPI on the local host; otherwise the placeholder values above are
                // left as set here.
                if (!InternalSettingsMgr.I.NoScope 
                    && AgtAppUtilClass.Utils.HostHardwareProfile.UseScpiInterface
                    && AgtAppUtilClass.Utils.HostHardwareProfile.SupportsLocalHost)
                {
                    VerifyingConfiguration.SetScopeInfoConfigs(IOManager.I.Scope.Query("*IDN?"));
                }
            }
			ProjectManager.Instance.AppInfo = mAppInfo;
			ProjectManager.Instance.ComplianceReporter = mComplianceReport;

			if (AppDebug.GetDebug())
			{
				btnReloadXML.Visible = true;
			}
			
			lstResults.ShowItemToolTips = true;
			lstResultDetails.ShowItemToolTips = true;
			
			//make sure user can view full row so that columns can be added without rubbing
			lstResults.FullRowSelect = true;
			lstResultDetails.FullRowSelect = true;
			lstTrialSummaryDetails.FullRowSelect = true;
			lstTrialSummaryDetails.ShowItemToolTips = true;

			mResultDetailsTip = new ToolTip();
			mResultsTip = new ToolTip();
			
			mResultDetailsTip.AutomaticDelay = 200;
			mResultDetailsTip.InitialDelay = 200;
			mResultDetailsTip.AutoPopDelay = 60000;  //show tooltip for a max time
			mResultsTip.AutomaticDelay = 200;
			mResultsTip.AutoPopDelay = 60000;  //show tooltip for a max time
			
			mColumnSorter = new ListViewColumnSorter();
			lstResults.ListViewItemSorter = mColumnSorter;
			
			ProjectManager.Initialize();

			// The log directory is created first because UserMsg is given that directory on the
			// next line; CreateDirectory does nothing if the directory already exists.
			Directory.CreateDirectory(Settings.GetInstance().ApplicationDataLogDir);
			UserMsg.Initialize(mAppInfo.ShortAppName, Settings.GetInstance().ProgramFilesDir, Settings.GetInstance().ApplicationDataLogDir, this);
            UserMsg.WriteToLog("Starting app");
				
            // Add any auto-responses here..be sure to add resource to this class.
            UserMsg.RegisterAutoResponse(STR_RESTORE_PREVIOUS_SESSION, DialogResult.Yes);
            UserMsg.RegisterAutoResponse(STR_PROMPT_EXIT_APP, DialogResult.OK);

			UserMsg.ReportInternalSettings();

			// now create the floaticon
			StartFloaticon();
			
			SyncSettings();

			UpdateReportButtons();
			UpdateTreeNodes();
			UpdateButtons();

			mErrorProvider.ContainerControl = this;
			SelectTab(tabSetupEnvironment);
			Update();

			mSaveRatios();
			
			mSetupMRU();
			
            if (TestStepLib.TestPlan.TestPlanMgr.I.CapabilityEnabled)
            {
                mSetTestPlanMgrGuiRefs();
            }

            // skip validating scope options for user defined case
			if (AgtAppUtilClass.Utils.HostHardwareProfile.UseScpiInterface 
                && AgtAppUtilClass.Utils.HostHardwareProfile.SupportsLocalHost)
			{
				// If the option check fails or the user declines demo mode, the form closes and
				// returns here. The rest of setup, including remoting and project creation, is
				// then skipped.
				bool exitApp = (!mVerifyScopeHasRequiredOptions());
                if (exitApp)
                {
                    UserMsg.Tell("The application will now close", UserMsg.EMsgType.Warning);
                    this.Close();

                    return;
                }
			}

			UserPrefs.Initialize(Settings.GetInstance().ApplicationDataDir);
			
			// start remoting so that external objects can interface with the test harness
			RemoteAte.TestHarness = this;
			RemoteMgr.I.InitializeRemoting();
			mAddToRemoteInterface();
			
			mAppEventConnector.SupportLayerLoaded();  // defined in App.xml
			
			// if we have crashed or closed improperly and there are saved results
			// then restore the project for the user.
			bool loadedProject = false;
			// A restore is offered only when unsaved results exist and ignorecrash was not given.
			// Accepting loads Project.proj from the project directory and marks it changed, so the
			// restored data still counts as unsaved.
			if (ProjectManager.UnsavedResultsExist && !mIgnorePreviousCrash)
			{
				DialogResult result = UserMsg.Ask(STR_RESTORE_PREVIOUS_SESSION, "Restore data?", MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1);
				if (result == DialogResult.Yes)
				{
					LoadProject( System.IO.Path.Combine(Settings.GetInstance().ProjectDir, "Project.proj") );
					loadedProject = true;
					Changed();
				}
				else
				{
					// Declining the restore starts a fresh project instead.
					CreateNewProject();
				}
			}
			else
			{
				// no prev. unsaved results, so just create a new empty project
				CreateNewProject();
			}

			Utils.ReduceMemoryFootprint();
			
            // mAsyncLoadWebDlls runs on its own thread, so Load carries on without waiting for it.
            Thread x = new Thread(new ThreadStart(mAsyncLoadWebDlls));
            x.Start();
            
            if( InternalSettingsMgr.I.PrintAllConfigInfo == true)
            	mCreateConfigDoc(Settings.GetInstance().ApplicationDataDir, false); //create full path to current directory for config doc, config doc will have hardcoded name, 
            																	//need application data dir to satisfy the access privileges
            if (InternalSettingsMgr.I.GenerateRemoteInfoDocs == true)
            	mCreateUserDocumentation(Settings.GetInstance().ApplicationDataDir); //create full path to current directory for config doc, config doc will have hardcoded name,
            																	//need application data dir to satisfy the access privileges
            mnuTools.Visible = UserDefinedLimitsEnabled;

            // The handler is subscribed before ConfigureProviders and Reset, so model changes
            // raised by those calls reach mRunMgr_Changed. Reset is called only when no project
            // was restored.
            RunMgr.I.ModelChanged += new EventHandler(mRunMgr_Changed);
            RunMgr.I.ConfigureProviders();
            if (!loadedProject)
                RunMgr.I.Reset();

            // Without test-plan capability, the bottom run panel fills the area that it would
            // otherwise share with the top panel.
            if (TestStepLib.TestPlan.TestPlanMgr.I.CapabilityEnabled)
			{
                this.pnlRunTestsRightTop.Visible = true;
			}
			else
			{
				pnlRunTestsRightBottom.Dock = DockStyle.Fill;
			}

            // should we show the taskflow pane control
            if (!mAppInfo.ShowTaskFlowPane)
            {
                this.panelTaskFlow.Visible = this.panelMinimizedTaskFlow.Visible = mnuViewTaskFlow.Visible = false;
            }

            // should we show the advanced run control
            if (!mAppInfo.ShowAdvancedRunControl)
            {
                this.grpStoreMode.Hide();
                this.grpRunUntil.Hide();
            }

            // only show "Connect to running Infiniium" if we might have an instrument
            mnuFileConnectToScope.Visible = !AgtAppUtilClass.Utils.HostHardwareProfile.SupportsLocalHost;

            // make sure help menu displays appropriate title
            if (String.IsNullOrEmpty(AgtAppUtilClass.Utils.HostHardwareProfile.PrimaryInstrumentNickname))
            {
                menuItem3.MenuItems.Remove(this.mnuHelpOtherApps);
            }
            else
            {
                mnuHelpOtherApps.Text = mnuHelpOtherApps.Text.Replace("Infiniium", AgtAppUtilClass.Utils.HostHardwareProfile.PrimaryInstrumentNickname);
            }

            mCreateContextHelp();
            ContextHelpMgr.I.UpdateContextHelpWithGlobalProperties();

			global::ViewManager.SetTestHarness(this);
			// SuperFrameMode is switched on around AppStarted only when the hardware has it and
			// the app is AutoOp. The finally block switches it off again even if AppStarted
			// throws.
			try
			{
				if (AgtAppUtilClass.Utils.HostHardwareProfile.HasSuperFrameMode && mAppInfo.AutoOp)
				{
					VerifyingConfiguration.SuperFrameMode(true);
				}
				mAppEventConnector.AppStarted();
			}
			finally
			{
				if (AgtAppUtilClass.Utils.HostHardwareProfile.HasSuperFrameMode && mAppInfo.AutoOp)
				{
					VerifyingConfiguration.SuperFrameMode(false);
				}
			}
			UserMsg.WriteToLog("App started: FW " + FWVersion + ", ASL " + AslVersion + ", App " + mAppInfo.InternalAppVersionString);

			// For user-defined apps, the window icon comes from user.ico under reportdistrib, or
			// is cleared when that file is absent.
			string User_icon = Path.Combine(Settings.GetInstance().ProgramFilesDir, "reportdistrib", "user.ico");
			if (AgtAppUtilClass.Utils.UserDefinedApp)
			{
				if (File.Exists(User_icon))
                    this.Icon = new Icon(User_icon);
				else
					this.Icon = null;
			}

			UserPrefs.PersistToFile();

			this.BringToFront();

            mTestManager.InitializeFlowControlVariables();

			// Marks the harness as loaded and clears Dirty, because setup above may call Changed.
			// The timer then keeps dirty tracking off for about another second.
			Settings.GetInstance().TestHarnessLoaded = true;
			Dirty = false;
			mFireAppStartedTimer();
        }

		/// <summary>
		/// Reads the option list with *OPT?, parses it through the host hardware profile and stores
		/// it in Utils.CurrentInstrumentOptions before checking it against the app's required
		/// options. Missing options lead to a demo-mode question unless NoScope is set. Cancel
		/// returns false and turns off both closing checks, so the app exits without further
		/// prompts. Any exception is shown to the user and also returns false, which makes Load
		/// close the app.
		/// </summary>
		private bool mVerifyScopeHasRequiredOptions()
		{
			try
			{
				// Get scope options
				Utils.CurrentInstrumentOptions = Utils.HostHardwareProfile.ParseOptions(IOManager.I.Scope.Query("*OPT?"));

                mScopeOptionValidator.ProcessScopeOptions(Utils.CurrentInstrumentOptions, mAppInfo.ScopeOptions);

                // Check if app has required scope option, if not disable program unless internal settings says ignore
                if (!mScopeOptionValidator.RequiredOptionsPresent && !InternalSettingsMgr.I.NoScope)
                {
                    string missingLicenseMessage = mScopeOptionValidator.MissingLicenseMessage;

                    DialogResult response = UserMsg.Ask(missingLicenseMessage, "Run in Demo Mode?",
                        MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button2);
                    if (response == DialogResult.Cancel)
                    {
                        mCheckForAppChangesOnClosing = false;
                        mCheckForScopeChangesOnClosing = false;

                        return false;
                    }
                }

				return true;
			}
			catch (Exception e)
			{
				UserMsg.Tell(e.Message);
				return false;
			}
		}

		/// <summary>
		/// Turns dirty tracking off and starts a timer whose first callback, about 1000 ms later on
		/// a thread-pool thread, turns it back on. The 5000 ms period does not come into play,
		/// because the callback disposes the timer on its first run.
		/// </summary>
		private void mFireAppStartedTimer()
		{
			mEnableDirty = false;
			mAppStartedTimer = new System.Threading.Timer(new TimerCallback(mEnableDirtyProperty), null, 1000, 5000);
		}

		/// <summary>
		/// A timer callback that runs off the UI thread; it only disposes the timer and sets the
		/// flag.
		/// </summary>
		private void mEnableDirtyProperty(object o)
		{
			mAppStartedTimer.Dispose();
			mEnableDirty = true;
		}

        /// <summary>
        /// Both panel toggles do nothing when the app hides the task-flow pane, so a pane hidden in
        /// Load stays hidden.
        /// </summary>
        private void mShowPanelTaskFlow(bool show)
        {
            if (mAppInfo.ShowTaskFlowPane)
            {
                this.panelTaskFlow.Visible = show;
            }
        }

        private void mShowPanelMinimizedTaskFlow(bool show)
        {
            if (mAppInfo.ShowTaskFlowPane)
            {
                this.panelMinimizedTaskFlow.Visible = show;
            }
        }
    }
}
