/*
 * These helpers keep the main window's controls in step with its state: the shown tab, which
 * buttons are enabled, the checked tests, the run results and the plug-in's set-up panel. Most
 * paths end in UpdateButtons, which reads the test viewer, the test manager's running flag and the
 * project access level. A run goes from mRunCheckedTests to mRunTests and the TestManager, then
 * saves the scratch-pad project, rebuilds the results list and details, and shows the report tab
 * if anything was reported. Flags such as InsideCheckChanged, InsideUpdateConnect and
 * mInTestFilterChanged stop handlers that trigger each other from re-entering. Methods that check
 * InvokeRequired post themselves to the UI thread first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AgtAppUtilClass;
using TestStepLib;
using TestStepLib.Objects;
using ZenriVio.Framework;

namespace ZenriVio
{
	/// <summary>
	/// TestHarness.Helpers.cs - the helpers the window's own code calls: tabs, buttons, the
	/// results list and trial details, the report view, runs, the set-up panel and app events.
	/// </summary>
	public partial class TestHarness : System.Windows.Forms.Form, IMRUClient, TestStepLib.Customizations.IFrameworkExtension, IAnalysis, ITests
	{
		#region - Tabs, task flow, status -
		/// <summary>
		/// Shows a tab (if the current access level offers it).
		/// </summary>
		private void SelectTab(TabPage tab)
		{
			// A tab that is null or not in the control right now is ignored instead of being added
			// or selected.
			if (tab == null || !tabControl.TabPages.Contains(tab))
			{
				return;
			}
			// Setting SelectedTab to the tab already shown raises no SelectedIndexChanged, so the
			// handler is called directly to rebuild that tab's content.
			if (tabControl.SelectedTab == tab)
			{
				tabControl_SelectedIndexChanged(tabControl, EventArgs.Empty);
			}
			else
			{
				tabControl.SelectedTab = tab;
			}
		}

		/// <summary>
		/// The task-flow button of the shown tab is the checked one.
		/// </summary>
		private void mUpdateTaskFlowButtons()
		{
			TabPage tab = tabControl.SelectedTab;
			btnTaskFlowSetupEnvironment.Checked = tab == tabSetupEnvironment;
			btnTaskFlowSelectTests.Checked = tab == tabTestSelection;
			btnTaskFlowConfigTests.Checked = tab == tabConfigureTest;
			btnTaskFlowConnect.Checked = tab == tabConnect;
			// These two buttons stay disabled while their tabs are not in the control.
			btnTaskFlowConfigTests.Enabled = tabControl.TabPages.Contains(tabConfigureTest);
			btnTaskFlowConnect.Enabled = tabControl.TabPages.Contains(tabConnect);
		}

		/// <summary>
		/// Re-runs the tab-change handler on the shown tab, which rebuilds its content without
		/// switching tabs.
		/// </summary>
		private void RefreshCurrentTab()
		{
			tabControl_SelectedIndexChanged(tabControl, EventArgs.Empty);
		}

		/// <summary>
		/// Rebuilds the results list and details first, then re-runs the handler of the shown tab.
		/// </summary>
		private void RefreshGui()
		{
			UpdateTestResults();
			RefreshCurrentTab();
		}

		private void SetMainStatus(string text)
		{
			// Update repaints the status bar at once, so the text appears even while the UI thread
			// stays busy, as it does during the run call in mRunTests.
			statusMain.Text = text;
			statusBar1.Update();
		}

		/// <summary>
		/// View > Preferences (and the links that open one of its tabs).
		/// </summary>
		private void ShowPreferences(frmPreferences.ePreferenceTab tab)
		{
			// The same preferences form is reused across calls, so it is synced with the current
			// settings before each modal showing.
			mPreferencesForm.SyncSettings();
			mPreferencesForm.SelectTab(tab);
			mPreferencesForm.StartPosition = FormStartPosition.CenterParent;
			mPreferencesForm.ShowDialog(this);
		}

		/// <summary>
		/// Shows or closes the task-flow pane (closed: neither the pane nor its minimized bar).
		/// </summary>
		private void ShowTaskFlow(bool show, bool byUser)
		{
			mShowTaskFlow = show;
			// The minimized bar is always hidden here, so hiding by this path leaves neither the
			// pane nor the bar.
			mTaskFlowClosed = !show;
			mShowPanelTaskFlow(show);
			mShowPanelMinimizedTaskFlow(false);
			splitter1.Visible = show;
			// Only a user's choice is stored in mPreHtmlReportViewTaskFlow; calls made by the code
			// itself leave it as it was.
			if (byUser)
			{
				mPreHtmlReportViewTaskFlow = show;
			}
			mnuViewTaskFlow.Checked = show;
		}

		private void mShowTestSelectionTree(bool show)
		{
			panelTestSelection.Visible = show;
			splitter2.Visible = show;
			mnuViewTestTree.Checked = show;
		}

		/// <summary>
		/// The project name and the dirty mark in the title.
		/// </summary>
		private void mHandleDirtyIndicator()
		{
			// The title is the base title, then " - " and the project name if one is set, then
			// DIRTY_INDICATOR if dirty; with base "X", project "P" and dirty it is "X - P"
			// followed by the indicator.
			string projectName = Settings.GetInstance().UserProjectName;
			string title = mBaseTitle;
			if (!string.IsNullOrEmpty(projectName))
			{
				title += " - " + projectName;
			}
			if (mIsDirty)
			{
				title += DIRTY_INDICATOR;
			}
			// The title is built on the calling thread; off the UI thread BeginInvoke posts only
			// the assignment and does not wait for it.
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(delegate { Text = title; }));
			}
			else
			{
				Text = title;
			}
		}

		/// <summary>
		/// Remembers the proportions of the result details (height) and images (width).
		/// </summary>
		private void mSaveRatios()
		{
			// Each ratio is the panel's share of its parent; a 150-pixel panel in a 600-pixel
			// parent gives 0.25. A missing or zero-sized parent is skipped so no NaN or infinity
			// is stored.
			Control parent = panelResultDetails.Parent;
			if (parent != null && parent.Height > 0)
			{
				mRatioHDetailsForm = panelResultDetails.Height / (double)parent.Height;
			}
			parent = panelResultImages.Parent;
			if (parent != null && parent.Width > 0)
			{
				mRatioWImgDetailsForm = panelResultImages.Width / (double)parent.Width;
			}
		}
		#endregion

		#region - Buttons -
		/// <summary>
		/// Does nothing until the test viewer exists; UpdatingButtons stays set for the whole
		/// update and is cleared in finally even if a step throws.
		/// </summary>
		private void UpdateButtons()
		{
			if (mTestViewer == null)
			{
				return;
			}
			UpdatingButtons = true;
			try
			{
				bool debug = UserDebugMode;
				radioDebugMode.Checked = debug;
				radioCompliance.Checked = !debug;

				// The checked count is kept in mNumCheckedTests as well as used for the buttons
				// and status text below.
				mNumCheckedTests = mTestViewer.GetCheckedTestList().Count;
				bool running = mTestManager != null && mTestManager.IsRunning;
				bool fullAccess = ProjectManager.Instance.Access == ProjectAccess.ReadAndWrite;
				// The run buttons need at least one checked test, no run in progress and
				// read-write access; the task-flow run button depends on access alone.
				bool canRun = mNumCheckedTests > 0 && !running && fullAccess;
				btnRunTests.Enabled = canRun;
				btnRunCheckedTests.Enabled = canRun;
				btnRunTestsRunTests.Enabled = canRun;
				btnRunTestsFromConnect.Enabled = canRun;
				btnTaskFlowRunTests.Enabled = fullAccess;
				// Running a branch needs a selected tree node rather than checked tests.
				btnRunBranch.Enabled = tvctlTests.SelectedNode != null && !running && fullAccess;
				btnConfigure.Enabled = tabControl.TabPages.Contains(tabConfigureTest);
				btnSaveProject.Enabled = fullAccess;
				btnNewDevice.Enabled = !running;
				btnOpenProject.Enabled = !running;
				// With 4 tabs, index 0 disables Back and enables Forward, and index 3 enables Back
				// and disables Forward.
				btnBack.Enabled = tabControl.SelectedIndex > 0;
				btnForward.Enabled = tabControl.SelectedIndex < tabControl.TabCount - 1;
				// 1 gives "1 test checked"; 0 or 2 give "0 tests checked" or "2 tests checked".
				statusTestsSelected.Text = mNumCheckedTests + " test" + (mNumCheckedTests == 1 ? "" : "s") + " checked";
				statusConfig.Text = debug ? "Debug" : "Compliance";
				UpdateReportButtons();
			}
			finally
			{
				UpdatingButtons = false;
			}
		}

		private void UpdateReportButtons()
		{
			// Results exist only when the report is set and holds at least one reported test;
			// deleting depends instead on a selected row and write access.
			bool hasResults = mComplianceReport != null && mComplianceReport.ReportedTests.Count > 0;
			btnResults.Enabled = hasResults;
			btnViewResults.Enabled = hasResults;
			btnDeleteSelectedResults.Enabled = lstResults.SelectedItems.Count > 0
				&& ProjectManager.Instance.Access == ProjectAccess.ReadAndWrite;
			btnPrintPreview.Enabled = hasResults;
			btnPrintSilent.Enabled = hasResults;
			mnuViewHTMLReport.Enabled = hasResults;
		}
		#endregion

		#region - Test tree events -
		private void mTestViewer_CheckChanged(object sender, TestTreeViewer.CheckChangedEventArgs e)
		{
			// A nested CheckChanged raised by the calls below returns at once; the flag is cleared
			// in finally.
			if (InsideCheckChanged)
			{
				return;
			}
			InsideCheckChanged = true;
			try
			{
				// Checks made while a project loads do not mark the project dirty.
				if (!mLoadingProject)
				{
					Dirty = true;
				}
				UpdateButtons();
				mUpdateConnectivityInfo();
				mUpdateRunTestInfo();
				// When only checked configurations are shown, the settings tree depends on the
				// check state and must be rebuilt.
				if (mViewCheckedConfigsOnly)
				{
					RefreshTestSettingsTree();
				}
			}
			finally
			{
				InsideCheckChanged = false;
			}
		}

		private void mTestViewer_SelectionChanged(object sender, TestTreeViewer.SelectionChangedEventArgs e)
		{
			// UpdateTestDescription blanks the name label for a null test, so a selected group's
			// long name is written after it, not before.
			UpdateTestDescription(e.Test);
			if (e.Test == null && e.Group != null)
			{
				lblSelectedTestName.Text = e.Group.LongName;
			}
			UpdateButtons();
		}

		/// <summary>
		/// The description pane of the Select Tests tab (null: nothing selected).
		/// </summary>
		private void UpdateTestDescription(Test test)
		{
			// Both fields take the test, null included.
			mSelectedTest = test;
			mActiveTest = test;
			if (test == null)
			{
				lblSelectedTestName.Text = string.Empty;
				txtTestDescription.Text = string.Empty;
				lblUnavailable.Visible = false;
				btnConfigureTest.Enabled = false;
				return;
			}
			lblSelectedTestName.Text = test.Header.Name;
			string text = test.Header.Description;
			// The reference, when set, follows the description after a blank line.
			if (!string.IsNullOrEmpty(test.Header.Reference))
			{
				text += "\r\n\r\nReference: " + test.Header.Reference;
			}
			txtTestDescription.Text = text;
			lblUnavailable.Visible = !test.Available;
			// An unavailable test shows "Unavailable: " and its header's disable reason; an
			// available one shows nothing.
			lblUnavailable.Text = test.Available ? string.Empty : "Unavailable: " + test.Header.DisableReason;
			btnConfigureTest.Enabled = tabControl.TabPages.Contains(tabConfigureTest);
		}
		#endregion

		#region - Connect / Run Tests tabs -
		/// <summary>
		/// The physical connections the checked tests need (the tags their headers start in), in
		/// run order.
		/// </summary>
		private List<ConnectionDefinition> mGetRequiredConnections(out int numChecked)
		{
			// Connections keep the order of first use among the checked tests; tags A, B, A give
			// [A, B]. numChecked is set before the early return, so it is right even with no
			// connection definitions.
			List<ConnectionDefinition> connections = new List<ConnectionDefinition>();
			List<int> ids = mTestViewer.GetCheckedTestList();
			numChecked = ids.Count;
			if (mConnectionDefs == null)
			{
				return connections;
			}
			foreach (int id in ids)
			{
				Test test = mTestList.GetTest(id);
				// A test not in the list, a test with no starting tag, or a tag the definitions
				// return null for adds no connection.
				string tag = test == null ? null : test.Header.StartingConfigTag;
				ConnectionDefinition connection = string.IsNullOrEmpty(tag) ? null : mConnectionDefs[tag];
				if (connection != null && !connections.Contains(connection))
				{
					connections.Add(connection);
				}
			}
			return connections;
		}

		/// <summary>
		/// The Connect tab: how many connections the checked tests need and the instructions of the
		/// first one.
		/// </summary>
		private void mUpdateConnectivityInfo()
		{
			if (mTestViewer == null || InsideUpdateConnect)
			{
				return;
			}
			// Off the UI thread the update is posted with BeginInvoke and runs later; the re-entry
			// flag is only set on the UI thread.
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(mUpdateConnectivityInfo));
				return;
			}
			InsideUpdateConnect = true;
			try
			{
				int numChecked;
				List<ConnectionDefinition> connections = mGetRequiredConnections(out numChecked);
				lblConnectionNumTestsChecked.Text = "You have checked " + numChecked + " test" + (numChecked == 1 ? "" : "s") + " to run.";
				// 1 gives the singular text; any other count, 0 included, gives "N Different
				// physical configurations are required".
				lblNumPhysicalConnections.Text = connections.Count == 1 ? "1 physical configuration is required" :
					connections.Count + " Different physical configurations are required";
				// Only the first needed connection gets its instructions shown; it is kept in
				// mFirstConnection.
				mFirstConnection = connections.Count > 0 ? connections[0] : null;
				panelCompletedInstructions.Visible = mFirstConnection != null;
				if (mFirstConnection != null)
				{
					lblFirstConnection.Text = "Instructions For: " + mFirstConnection.LongUserName;
					// The completed box is checked when the stored current connection equals the
					// first connection's tag.
					chkCompletedConnectivity.Checked = Settings.GetInstance().CurrentConnnection == mFirstConnection.Tag;
					// Instructions load only when the web view exists and the definition names a
					// file, which is looked up in ConnectivityHelpDir.
					if (mWebConnectHTML != null && !string.IsNullOrEmpty(mFirstConnection.HtmlInstructions))
					{
						mWebConnectHTML.SetReport(Path.Combine(Settings.GetInstance().ConnectivityHelpDir, mFirstConnection.HtmlInstructions));
						mWebConnectHTML.NavigateToReport();
					}
				}
				else
				{
					lblFirstConnection.Text = "No physical connection is required.";
				}
			}
			finally
			{
				InsideUpdateConnect = false;
			}
		}

		/// <summary>
		/// The Run Tests tab: the checked tests, the connections they need and the current one.
		/// </summary>
		private void mUpdateRunTestInfo()
		{
			if (mTestViewer == null || InsideUpdateRunTestInfo)
			{
				return;
			}
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(mUpdateRunTestInfo));
				return;
			}
			InsideUpdateRunTestInfo = true;
			try
			{
				int numChecked;
				List<ConnectionDefinition> connections = mGetRequiredConnections(out numChecked);
				// 0 gives "(No Tests Are Selected)", 1 gives "Run 1 Test" and 5 gives "Run 5
				// Tests".
				lblRunTestTitle.Text = numChecked == 0 ? "(No Tests Are Selected)" : "Run " + numChecked + " Test" + (numChecked == 1 ? "" : "s");
				lblRunTestNumChecked.Text = numChecked + " test" + (numChecked == 1 ? " is" : "s are") + " checked.";
				lblRunTestsNumConnections.Text = connections.Count == 1 ? "1 physical configuration is required" :
					connections.Count + " Different physical configurations are required";
				// The current connection is shown by its tag unless the definitions know that tag,
				// in which case its long name is shown.
				string current = Settings.GetInstance().CurrentConnnection;
				if (mConnectionDefs != null && !string.IsNullOrEmpty(current) && mConnectionDefs[current] != null)
				{
					current = mConnectionDefs[current].LongUserName;
				}
				lblRunTestsCurrentConnection.Text = "The current physical configuration is: " + current;
				UpdateButtons();
			}
			finally
			{
				InsideUpdateRunTestInfo = false;
			}
		}
		#endregion

		#region - Runs -
		private void mRunCheckedTests()
		{
			// With nothing checked, the user is told so and taken to the Select Tests tab instead
			// of starting a run.
			if (mTestViewer.GetCheckedTestList().Count == 0)
			{
				RemoteAppUtils.AssertLocal();
				UserMsg.Tell(this, "No tests are checked. Check the tests to run on the 'Select Tests' tab.", "No Tests Checked", UserMsg.EMsgType.Informational);
				SelectTab(tabTestSelection);
				return;
			}
			// Null asks mRunTests to run the checked tests.
			mRunTests(null);
		}

		/// <summary>
		/// Runs tests through the TestManager (testIds null: the checked tests), then keeps the
		/// results in the scratch-pad project and shows them.
		/// </summary>
		private void mRunTests(List<int> testIds)
		{
			// A run already in progress or an explicit empty ID list starts nothing.
			if (mTestManager.IsRunning)
			{
				return;
			}
			if (testIds != null && testIds.Count == 0)
			{
				return;
			}
			SetMainStatus("Running tests");
			UpdateButtons();
			// The finally clears the status even if the run throws, but the exception then skips
			// saving and the refresh below.
			try
			{
				if (testIds == null)
				{
					mTestManager.RunCheckedTests();
				}
				else
				{
					mTestManager.RunTests(testIds);
				}
			}
			finally
			{
				SetMainStatus(string.Empty);
			}
			// After the run returns the results are saved to the scratch-pad project, the run is
			// ended and the list rebuilt; the report tab is shown only when a test was reported.
			SaveScratchPadProject(RECOVERY_MSG);
			RunEnded();
			UpdateTestResults();
			if (mComplianceReport.ReportedTests.Count > 0)
			{
				SelectTab(tabReport);
			}
			UpdateButtons();
		}

		private void mClearAllResults()
		{
			mComplianceReport.ClearResults();
			// The trial-details selection is cleared before the results are rebuilt.
			tabTrialDetails.SelectedTab = null;
			UpdateTestResults();
		}
		#endregion

		#region - Results -
		private void UpdateTestResults()
		{
			if (InvokeRequired)
			{
				// Invoke, unlike the BeginInvoke used elsewhere, makes the caller wait until the
				// results are rebuilt.
				Invoke(new MethodInvoker(UpdateTestResults));
				return;
			}
			// The list is rebuilt first, then the details are forced because the rows changed,
			// then the buttons, which depend on the report.
			ShowResultsList();
			mForceUpdateResultDetails();
			UpdateButtons();
		}

		/// <summary>
		/// Selects the row of a test's result in the results list.
		/// </summary>
		private void SelectResult(Test test)
		{
			if (test == null)
			{
				return;
			}
			if (InvokeRequired)
			{
				// The test is captured and the call repeated synchronously on the UI thread.
				Invoke(new MethodInvoker(delegate { SelectResult(test); }));
				return;
			}
			// Every row's selection is set, so rows of other tests are deselected and each row
			// with the test's ID is selected and scrolled into view.
			foreach (ListViewItem item in lstResults.Items)
			{
				ReportedTest reportedTest = item.Tag as ReportedTest;
				bool match = reportedTest != null && reportedTest.TestDescription.TestID == test.Header.ID;
				item.Selected = match;
				if (match)
				{
					item.EnsureVisible();
				}
			}
		}

		/// <summary>
		/// The tooltip of a results (or details) row: its columns, one per line.
		/// </summary>
		private string GetListItemTooltip(ListViewItem item, ListView list, bool withHeadings)
		{
			// Empty columns are skipped and the trailing newline trimmed; columns "Name" and
			// "Result" with a row "T1" and "" give "Name: T1" with headings.
			string tip = string.Empty;
			for (int i = 0; i < item.SubItems.Count; i++)
			{
				string text = item.SubItems[i].Text;
				if (string.IsNullOrEmpty(text))
				{
					continue;
				}
				if (withHeadings && i < list.Columns.Count && !string.IsNullOrEmpty(list.Columns[i].Text))
				{
					tip += list.Columns[i].Text + ": ";
				}
				tip += text + "\n";
			}
			return tip.TrimEnd('\n');
		}

		private void mForceUpdateResultDetails()
		{
			mUpdateResultDetails(true);
		}

		/// <summary>
		/// The details of the selected result: a Summary tab when it has several trials, then one
		/// tab per stored extreme trial (as many as the view filter shows).
		/// </summary>
		private void mUpdateResultDetails(bool force)
		{
			// Details are shown only for exactly one selected row; none or several give null.
			ReportedTest reportedTest = lstResults.SelectedItems.Count == 1 ? lstResults.SelectedItems[0].Tag as ReportedTest : null;
			// Without force, the same result as last time returns without rebuilding the tabs.
			if (!force && reportedTest == sLastSelected)
			{
				return;
			}
			sLastSelected = reportedTest;
			// The flag is set while the tabs are cleared and rebuilt and cleared in finally,
			// before mShowTrial runs.
			mInUpdateResultDetails = true;
			try
			{
				tabTrialDetails.TabPages.Clear();
				lstResultDetails.Items.Clear();
				lstTrialSummaryDetails.Items.Clear();
				mClearResultImages();
				if (reportedTest == null)
				{
					// Several selected rows and no selected row get different texts.
					lblSelectedResultName.Text = lstResults.SelectedItems.Count > 1 ? "Several results are selected." : string.Empty;
					panelTrialSummaryOverview.Visible = false;
					return;
				}
				lblSelectedResultName.Text = reportedTest.TestDescription.TestName;
				bool multipleTrials = reportedTest.TrialSummary.NumTrials > 1;
				panelTrialSummaryOverview.Visible = multipleTrials;
				if (multipleTrials)
				{
					// The summary tab has no Tag, which is how mShowTrial tells it from a trial
					// tab.
					TabPage summary = new TabPage(SUMMARY_TAB_CAPTION);
					tabTrialDetails.TabPages.Add(summary);
					lblTrialSummaryNumTrials.Text = reportedTest.TrialSummary.NumPassedTrials + " of " + reportedTest.TrialSummary.NumTrials + " Trials Passed";
					lblViewFilterExtremeNTrials2.Text = "Extreme " + ComplianceReporter.ViewFilterExtremeNTrials;
				}
				// With several trials the view filter's count is used, at least 1; a filter of 0
				// gives one trial tab, 3 gives up to three. A single-trial result always asks for
				// 1.
				List<ReportedTestTrial> trials = reportedTest.ReportedTestTrials.GetExtremeStoredTrialResults(
					multipleTrials ? Math.Max(1, ComplianceReporter.ViewFilterExtremeNTrials) : 1);
				foreach (ReportedTestTrial trial in trials)
				{
					TabPage page = new TabPage("Trial " + trial.TrialNumOneBased);
					page.Tag = trial;
					page.ImageIndex = TestImages.GetTestStateImage(trial.SummaryPassed ? Test.TestState.PASS : Test.TestState.FAIL);
					tabTrialDetails.TabPages.Add(page);
					if (multipleTrials)
					{
						// A summary row holds the trial number, the actual text, the margin to one
						// decimal with "%" when numeric (12.34 gives "12.3%") and the trial's
						// label, with the tab's pass or fail image.
						ListViewItem row = new ListViewItem(new string[] { trial.TrialNumOneBased.ToString(), trial.SummaryActualText,
							trial.SummaryIsNumeric ? trial.SummaryDoubleMargin.ToString("0.0") + "%" : string.Empty, "Trial " + trial.TrialNumOneBased },
							page.ImageIndex);
						row.Tag = trial;
						lstTrialSummaryDetails.Items.Add(row);
					}
				}
				// The link points at the first trial returned, or is blank when there is none.
				ReportedTestTrial extreme = trials.Count > 0 ? trials[0] : null;
				lnkTrialSummaryExtremeTrial.Tag = extreme;
				lnkTrialSummaryExtremeTrial.Text = extreme == null ? string.Empty : "Trial " + extreme.TrialNumOneBased;
				columnHeader8.Text = "Margin";
				int index = 0;
				// A previous tab index is kept only on a non-forced rebuild when it is above 0 and
				// still in range; last index 2 with 4 tabs keeps tab 2, otherwise the first tab is
				// shown.
				if (mLastSelectedTrialIndex > 0 && mLastSelectedTrialIndex < tabTrialDetails.TabCount && !force)
				{
					index = mLastSelectedTrialIndex;
				}
				if (tabTrialDetails.TabCount > 0)
				{
					tabTrialDetails.SelectedIndex = index;
				}
			}
			finally
			{
				mInUpdateResultDetails = false;
			}
			// With no tabs SelectedTab is null and mShowTrial returns at once.
			mShowTrial(tabTrialDetails.SelectedTab);
		}

		/// <summary>
		/// Moves the details controls onto a trial tab and fills them: the summary's trial list, or
		/// the trial's items and images.
		/// </summary>
		private void mShowTrial(TabPage page)
		{
			if (page == null)
			{
				return;
			}
			// The index is remembered for the next non-forced rebuild.
			mLastSelectedTrialIndex = tabTrialDetails.SelectedIndex;
			page.SuspendLayout();
			// One set of details controls serves every tab; adding them to this page's Controls
			// moves them off the page they were on.
			page.Controls.Add(lstResultDetails);
			page.Controls.Add(lstTrialSummaryDetails);
			page.Controls.Add(splitterResultDetails);
			page.Controls.Add(panelResultImages);
			page.ResumeLayout();
			ReportedTestTrial trial = page.Tag as ReportedTestTrial;
			// A tab without a trial Tag is the summary and shows the trial list.
			lstTrialSummaryDetails.Visible = trial == null;
			lstResultDetails.Visible = trial != null;
			// Images show only for a trial that has them while the view filter allows images.
			panelResultImages.Visible = splitterResultDetails.Visible = trial != null && trial.HasImages && ComplianceReporter.ViewFilterShowImages;
			lstResultDetails.Items.Clear();
			mClearResultImages();
			if (trial == null)
			{
				lstTrialSummaryDetails.BringToFront();
				return;
			}
			lstResultDetails.BeginUpdate();
			foreach (ReportedTestTrialItem item in trial.ReportedTestTrialItems)
			{
				// Items without a descriptor are skipped; ActualText is shown when set, otherwise
				// ActualValue.
				if (item == null || string.IsNullOrEmpty(item.ActualDescriptor))
				{
					continue;
				}
				string value = item.ActualText == null ? item.ActualValue : item.ActualText;
				lstResultDetails.Items.Add(new ListViewItem(new string[] { item.ActualDescriptor, value }));
			}
			lstResultDetails.EndUpdate();
			lstResultDetails.BringToFront();
			if (panelResultImages.Visible)
			{
				// Pictures are stacked top to bottom, 4 pixels apart, at least 50 wide and three
				// quarters as high; a 204-pixel panel gives 200 by 150, the next at top 154.
				int top = 0;
				foreach (ReportedTestTrialItem item in trial.ReportedTestTrialImageItems)
				{
					// Image files are resolved against the project folder; files that are missing
					// are skipped.
					string file = Utils.GetFile(Settings.GetInstance().ProjectDir, item.ImageFile);
					if (file == null || !File.Exists(file))
					{
						continue;
					}
					PictureBox picture = new PictureBox();
					picture.SizeMode = PictureBoxSizeMode.Zoom;
					picture.Width = Math.Max(50, panelResultImages.ClientSize.Width - 4);
					picture.Height = picture.Width * 3 / 4;
					picture.Top = top;
					// Image.FromFile keeps the file open until the image is disposed, which
					// mClearResultImages does.
					picture.Image = Image.FromFile(file);
					picture.Tag = file;
					picture.Cursor = Cursors.Hand;
					picture.Click += mResultImage_Click;
					panelResultImages.Controls.Add(picture);
					top += picture.Height + 4;
				}
			}
		}

		/// <summary>
		/// A click on a result image shows it large.
		/// </summary>
		private void mResultImage_Click(object sender, EventArgs e)
		{
			PictureBox picture = (PictureBox)sender;
			// One viewer window is reused and created again only after it has been disposed; it
			// opens modeless with this form as owner.
			if (mShowImage == null || mShowImage.IsDisposed)
			{
				mShowImage = new ShowImage();
			}
			mShowImage.SetImage((string)picture.Tag, lblSelectedResultName.Text);
			mShowImage.Show(this);
			mShowImage.BringToFront();
		}

		private void mClearResultImages()
		{
			// Controls.Clear disposes neither the pictures nor their images, so the images are
			// disposed first.
			foreach (Control c in panelResultImages.Controls)
			{
				PictureBox picture = c as PictureBox;
				if (picture != null && picture.Image != null)
				{
					picture.Image.Dispose();
				}
			}
			panelResultImages.Controls.Clear();
		}

		/// <summary>
		/// Writes the HTML report of the results and shows it in the report view.
		/// </summary>
		private void ViewReport()
		{
			// The report file is written before the web view is pointed at it.
			mComplianceReport.SaveReport();
			mWebReport.SetReport(Settings.GetInstance().GetReportFile());
			mWebReport.NavigateToReport();
		}

		/// <summary>
		/// The HTML report, for the selected result.
		/// </summary>
		private void ViewSelectedHTML()
		{
			SelectTab(tabHtmlReport);
		}
		#endregion

		#region - Plug-in: set-up panel, app events -
		/// <summary>
		/// The plug-in's device-description panel (a plain one when it has none) on the Set Up
		/// tab; its test filter applies to the test tree.
		/// </summary>
		private void mCreateNewDeviceDescription()
		{
			// The old panel is removed and disposed before a new one replaces it.
			if (mCustomDeviceDescription != null)
			{
				tabSetupEnvironment.Controls.Remove(mCustomDeviceDescription);
				mCustomDeviceDescription.Dispose();
			}
			List<Type> types = CustomTypes.GetPluginTypes(typeof(CustomDeviceDescription));
			// The first plug-in type derived from CustomDeviceDescription is created with its
			// parameterless constructor; with none, the base panel is used.
			mCustomDeviceDescription = types.Count > 0 ? (CustomDeviceDescription)Activator.CreateInstance(types[0]) : new CustomDeviceDescription();
			mCustomDeviceDescription.Dock = DockStyle.Fill;
			tabSetupEnvironment.Controls.Add(mCustomDeviceDescription);
			mCustomDeviceDescription.TestFilterChanged += mCustomDeviceDescription_TestFilterChanged;
			// Each persistable control on the new panel has its ResetConnection event wired.
			foreach (Control c in mCustomDeviceDescription.GetPersistableControlList())
			{
				((IPersistableControl)c).ResetConnection += mConfigs_ResetConnection;
			}
		}

		/// <summary>
		/// The panel's test filter: the tree offers only the tests it allows (none for an empty
		/// one), checks exactly those when the panel asks, and its root shows the filter. When
		/// checked tests would go, the user may refuse the new set-up (Cancel).
		/// </summary>
		private void mCustomDeviceDescription_TestFilterChanged(object sender, TestFilterChangedEventArgs e)
		{
			// Nested filter changes, and changes before the test tree exists, are ignored.
			if (mInTestFilterChanged || mTestTree == null)
			{
				return;
			}
			mInTestFilterChanged = true;
			try
			{
				List<int> allowed = new List<int>(e.Filter.AllowedTests);
				// The checked IDs are read before the viewer is re-initialised, so they can be
				// checked again afterwards.
				List<int> checkedIds = mTestViewer.GetCheckedTestList();
				// The user is asked only when the event allows it, no project is loading and the
				// difference list of checked and allowed IDs is not empty; No cancels and leaves
				// the tree as it was.
				if (e.AskUser && !mLoadingProject && Utils.DifferenceList(checkedIds, allowed).Count > 0
					&& UserMsg.Ask(this, "This set-up does not offer all of the checked tests; they will be unchecked. Change the set-up?",
						"Change Set Up?", MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1) == DialogResult.No)
				{
					e.Cancel = true;
					return;
				}
				// The filter goes to both the tree and the viewer; Init rebuilds the nodes, and
				// the first root is expanded to the configured depth.
				mTestTree.SetTestFilter(e.Filter.AllowedTests, true);
				mTestViewer.SetTestFilter(e.Filter);
				mTestViewer.Init();
				if (tvctlTests.Nodes.Count > 0)
				{
					mExpandTree(tvctlTests.Nodes[0], mAppInfo.FullyExpandedTestTreeLevels);
				}
				// The allowed tests are checked when the panel asks for them, otherwise the
				// previously checked ones.
				mTestViewer.CheckTestList(e.SelectAllowedTests ? allowed : checkedIds);
				mUpdateTestAvailability(false);
				UpdateTreeNodes();
				UpdateButtons();
			}
			finally
			{
				mInTestFilterChanged = false;
			}
		}

		private void mCreateAndConnectAppEvents()
		{
			mAppEventConnector.CreateEventSinks();
		}

		private void mDisconnectAppEvents()
		{
			// Events tied to the test manager are disconnected only when one exists, then every
			// sink.
			if (mTestManager != null)
			{
				mAppEventConnector.DisconnectEvents(this, mTestManager);
			}
			mAppEventConnector.DisconnectAllEventSinks();
		}

		/// <summary>
		/// The configuration variables of the Set Up tab's persistable controls (for the
		/// documentation and the remote interface); filterForRemoteDocs keeps those of public
		/// configurations only.
		/// </summary>
		public List<Agilent.Velmevio.AppFW.Remote.ConfigInfo> GetSetupTabConfigInfo(bool filterForRemoteDocs)
		{
			List<Agilent.Velmevio.AppFW.Remote.ConfigInfo> infos = new List<Agilent.Velmevio.AppFW.Remote.ConfigInfo>();
			// No panel gives an empty list; controls without a configuration variable are skipped.
			if (mCustomDeviceDescription == null)
			{
				return infos;
			}
			foreach (Control c in mCustomDeviceDescription.GetPersistableControlList())
			{
				IPersistableControl pc = (IPersistableControl)c;
				if (string.IsNullOrEmpty(pc.ConfigVar))
				{
					continue;
				}
				// Whether a variable is public comes from the test tree's group; with
				// filterForRemoteDocs only public ones are kept.
				bool isPublic = mTestTree.Group.IsConfigPublic(pc.ConfigVar);
				if (filterForRemoteDocs && !isPublic)
				{
					continue;
				}
				// A null choice list becomes an empty read-only collection, and every entry is
				// filed under "Set Up".
				string[] choices = pc.RemoteChoiceList ?? new string[0];
				infos.Add(new Agilent.Velmevio.AppFW.Remote.ConfigInfo("Set Up", pc.ConfigVar,
					new System.Collections.ObjectModel.ReadOnlyCollection<string>(choices),
					pc.RemoteLabel, pc.RemoteDescription, pc.DebugOnly, isPublic));
			}
			return infos;
		}

		private Agilent.Velmevio.AppFW.Remote.TestInfo[] mMakeTestInfo(List<Test> tests)
		{
			// One entry per test, in the list's order, holding its header ID and name.
			List<Agilent.Velmevio.AppFW.Remote.TestInfo> infos = new List<Agilent.Velmevio.AppFW.Remote.TestInfo>();
			foreach (Test test in tests)
			{
				infos.Add(new Agilent.Velmevio.AppFW.Remote.TestInfo(test.Header.ID, test.Header.Name));
			}
			return infos.ToArray();
		}
		#endregion
	}
}
