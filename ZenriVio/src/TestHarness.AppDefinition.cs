/*
 * Builds and rebuilds the main form's application definition and exposes parts of it to remote
 * control. mReloadAppDefinition reads XML files from the settings' ConfigDir and recreates the
 * test list, compliance reporter, test tree and viewer, web reports, preferences form and test
 * manager, wiring their events back into the form. On the first load, when the host profile uses a
 * SCPI interface with a local host, it also probes the scope for identity, options and channel
 * count. The results list and test-settings tree are rebuilt on the UI thread, with Invoke used
 * when a call arrives from another thread. UserDebugMode stores the mode as a setting and resets
 * configurations after an optional confirmation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using TestStepLib;
using AgtAppUtilClass;
using ZenriVio.Remote;
using Agilent.Velmevio.AppFW.Basics;
using Agilent.Velmevio.AppFW.Remote;
using System.Windows.Forms.DataVisualization.Charting;
using TestStepLib.Steps;
using Label = System.Windows.Forms.Label;
using TestStepLib.TestPlan;
using ZenriVio.Framework;
using TestStepLib.Objects;

namespace ZenriVio
{
	/// <summary>
	/// The <c>TestHarness</c> class is the main form for the test framework.
	///	It actually does a lot more than that as well.
	///	The main form that controls everything.
	/// </summary>
	public partial class TestHarness : System.Windows.Forms.Form, IMRUClient, TestStepLib.Customizations.IFrameworkExtension, IAnalysis, ITests
	{
		/// <summary>
		/// Roughly-fix bugs caused by comm problems.
		/// </summary>
		private void mVerifyInfiniiumResponsiveness()
		{
			// NOTE: Since "tdir>c:\tmp\foo" sometimes returns invalid paths as
			// *OPT? results, we need to query the instrument to make sure it's
			// going to be able to respond to command queries before we try to
			// query OPTs.  If it doesn't, we'll assume the scope is wedged and
			// lock up some *IDN? queries with timeouts smaller than could
			// possibly result in command execution to kick it.

			long oldTimeout = TestStepLib.IOManager.I.Scope.Timeout;

			// Query exceptions are not caught here and pass to the caller; in mReloadAppDefinition
			// this call sits before its try block, so a failure ends the reload. The finally
			// restores the saved timeout in every case, and the *IDN? reply is discarded.
			try
			{
				TestStepLib.IOManager.I.Scope.Timeout = 5000;
				TestStepLib.IOManager.I.Scope.Query("*IDN?");
			}
			finally
			{
				TestStepLib.IOManager.I.Scope.Timeout = oldTimeout;
			}
		}

		/// <summary>
		/// Reports the version of the assembly that holds this form. It is published to remote
		/// callers under the same name in mAddToRemoteInterface.
		/// </summary>
		public Version FWVersion
		{
			get
			{
				Version version = Assembly.GetExecutingAssembly().GetName().Version;
				return version;
			}
		}
		/// <summary>
		/// Reads straight from mAppInfo, so it needs the application info to be loaded before it is
		/// read.
		/// </summary>
		public Version AslVersion
		{
			get
			{
				Version version = mAppInfo.AslVersion;
				return version;
			}
		}
		/// <summary>
		/// Add API and StateVar.
		/// </summary>
		private void mAddToRemoteInterface()
		{
			// For each property, the first string is the name remote callers use and the last is
			// the property on the target. The target is either an instance, such as the settings
			// singleton, or a Type, such as UserMsg or ComplianceReporter. "Launched" here and
			// "AppStarted" below both map to the same TestHarnessLoaded setting.
			RemoteMgr.I.AddFwProperty("AutoRecoveryMode", Settings.GetInstance(), "SaveAutoRecoveryDataEveryTrial");
			RemoteMgr.I.AddFwProperty("InfoDialogsEnabled", typeof(UserMsg), "ShowInformationDialogs");
			RemoteMgr.I.AddFwProperty("WarningDialogsEnabled", typeof(UserMsg), "ShowWarningDialogs");
			RemoteMgr.I.AddFwProperty("ErrorDialogsEnabled", typeof(UserMsg), "ShowErrorDialogs");
			RemoteMgr.I.AddFwProperty("MarginHighlightingEnabled", Settings.GetInstance(), "MarginHighlightingEnabled");
			RemoteMgr.I.AddFwProperty("MarginWarningLevel", Settings.GetInstance(), "MarginWarningLevel");
			RemoteMgr.I.AddFwProperty("MarginCriticalLevel", Settings.GetInstance(), "MarginCriticalLevel");
			RemoteMgr.I.AddFwProperty("NumTrialsShown", typeof(ComplianceReporter), "ViewFilterExtremeNTrials");
			RemoteMgr.I.AddFwProperty("TrialOrderingScheme", typeof(ComplianceReporter), "TrialOrderingScheme");
			RemoteMgr.I.AddFwProperty("TrialImagesShown", typeof(ComplianceReporter), "ViewFilterShowImages");
			RemoteMgr.I.AddFwProperty("LoadTestSelectionWithProject", ProjectManager.Instance, "RestoreSavedTestSelection");
			RemoteMgr.I.AddFwProperty("Launched", Settings.GetInstance(), "TestHarnessLoaded");

			// Each delegate binds the instance held by mTestList, mConfigs or mEvaluator at the
			// moment of this call, so those fields must already be set. A later reload that
			// assigns a new TestList does not rebind "SetTestName".
			RemoteMgr.I.AddFwMethod("SetTestName", new AteDelegate.VoidIntString(mTestList.SetTestName));
			RemoteMgr.I.AddFwMethod("SetConfigComplianceDefaultChoice", new AteDelegate.Void2Strings(mConfigs.SetConfigComplianceDefaultChoice));
			RemoteMgr.I.AddFwMethod("SetConfigDebugDefaultChoice", new AteDelegate.Void2Strings(mConfigs.SetConfigDebugDefaultChoice));
			RemoteMgr.I.AddFwMethod("GetVar", new AteDelegate.DoubleString(mEvaluator.GetVar));

			RemoteMgr.I.AddFwProperty("MaxTrialsToStoreDetails", typeof(ComplianceReporter), "MaxTrialsToStoreDetails");
			RemoteMgr.I.AddFwProperty("MaxTrialsToStoreFiles", typeof(ComplianceReporter), "MaxTrialsToStoreFiles");
			RemoteMgr.I.AddFwProperty("DefaultAllConfigsOnModeChange", mAppInfo, "DefaultAllConfigsOnModeChange");

			RemoteMgr.I.AddFwProperty("PauseOnTestStart", RunMgr.I, "PauseOnTestStart");

			// TestPlanMgr supplies its own delegate types for the create and get signatures, which
			// do not fit the shared AteDelegate set.
			RemoteMgr.I.AddFwMethod("CreateTestPlan", new TestPlanMgr.CreateTestPlanDelegate(TestPlanMgr.I.CreateTestPlan));
			RemoteMgr.I.AddFwMethod("RemoveTestPlan", new AteDelegate.VoidInt(TestPlanMgr.I.RemoveTestPlan));
			RemoteMgr.I.AddFwMethod("RemoveAllTestPlans", new AteDelegate.VoidVoid(TestPlanMgr.I.RemoveAllTestPlans));
			RemoteMgr.I.AddFwMethod("GetTestPlan", new TestPlanMgr.GetTestPlanDelegate(TestPlanMgr.I.GetTestPlan));
			RemoteMgr.I.AddFwProperty("FW.TestPlan.ShowFwManageButton", FW.TestPlan, "ShowFwManageButton");
			RemoteMgr.I.AddFwMethod("DeleteAllResults", new AteDelegate.VoidVoid(DeleteAllResults));
			// These hooks let a remote client drive the results list the way a user would: select
			// a row, pick a trial tab, and delete a trial.
			RemoteMgr.I.AddFwMethod("SelectResultRow", new AteDelegate.VoidInt(mSelectResultRow));
			RemoteMgr.I.AddFwMethod("SelectResultTrialTab", new AteDelegate.VoidInt(mSelectResultTrialTab));
			RemoteMgr.I.AddFwMethod("DeleteSelectedTrial", new AteDelegate.VoidVoid(mDeleteSelectedTrial));
			RemoteMgr.I.AddFwMethod("DeleteTrial", new AteDelegate.VoidLong(mDeleteTrialForTesting));

			RemoteMgr.I.AddFwProperty("ArslCommentIndicator", typeof(ArslParser), "CommentIndicator");
			RemoteMgr.I.AddFwProperty("FWVersion", this, "FWVersion");
			RemoteMgr.I.AddFwProperty("AslVersion", this, "AslVersion");

			RemoteMgr.I.AddFwProperty("TestPlanApp", typeof(RemoteAdapter), "TestPlanApp");

			// The remote name differs from the property name it reads on this form.
			RemoteMgr.I.AddFwProperty("UserDefinedLimitsApp", this, "UserDefinedLimitsEnabled");

			RemoteMgr.I.AddFwProperty("AppStarted", Settings.GetInstance(), "TestHarnessLoaded");
		}
		/// <summary>
		/// Works on the first selected row of lstResults. The remote caller's one-based number
		/// becomes a zero-based index, so trial 1 maps to GetTrial(0). The trial's own TrialNum,
		/// not the index, is then passed on. The method returns quietly when deletion is not
		/// allowed or the row's Tag is not a ReportedTest.
		/// </summary>
		private void mDeleteTrialForTesting(long oneBasedTrialNum)
		{
			if (!mIsTrialDeletionAllowed())
				return;

			ListViewItem lvItem = lstResults.Items[lstResults.SelectedIndices[0]];
			ReportedTest reportedTest = lvItem.Tag as ReportedTest;
			if (reportedTest == null)
				return;

			ReportedTestTrial reportedTestTrial = reportedTest.GetTrial(oneBasedTrialNum - 1);

			mDeleteTrialImpl(reportedTest, reportedTestTrial.TrialNum, reportedTestTrial);
		}
		/// <summary>
		/// Leaves exactly one row selected. An index outside 0..Count-1, such as -1, deselects
		/// every row.
		/// </summary>
		private void mSelectResultRow(int indexToSelect)
		{
			for (int i = 0; i < lstResults.Items.Count; i++)
			{
				lstResults.Items[i].Selected = i == indexToSelect;
			}
		}
		/// <summary>
		/// An index at or past TabCount falls back to the first tab. Negative values go to
		/// SelectedIndex unchanged.
		/// </summary>
		private void mSelectResultTrialTab(int indexToSelect)
		{
			if (indexToSelect >= tabTrialDetails.TabCount)
				indexToSelect = 0;

			tabTrialDetails.SelectedIndex = indexToSelect;
		}

		/// <summary>
		/// Holds the array loaded by mLoadSpecialVars. It keeps its earlier value when
		/// specialvars.xml is absent.
		/// </summary>
		public SpecialVarActions[] VarActions
		{
			get { return mSpecialVarActions; }
		}

		public bool UserDebugMode
		{
			get
			{
				// The mode is stored as text with "false" as the default. bool.Parse accepts
				// "True"/"False" in any case, which matches what the setter writes with
				// value.ToString().
				string userDebugValue = TestStepLib.Settings.GetInstance().GetOrDefaultSetting(UserDebugModeSetting, "false");
				return bool.Parse(userDebugValue);
			}
			set
			{
				// Dialogs are offered only for user-driven changes, not during project loading or
				// button updates. On those silent paths configChangedWarningRequired stays true,
				// so configurations are reset without asking.
				bool canWarnUser = !mLoadingProject && !UpdatingButtons;
				bool configChangedWarningRequired = true;
				bool cancel = false;
				if (canWarnUser)
				{
					string text = string.Empty;
					// With DefaultAllConfigsOnModeChange set, either direction warns and later
					// resets every configuration. Without it, only a switch to compliance (value
					// false) warns and resets the debug-only ones. A switch to debug leaves text
					// empty, and nothing is reset.
					if (mAppInfo.DefaultAllConfigsOnModeChange)
					{
						// Show a warning that all configs are going to be set back to their defaults
						text = "Warning:  If you continue, all parameters will be reset to their default " +
							   (value ? "debug" : "compliance") + " values.\n\nPress OK to continue.  Press Cancel to cancel this operation and retain your settings.";

					}
					else if (!value)
					{
						text = "Warning:  If you continue, all Debug Mode-specific parameters will be reset to their default values.\n\nPress OK to continue.  Press Cancel to cancel this operation and retain your settings.";
					}

					if (string.IsNullOrEmpty(text))
						configChangedWarningRequired = false;
					else
					{
						DialogResult result = UserMsg.Ask(this, text, "Continue to Compliance Mode?", MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button1);
						cancel = result == DialogResult.Cancel;
					}
				}
				if (cancel) 
					return;
				// The new mode is saved before DefaultConfigs runs, because DefaultConfigs reads
				// UserDebugMode to choose which defaults to apply.
				TestStepLib.Settings.GetInstance().SetSetting(UserDebugModeSetting, value.ToString(), true);
				if (configChangedWarningRequired)
					DefaultConfigs(mAppInfo.DefaultAllConfigsOnModeChange);
			}
		}
		
		public TestStepLib.ComplianceReporter ComplianceReporter
		{ 
			get{ return mComplianceReport; } 
		}
		
		public TestStepLib.Evaluator Evaluator
		{ 
			get{ return mEvaluator; } 
		}

		public UserConfigs UserConfigs
		{
			get {return UserConfigs.GetInstance();}
		}
		
		/// <summary>
		/// Invoke blocks the calling thread until the UI thread has marked the form dirty.
		/// </summary>
		public void Changed()
		{
			if (InvokeRequired)
			{
				Invoke(new AteDelegate.VoidVoid(InUIChanged));
				return;
			}
			InUIChanged();
		}

		public void InUIChanged()
		{
			Dirty = true;
		}

		public TestList TestList
		{
			get{ return mTestList; } 
		}
		/// <summary>
		/// Walks the tests tree in post-order and removes from BaseGroup the path of every
		/// unchecked node that has no checked descendants. It returns true only when the node and
		/// all of its descendants are unchecked. For example, an unchecked group with one checked
		/// child keeps its path, because the child returns false and CountAllChecks is above zero.
		/// Matching is by Node.FullPath, so the tree paths must equal the group paths. A null
		/// BaseGroup returns true without walking.
		/// </summary>
		private bool PruneUnchecked(ref TestGroup BaseGroup, TreeNode Node)
		{
			if (BaseGroup == null)
				return true;

			bool empty = true;
			foreach (TreeNode childTreeNode in Node.Nodes)
			{
				if (!PruneUnchecked(ref BaseGroup, childTreeNode))
					empty = false;
			}
			if (Node.Checked)
				empty = false;
			else
			{
				bool count = mTestViewer.CountAllChecks(Node) > 0;
				if (!count)
					BaseGroup.RemoveNode(Node.FullPath);
			}
			return empty;
		}
		/// <summary>
		/// Project variables are initialized before each configuration builds its control and
		/// attaches the shared error provider. The settings tree is rebuilt last so it shows the
		/// new controls. mReloadAppDefinition calls this only after ReadConfigs.
		/// </summary>
		public void SetupConfigs()
		{
			Config.GetInstance().InitializeProjectVariables();
			for (int i = 0; i < mConfigs.Configs.Length; ++i)
			{
				mConfigs.Configs[i].SetupCtrl();
				mConfigs.Configs[i].SetErrorProvider(mErrorProvider);
			}
			RefreshTestSettingsTree();
		}
		private void DefaultAllConfigs()
			{ DefaultConfigs(true); }
		/// <summary>
		/// all = true resets every configuration; false resets only the DebugOnly ones. Each reset
		/// gets true when the form is not in debug mode.
		/// </summary>
		private void DefaultConfigs(bool all)
		{
			for (int i = 0; i < mConfigs.Configs.Length; ++i)
			{
				if (all || mConfigs.Configs[i].DebugOnly)
					mConfigs.Configs[i].DefaultCtrl(!UserDebugMode);
			}
			RefreshTestSettingsTree();
		}
		/// <summary>
		/// Returns at the first DebugOnly configuration found.
		/// </summary>
		private bool DebugConfigsExist()
		{
			for (int i = 0; i < mConfigs.Configs.Length; ++i)
			{
				if (mConfigs.Configs[i].DebugOnly)
					return true;
			}
			return false;
		}
		private void mAddGeneralSettings()
		{
		}

		/// <summary>
		/// Rebuilds every row from mComplianceReport.ReportedTests between BeginUpdate and
		/// EndUpdate. The currently selected items are kept first so that selection can be restored
		/// afterwards by matching their Tag.
		/// </summary>
		private void inUI_ShowResultsList()
		{
			ArrayList selected = new ArrayList();
			ArrayList items = new ArrayList();
			int itemNumber = 0;

			lstResults.BeginUpdate();
			foreach (ListViewItem item in lstResults.SelectedItems)
			{
				selected.Add(item);
			}



			double marginWarningLevel = (double)TestStepLib.Settings.GetInstance().MarginWarningLevel;
			double marginCriticalLevel = (double)TestStepLib.Settings.GetInstance().MarginCriticalLevel;

			bool marginHighlightingEnabled = TestStepLib.Settings.GetInstance().MarginHighlightingEnabled;
			// A width of 0 hides the margin column while margin highlighting is off.
			if (marginHighlightingEnabled)
				lstResults.Columns[lstResults.Columns.IndexOf(columnHeaderMargin)].Width = 80;
			else
				lstResults.Columns[lstResults.Columns.IndexOf(columnHeaderMargin)].Width = 0;

			foreach (ReportedTest reportedTest in mComplianceReport.ReportedTests)
			{
				string Margin = reportedTest.TrialSummary.Margin;
				// A non-empty margin gets a percent sign, so "12.5" is shown as "12.5%".
				if ((Margin != null) && (Margin != ""))
					Margin = Margin + "%";

				string[] FormattedResults = new string[] {reportedTest.TestDescription.TestName, reportedTest.TrialSummary.SummaryActualValue, Margin, reportedTest.TestDescription.ShortTestDescriptor};
				// Hidden tests get no row and do not advance itemNumber, so the stripes alternate
				// over visible rows only. Visible rows 0, 2 and 4 are LightYellow.
				if (!reportedTest.IsHidden)
				{
					int stateImageIndex = TestImages.GetTestStateImage( reportedTest.TrialSummary.Pass ? TestStepLib.Test.TestState.PASS : TestStepLib.Test.TestState.FAIL );
					
					ListViewItem item = new ListViewItem(FormattedResults, stateImageIndex);

					// Must be false for the per-subitem BackColor settings below, including margin
					// highlighting, to show.
					item.UseItemStyleForSubItems = false;

					item.Checked = reportedTest.TrialSummary.Pass;
					item.BackColor = ((itemNumber % 2)== 0) ? Color.LightYellow : SystemColors.Window;
					foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
						subItem.BackColor = ((itemNumber % 2)== 0) ? Color.LightYellow : SystemColors.Window;

					if (marginHighlightingEnabled && 
						(reportedTest.TrialSummary.Margin != null) && 
						(reportedTest.TrialSummary.Margin != ""))
					{
						bool trialPasses = true;
						
						// Index 2 is the margin column, given the order in FormattedResults: name,
						// actual, margin, descriptor. The color is applied only when
						// GetMarginColor leaves trialPasses true.
						Color color = GetMarginColor(reportedTest.TrialSummary.DoubleMargin, marginWarningLevel, marginCriticalLevel, ref trialPasses);
						if (trialPasses)
							item.SubItems[2].BackColor = color;
					}

					item.ImageIndex = stateImageIndex;
					item.Tag = reportedTest;
					item.ToolTipText = GetListItemTooltip(item, lstResults, true);
					items.Add(item);
					itemNumber++; 
				}
			}
			// Once any test has several trials, the column captions take the run manager's
			// accumulation label in front of "Actual" and "Margin".
			if (mComplianceReport.AnyTestHasMultipleTrials)
			{
				columnHeaderMeasuredValue.Text = RunMgr.I.StoreModeAccumulationString + " Actual";
				columnHeaderMargin.Text = RunMgr.I.StoreModeAccumulationString + " Margin";
			}
			else
			{
				columnHeaderMeasuredValue.Text = "Actual Val";
				columnHeaderMargin.Text = "Margin";
			}

			if (lstResults != null && lstResults.Items != null)
			{
				lstResults.Items.Clear();

				// Update the Results List based on results stored in the application
				if (items.Count > 0)
					lstResults.Items.AddRange((ListViewItem[])items.ToArray(typeof(ListViewItem)));
			}

			// During a run the newest row is selected and scrolled into view. mForceResultUpdate
			// is true only while that selection is made.
			if (mTestManager.IsRunning)
			{
				if (lstResults.Items.Count > 0)
				{
					lstResults.SelectedItems.Clear();
					mForceResultUpdate = true;
					lstResults.Items[lstResults.Items.Count - 1].Selected = true;
					lstResults.Items[lstResults.Items.Count - 1].EnsureVisible();
					mForceResultUpdate = false;
				}
			}
			else
			{
				// When idle, a row is reselected when its Tag is the same ReportedTest reference
				// as a previously selected row.
				foreach (ListViewItem item in lstResults.Items)
				{
					foreach (ListViewItem selectedItem in selected)
					{
						if (selectedItem.Tag == item.Tag)
						{
							item.Selected = true;
							item.EnsureVisible();
						}
					}
				}
			}

			lstResults.FullRowSelect = true; // in .Net 2.0, FullRowSelect is handled by WndProc, so this runs too often

			UpdateReportButtons();
			UpdateTreeNodes();
			AgtAppUtilClass.Utilities.GuiUtils.ResizeListViewColumns(lstResults, PASS_IMAGE_WIDTH_FUDGE);
			lstResults.EndUpdate();
		}

		/// <summary>
		/// Remembers the selected settings node, then rebuilds the tree from the configurable test
		/// tree. A null tree clears the view and returns before BeginUpdate.
		/// </summary>
		private void inUI_RefreshTestSettingsTree()
		{
			TreeNode settingsTreeNode = tvctlTestSettings.SelectedNode;

			TestGroup baseGroup = mTestTree.GetConfigurableTestTree();
			if (baseGroup == null)
			{
				tvctlTestSettings.Nodes.Clear();
				return;
			}

			tvctlTestSettings.BeginUpdate();

			// When only checked tests' configurations are shown, unchecked branches of the tests
			// tree are pruned from baseGroup. If nothing remains, a placeholder group whose
			// LongName explains the empty state takes its place.
			if (mViewCheckedConfigsOnly)
			{
				TreeNode testsBaseNode = tvctlTests.Nodes[0];
				if (testsBaseNode != null)
				{
					bool noOptions = PruneUnchecked(ref baseGroup, testsBaseNode);
					if (noOptions)
					{
						baseGroup = new TestGroup();
						baseGroup.LongName = "No Options Available for Selected Tests";
					}
				}
			}

			TreeNode treeGroup = new TreeNode(baseGroup.LongName);


			tvctlTestSettings.Nodes.Clear();
			mAddGeneralSettings();
			tvctlTestSettings.Nodes.Add(treeGroup);
			UpdateSettingsTree(baseGroup, treeGroup, mConfigs);

			tvctlTestSettings.ExpandAll();
			tvctlTestSettings.EndUpdate();

			tvctlTestSettings.SelectedNode = settingsTreeNode;

			// The handler is called directly only when the remembered node is among the root
			// nodes, so the details for it are refreshed.
			if (tvctlTestSettings.SelectedNode != null && tvctlTestSettings.Nodes.Contains(settingsTreeNode))
				tvctlTestSettings_AfterSelect(this, new TreeViewEventArgs(settingsTreeNode, TreeViewAction.Unknown));

			tvctlTestSettings.SelectedNode = tvctlTestSettings.Nodes[0]; // Always select ghost node after refresh so things like error provider icons get updated.
		}

		/// <summary>
		/// Runs directly on the UI thread; from any other thread it uses a blocking Invoke.
		/// </summary>
		private void RefreshTestSettingsTree()
		{
			if (this.InvokeRequired == false)
			{
				inUI_RefreshTestSettingsTree();
				return;
			}
			this.Invoke(new AteDelegate.VoidVoid(inUI_RefreshTestSettingsTree));
		}

		/// <summary>
		/// Expands Node and ExpandLevel-1 levels below it, children first. Level 1 expands only
		/// Node, level 2 also expands its children, and level 0 or a null node does nothing.
		/// </summary>
		private void mExpandTree(TreeNode Node, int ExpandLevel)
		{
			if ((ExpandLevel > 0) && (Node != null))
			{
				// Expand each of the child nodes
				foreach (TreeNode subNode in Node.Nodes)
				{
					mExpandTree(subNode, ExpandLevel - 1);
				}
				// expand the current node
				Node.Expand();
			}
		}

        private void mReloadAppDefinition()
        {
            mReloadAppDefinition(null);
        }

		/// <summary>
		/// mReloadingAppDef stays true until the new objects are built, just before test
		/// availability is updated.
		/// </summary>
		private void mReloadAppDefinition(SplashScreen splashScreen)
		{
			mReloadingAppDef = true;

			//----------------------------------
			// Load the app definition
			string Filename = System.IO.Path.Combine(Settings.GetInstance().ConfigDir, "testgroups.xml");
			string testFilename = System.IO.Path.Combine(Settings.GetInstance().ConfigDir, "tests.xml");
			TestStepLib.Steps.XmlTestCache.Instance.ClearCache(); // ensure any in-mem cached version gets flushed out and re-read, e.g. on a project AutoLoad

			// Old application events are disconnected before a new connector is created and hooked
			// to this form and the current test manager.
			mDisconnectAppEvents();

			if (mTestList != null)
				mTestList = null;
			mCreateAndConnectAppEvents();

			mAppEventConnector.ConnectEvents(this, mTestManager);

			mAppEventConnector.NeedUserDefinedAppInfo();
			// The test list is built from tests.xml before the compliance reporter, which takes it
			// in its constructor. It is also installed as LimitModel's test-info provider.
			mTestList = new TestList(testFilename, this.mEvaluator);
			mTestList.NewResult += Test_NewResult;
			LimitModel.TestInfoProvider = mTestList;

			
			// Results in the old reporter are cleared before it is replaced. The new reporter's
			// changed, added and deleted events all route to Test_ResultChanged.
			if (mComplianceReport != null)
			{
				mComplianceReport.ClearResults();
				mComplianceReport = null;
			}
			mComplianceReport = new ComplianceReporter(mTestList, mEvaluator, mReportHeaders, mCustomDeviceDescription);
			mComplianceReport.ResultChanged += new ComplianceReporter.ResultChangedHandler(Test_ResultChanged);
			mComplianceReport.ResultAdded += new ComplianceReporter.ResultChangedHandler(Test_ResultChanged);
			mComplianceReport.ResultDeleted += new ComplianceReporter.ResultChangedHandler(Test_ResultChanged);
			mComplianceReport.CoreResultsManager = mCoreResultsManager;
			if (Utils.UserDefinedApp)
			{
				mComplianceReport.SetApplicationName(mAppInfo.ApplicationName);
			}

			mTestList.SetComplianceReport(mComplianceReport);

			// The splash text is the application name, a line break, an optional "(BETA) " prefix
			// and the internal version string.
			if (splashScreen != null)
			{
				string progressStr = mAppInfo.ApplicationName + "\n ";
				string beta = mAppInfo.BetaVersion ? "(BETA) " : String.Empty;
				progressStr += beta + "Version " + mAppInfo.InternalAppVersionString;
				splashScreen.UpdateAppName(progressStr);
				splashScreen.Update();
			}
			// configure the interface devices
			if (Utils.HostHardwareProfile.UseScpiInterface)
			{
				// Devices are read from ConfigDir. A forced scope address, when set, overrides the
				// address of the "scope" device.
				ReadDevices(Settings.GetInstance().ConfigDir);
				SiclDevice sd = SiclDevices.GetDevice("scope");
				if (sd != null && mForcedScopeAddress != null)
					sd.FormattedAddress = mForcedScopeAddress;
			}

			mReadConnectivity(System.IO.Path.Combine(Settings.GetInstance().ConfigDir, "connections.xml"));

			// The probe runs only on the first load; clearing mFirstAppLoad makes later reloads
			// skip it.
			if (Utils.HostHardwareProfile.UseScpiInterface && Utils.HostHardwareProfile.SupportsLocalHost && mFirstAppLoad)
			{
				mVerifyInfiniiumResponsiveness();

				mFirstAppLoad = false;
				try
				{
					// The outer catch swallows any failure here, including a failed connection, so
					// the reload goes on without identity data.
					Sicl sc = IOManager.I.GetConnection();
					try
					{
						if (!mDevelopmentEnvironment) // don't save scope state if running in dev env, autoload.set would end up being used and it may have stuff in it we don't want!
							Utils.SaveScopeSetup(sc, Settings.GetInstance().ApplicationDataDir + "\\pre.set");
					}
					catch
					{
						sc.ClearErrorQueue();
					}
					try
					{
						// The identity and option replies are kept in Config. If either query
						// fails, the error queue is cleared and the rest still runs.
						Config.GetInstance().IdnString = sc.Query("*IDN?");
						Config.GetInstance().OptString = sc.Query("*OPT?");
					}
					catch
					{
						sc.ClearErrorQueue();
					}

					if (mAppInfo != null)
					{
						// some apps need to know if they are working with a 2 or 4 channel model
						// since the programming commands may differ
						if (mAppInfo.CheckCapabilities)
						{
							// "CHAN4" is a a valid SCPI command regardless of the instrument channel count
							//  thus we cannot use it to determine if we have a 4 channel instrument
							// But if CHAN4 is turned off that is an error on a 2 channel instrument
							// So check for an error in the clear error queue command
							mEvaluator.SetVar("IsFourChan", "0.0");
							// IsFourChan is first set to "0.0", so it stays defined if this probe
							// throws. An error code of 0 after turning channel 4 off sets it to
							// "1.0".
							sc.Output(":CHAN4:DISP OFF");
							int errorCode = sc.ClearErrorQueue();
							mEvaluator.SetVar("IsFourChan", errorCode == 0 ? "1.0" : "0.0");
						}
					}


				}
				catch
				{
				}
			}

			// Disconnect from any existing dev apps
			// Connect to the dev app for this application if it exists
			mAppEventConnector.AppStartup();

			ReadConfigs(System.IO.Path.Combine(Settings.GetInstance().ConfigDir, "userconfig.xml")); // Load variables first so SetupConfigs picks them up...

			if (mTestViewer != null)
				mTestViewer = null;
			// The test tree is built from testgroups.xml with the new test list. The reporter then
			// takes its test order from AllTestIDs, and a new viewer binds the tree to tvctlTests.
			mTestTree = new TestTree(Filename, mTestList);
			mComplianceReport.SetTestTreeTestOrder(AllTestIDs);
			mTestViewer = new TestTreeViewer(mTestTree, tvctlTests, mComplianceReport);
			mTestViewer.CheckChanged += new TestTreeViewer.CheckChangedHandler(mTestViewer_CheckChanged);
			mTestViewer.SelectionChanged += new TestTreeViewer.SelectionChangedHandler(mTestViewer_SelectionChanged);
 			SetupConfigs();

			// Expand the test tree as specified in the application definition file (have to do after populating tvctlTests or we end up with a disabled scrollbar on the right side of the widget)
			mExpandTree(tvctlTests.Nodes[0], mAppInfo.FullyExpandedTestTreeLevels);


			if (mWebReport != null)
				mWebReport = null;
			// Each reload creates fresh report objects bound to the evaluator. The main report
			// loads the configured report file.
			mWebReport = new WebReport(mctlWebBrowserReport, mEvaluator);
			mWebReport.SetReport(Settings.GetInstance().GetReportFile());

			if (mWebConnectHTML != null)
				mWebConnectHTML = null;
			mWebConnectHTML = new WebReport(this.mWebConnect, this.mEvaluator);

			UpdateTestDescription(null);


			// A new preferences form is created and subscribed on every reload, with the new
			// reporter and synced settings.
			mPreferencesForm = new frmPreferences();
			mPreferencesForm.SetComplianceReport(mComplianceReport);
			mPreferencesForm.SyncSettings();
			mPreferencesForm.ApplyChanges += new EventHandler(mPreferencesForm_Applychanges);

			// These optional files are loaded before the test manager is built, which receives
			// mTestOrderSuggestionGroups.
			mLoadSpecialVars("specialvars.xml");
			mLoadMutuallyExlusiveVarSets("mutual_exclusion_sets.xml");
			mLoadTestOrderSuggestionGroups("testorderhints.xml");
			mCreateNewDeviceDescription();
			mCustomDeviceDescription.SetObjects(mEvaluator, mConfigs, mTestList, mComplianceReport); // give the custom panel some params to manipulate and some info to expose in the device descriptions as needed.
			mComplianceReport.SetDeviceDescription(mCustomDeviceDescription); // pass along this object to include descriptions in the reports

			// A missing customprefs.xml still passes mCustomPrefs, with whatever it already held,
			// to the preferences form. Any other error is reported to a local user.
			try
			{
				mCustomPrefs = new CustomPrefs("customprefs.xml", this);
				mPreferencesForm.SetCustomPrefs(mCustomPrefs);
			}
			catch (System.IO.FileNotFoundException)
			{
				mPreferencesForm.SetCustomPrefs(mCustomPrefs);
			}
			catch (Exception ex)
			{
                RemoteAppUtils.AssertLocal();
				UserMsg.Tell("Error reading file customprefs.xml\n" + ex.Message, "Error Reading File", UserMsg.EMsgType.Error);
			}


			// The test manager comes last among the core objects because it takes the reporter,
			// tree, viewer, test list, suggestion groups and event connector. It also becomes the
			// run status provider.
			mTestManager = new TestManager(mComplianceReport, mTestTree, tvctlTests, mTestViewer, lstResults.SmallImageList, mEvaluator, mConnectionDefs, mTestList, this, mTestOrderSuggestionGroups, mAppEventConnector);
			mTestManager.TestingComplete += new EventHandler(mTestManager_TestingComplete);
			mTestManager.TestCompleted += new EventHandler(mTestManager_TestCompleted);
			mTestManager.ReportNewImage += new TestStepLib.Steps.TestStep.ReportImageHandler(Test_ReportNewImage);
			mTestManager.ProjectChanged += new EventHandler(mTestManager_ProjectChanged);
			mTestManager.CoreResultsManager = mCoreResultsManager;
			Utils.RunStatusProvider = mTestManager;

			// Customizations are loaded and installed after all new objects exist, so they are
			// attached to the rebuilt form.
			TestStepLib.Customizations.AppCustomizations.Load();
			TestStepLib.Customizations.AppCustomizations.Install(this);

			UpdateContextMenus();
			mReloadingAppDef = false;

			mUpdateTestAvailability(false);
		}

		/// <summary>
		/// Reads mTestManager, mTestViewer, mTestList and mComplianceReport, so it must follow
		/// mReloadAppDefinition. It registers run-until events for a failed test, a margin and a
		/// passed test.
		/// </summary>
		private void mInitializeRunMgr()
		{
			RunMgr.I.Initialize(mTestManager);
			RunMgr.I.SetSelectedTestIdListProvider(mTestViewer);
			RunMgr.I.SetTestNameProvider(mTestList);
			RunMgr.I.SetResultStatusProvider(mComplianceReport);

			RunMgr.I.RegisterRunEvent(new TestStepLib.RunUntil.RunEventTestFailed(mTestManager));
			RunMgr.I.RegisterRunEvent(new TestStepLib.RunUntil.RunEventMargin(mTestManager));
            RunMgr.I.RegisterRunEvent(new TestStepLib.RunUntil.RunEventTestPassed(mTestManager));
		}

		/// <summary>
		/// Refreshes the results list and details, the HTML report when its tab is showing, and the
		/// buttons after preferences are applied.
		/// </summary>
		private void mPreferencesForm_Applychanges(object sender, System.EventArgs e)
		{
			ShowResultsList();
			mForceUpdateResultDetails();
			if (this.tabControl.SelectedTab == this.tabHtmlReport)
				ViewReport();
			UpdateButtons();
		}

		/// <summary>
		/// Expands the root of tvctlTests and its direct children, the same result as
		/// mExpandTree(root, 2).
		/// </summary>
		private void mExpandTree()
		{
			if (tvctlTests.Nodes.Count > 0 && tvctlTests.Nodes[0] != null)
			{
				foreach (TreeNode subNode in tvctlTests.Nodes[0].Nodes)
				{
					subNode.Expand();
				}
				tvctlTests.Nodes[0].Expand();
			}
		}

		/// <summary>
		/// Goes through Changed so the dirty flag is set on the UI thread.
		/// </summary>
		private void mTestManager_ProjectChanged(object sender, EventArgs e)
		{
			Changed();
		}


		private void TestPlanMgr_SkipCompletedPermutationsChanged(object sender, System.EventArgs e)
		{
			Dirty = true;
		}

		private void TestPlanMgr_TestPlanChanged(object sender, System.EventArgs e)
		{
			Dirty = true;
		}

		/// <summary>
		/// Deserializes the array from ConfigDir. A missing file leaves the field unchanged, an
		/// object of another type becomes null through the as cast, and other errors are shown
		/// through AppDebug.
		/// </summary>
		private void mLoadSpecialVars(string filename)
		{
			try
			{
				mSpecialVarActions = Utils.GetObjectFromFile(typeof(SpecialVarActions[]), Settings.GetInstance().ConfigDir, filename) as SpecialVarActions[];
			}
			catch (System.IO.FileNotFoundException)
			{ }
			catch (Exception ex)
			{
				AppDebug.ShowException(ex, "Error Reading SpecialVars", "Error Reading Special Vars");
			}	
		}

		/// <summary>
		/// Same loading rules as mLoadSpecialVars, filling mMutualExclusionVarSets.
		/// </summary>
		private void mLoadMutuallyExlusiveVarSets(string filename)
		{
			try
			{
				mMutualExclusionVarSets = Utils.GetObjectFromFile(typeof(MutualExclusionVarSet[]), Settings.GetInstance().ConfigDir, filename) as MutualExclusionVarSet[];
			}
			catch (System.IO.FileNotFoundException)
			{ }
			catch (Exception exc)
			{
				AppDebug.ShowException(exc, "Error Loading Mutually Exlusive Var Sets", "Error Loading project definition");
			}
		}

		/// <summary>
		/// Same loading rules, filling the groups that the test manager is given during a reload.
		/// </summary>
		private void mLoadTestOrderSuggestionGroups(string filename)
		{
			try
			{
				mTestOrderSuggestionGroups = Utils.GetObjectFromFile(typeof(TestOrderSuggestionGroup[]), Settings.GetInstance().ConfigDir, filename) as TestOrderSuggestionGroup[];
			}
			catch (System.IO.FileNotFoundException)
			{ }
			catch (Exception exc)
			{
				AppDebug.ShowException(exc, "Error Loading Mutually Exlusive Var Sets", "Error Loading project definition");
			}
		}
		
   }

} // end namespace
