/*
 * Handles the main window's UI events: the View, Help and debug menus, the test tree and its
 * context menu, the toolbar, the task-flow buttons, the tabs, the settings tree, the result list
 * and the trial tabs. Many handlers only route to shared members of the partial class, such as
 * SelectTab, mRunTests, mRunCheckedTests and UpdateContextMenus. As a result, one action reached
 * from a menu, a toolbar button or a key follows the same path. Every tab change funnels through
 * tabControl_SelectedIndexChanged, which refreshes the shown tab and then the task-flow and
 * toolbar buttons. The delete handlers save the scratch-pad project before refreshing the result
 * list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AgtAppUtilClass;
using TestStepLib;
using ZenriVio.Framework;

namespace ZenriVio
{
	/// <summary>
	/// TestHarness.Handlers.cs - the handlers the designer (InitializeComponent) wires: menus,
	/// toolbar, task flow, tabs, the test and settings trees, the result lists.
	/// </summary>
	public partial class TestHarness : System.Windows.Forms.Form, IMRUClient, TestStepLib.Customizations.IFrameworkExtension, IAnalysis, ITests
	{
		#region - View menu -
		/// <summary>
		/// Syncs the check marks just before the View menu opens. The HTML report entry is enabled
		/// only once the compliance report holds at least one reported test.
		/// </summary>
		private void menuItem2_Popup(object sender, System.EventArgs e)
		{
			mnuViewTaskFlow.Checked = mShowTaskFlow;
			mnuViewTestTree.Checked = mShowTestTree;
			mnuViewToolbar.Checked = toolbarMain.Visible;
			mnuViewHTMLReport.Enabled = mComplianceReport.ReportedTests.Count > 0;
		}

		private void mnuViewOptions_Click(object sender, System.EventArgs e)
		{
			SelectTab(tabConfigureTest);
		}

		private void mnuViewHTMLReport_Click(object sender, System.EventArgs e)
		{
			SelectTab(tabHtmlReport);
		}

		private void mnuViewTaskFlow_Click(object sender, System.EventArgs e)
		{
			// Toggles relative to mShowTaskFlow, the same flag the View menu's check mark reads.
			ShowTaskFlow(!mShowTaskFlow, true);
		}

		private void mnuViewTestTree_Click(object sender, System.EventArgs e)
		{
			// The flag is flipped first, so the next popup's check mark matches what is shown.
			mShowTestTree = !mShowTestTree;
			mShowTestSelectionTree(mShowTestTree);
		}

		private void mnuViewToolbar_Click(object sender, System.EventArgs e)
		{
			toolbarMain.Visible = !toolbarMain.Visible;
		}

		private void mnuViewPreferences_Click(object sender, System.EventArgs e)
		{
			ShowPreferences(frmPreferences.ePreferenceTab.SAVE_LOAD);
		}
		#endregion

		#region - Help menu -
		private void menuItem3_Popup(object sender, System.EventArgs e)
		{
			// Contents is enabled only when an application definition is loaded and names a help
			// file, so the click handler always has a non-null mAppInfo.
			mnuHelpContents.Enabled = mAppInfo != null && !string.IsNullOrEmpty(mAppInfo.HelpFile);
			UpdateContextMenus();
		}

		private void mnuHelpContents_Click(object sender, System.EventArgs e)
		{
			mLaunchAppDocument(mAppInfo.HelpFile);
		}

		private void mnuViewTestProcedure_Click(object sender, System.EventArgs e)
		{
			mLaunchAppDocument(mAppInfo.PdfUserManual);
		}

		/// <summary>
		/// Opens a document of the application (help file, test procedure), looked up in the
		/// application's program folder.
		/// </summary>
		private void mLaunchAppDocument(string document)
		{
			string file = Utils.GetFile(Settings.GetInstance().ProgramFilesAppDir, document);
			// A null path and a missing file both end in a warning rather than an exception.
			if (file == null || !File.Exists(file))
			{
				UserMsg.Tell("The document was not found:\n" + document, UserMsg.EMsgType.Warning);
				return;
			}
			try
			{
				Utils.Launch(file, Path.GetDirectoryName(file), false, true);
			}
			catch (Exception ex)
			{
				UserMsg.Tell("Unable to open " + file + ":\n" + ex.Message, UserMsg.EMsgType.Error);
			}
		}
		#endregion

		#region - Test tree and its context menu -
		private void tvctlTests_DoubleClick(object sender, System.EventArgs e)
		{
			Test test = mTestViewer.GetSelectedTest();
			// Switches to the Results tab only for a test that has a reported result. A group node
			// or an untested test does nothing.
			if (test != null && mComplianceReport.GetReportedTest(test.Header.ID) != null)
			{
				SelectTab(tabReport);
				SelectResult(test);
			}
		}

		private void tvctlTests_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A right click selects the node under the mouse, so the context menu acts on it.
			if (e.Button == MouseButtons.Right)
			{
				TreeNode node = tvctlTests.GetNodeAt(e.X, e.Y);
				if (node != null)
				{
					tvctlTests.SelectedNode = node;
				}
			}
		}

		private void tvctlTests_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The menu needs a selected node. A right click on empty space keeps the previous
			// selection, so the menu then acts on that node.
			if (e.Button == MouseButtons.Right && tvctlTests.SelectedNode != null)
			{
				UpdateContextMenus();
				mnuTest.Show(tvctlTests, new Point(e.X, e.Y));
			}
		}

		private void tvctlTests_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				// Enter reuses the double-click path, so it opens the result under the same
				// conditions.
				tvctlTests_DoubleClick(sender, e);
			}
		}

		private void mnuTest_Popup(object sender, System.EventArgs e)
		{
			UpdateContextMenus();
		}

		private void mnuRunSelectedTests_Click(object sender, System.EventArgs e)
		{
			// Passing true runs only the branch's tests that have no result yet. Retest and Run
			// Branch pass false to rerun them all.
			mRunTests(mGetBranchTestIds(tvctlTests.SelectedNode, true));
		}

		private void mnuRetest_Click(object sender, System.EventArgs e)
		{
			mRunTests(mGetBranchTestIds(tvctlTests.SelectedNode, false));
		}

		private void mnuRunAllTests_Click(object sender, System.EventArgs e)
		{
			List<int> ids = new List<int>();
			// Takes every available test in the manager's order, whatever is checked in the tree.
			foreach (Test test in mTestManager.AvailableTests)
			{
				ids.Add(test.Header.ID);
			}
			mRunTests(ids);
		}

		private void mnuSelectNone_Click(object sender, System.EventArgs e)
		{
			mTestViewer.CheckAllNodes(false);
		}

		private void mnuSelectAll_Click(object sender, System.EventArgs e)
		{
			mTestViewer.CheckAllNodes(true);
		}

		private void mnuSelectBranchOnly_Click(object sender, System.EventArgs e)
		{
			if (tvctlTests.SelectedNode == null)
			{
				return;
			}
			// Everything is unchecked first, so only the selected branch ends up checked.
			mTestViewer.CheckAllNodes(false);
			mTestViewer.DoRecursiveCheck(tvctlTests.SelectedNode, true);
		}

		/// <summary>
		/// Run > All Checked Tests.
		/// </summary>
		private void menuItem13_Click(object sender, System.EventArgs e)
		{
			mRunCheckedTests();
		}

		private void mnuRunBranch_Click(object sender, System.EventArgs e)
		{
			mRunTests(mGetBranchTestIds(tvctlTests.SelectedNode, false));
		}

		private void mnuViewSelectedResult_Click(object sender, System.EventArgs e)
		{
			tvctlTests_DoubleClick(sender, e);
		}

		private void mnuClearResults_Click(object sender, System.EventArgs e)
		{
			// The IDs are gathered before the prompt, and the prompt defaults to No.
			List<int> ids = mGetBranchTestIds(tvctlTests.SelectedNode, false);
			if (UserMsg.Ask(this, "Delete the results of the tests of this branch?", "Delete Results?",
				MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
			{
				return;
			}
			foreach (int id in ids)
			{
				// Tests in the branch that have no result are skipped.
				if (mComplianceReport.GetReportedTest(id) != null)
				{
					mComplianceReport.DeleteResultById(id);
				}
			}
			// The project is saved before the lists are rebuilt, so the project on disk and the
			// display agree.
			SaveScratchPadProject(UPDATING_PROJECT);
			UpdateTestResults();
		}

		private void mnuClearAll_Click(object sender, System.EventArgs e)
		{
			mClearReport(true);
		}

		/// <summary>
		/// The IDs of the displayable tests under a node of the test tree (the node itself when it
		/// is a test); withoutResultsOnly leaves out the tests that have results.
		/// </summary>
		private List<int> mGetBranchTestIds(TreeNode node, bool withoutResultsOnly)
		{
			List<int> ids = new List<int>();
			// No selection yields an empty list, so the run and clear commands then act on no
			// tests.
			if (node == null)
			{
				return ids;
			}
			Test test = node.Tag as Test;
			// Only leaf nodes tagged with a Test count. Example: group G with leaves A (has a
			// result) and B (none) gives [B] with withoutResultsOnly, and [A, B] in tree order
			// without it.
			if (test != null && node.Nodes.Count == 0)
			{
				if (!withoutResultsOnly || mComplianceReport.GetReportedTest(test.Header.ID) == null)
				{
					ids.Add(test.Header.ID);
				}
			}
			foreach (TreeNode child in node.Nodes)
			{
				ids.AddRange(mGetBranchTestIds(child, withoutResultsOnly));
			}
			return ids;
		}
		#endregion

		#region - Status bar, splitters, form -
		private void statusBar1_DoubleClick(object sender, System.EventArgs e)
		{
			// Outside debug mode, a double click on the status bar does nothing.
			if (AppDebug.GetDebug())
			{
				AppDebug.ShowDebugOutput();
			}
		}

		private void statusBar1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
		}

		/// <summary>
		/// The debug context menu is reached by a right click on the status bar in debug mode.
		/// </summary>
		private void statusBar1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && AppDebug.GetDebug())
			{
				mnuDebug.Show(statusBar1, new Point(e.X, e.Y));
			}
		}

		private void splitter2_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			mSaveRatios();
		}

		private void splitter5_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			mSaveRatios();
		}

		private void TestHarness_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && AppDebug.GetDebug())
			{
				mnuDebug.Show(this, new Point(e.X, e.Y));
			}
		}

		private void TestHarness_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		/// <summary>
		/// Keeps the result details and images at the proportions the user gave them.
		/// </summary>
		private void TestHarness_Resize(object sender, System.EventArgs e)
		{
			// A ratio of zero or less means none has been recorded yet. Resizing is also skipped
			// while the window is minimized.
			if (mRatioHDetailsForm <= 0 || WindowState == FormWindowState.Minimized || panelResultDetails == null)
			{
				return;
			}
			Control parent = panelResultDetails.Parent;
			if (parent != null && parent.Height > 0)
			{
				// Example: a parent 600 pixels high with a ratio of 0.4 gives a details panel 240
				// pixels high.
				panelResultDetails.Height = (int)(parent.Height * mRatioHDetailsForm);
			}
			// The image-width ratio is checked on its own, because it can be unset while the
			// height ratio is set.
			if (mRatioWImgDetailsForm > 0 && panelResultImages.Parent != null)
			{
				panelResultImages.Width = (int)(panelResultImages.Parent.Width * mRatioWImgDetailsForm);
			}
		}

		private void TestHarness_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			if (mAppInfo != null && !string.IsNullOrEmpty(mAppInfo.HelpFile))
			{
				mLaunchAppDocument(mAppInfo.HelpFile);
				// Handled is set only when help was opened; otherwise the request falls through to
				// default handling.
				hlpevent.Handled = true;
			}
		}

		private void panel1_SizeChanged(object sender, System.EventArgs e)
		{
		}

		private void panel1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		}

		private void label12_Click(object sender, System.EventArgs e)
		{
		}

		private void grpTestSelection_Enter(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region - Buttons of the tabs -
		private void btnMinimizeTestTree_Click(object sender, System.EventArgs e)
		{
			// Sets the flag to false rather than toggling it, unlike the View menu entry.
			mShowTestTree = false;
			mShowTestSelectionTree(false);
		}

		private void btnConfigureTest_Click(object sender, System.EventArgs e)
		{
			SelectTab(tabConfigureTest);
		}

		/// <summary>
		/// Configure Tests... on the Select Tests tab.
		/// </summary>
		private void button6_Click(object sender, System.EventArgs e)
		{
			SelectTab(tabConfigureTest);
		}

		private void btnRunCheckedTests_Click(object sender, System.EventArgs e)
		{
			// Only switches to the Run Tests tab; running starts from that tab's own button.
			SelectTab(tabPageRunTests);
		}

		private void btnViewResults_Click(object sender, System.EventArgs e)
		{
			SelectTab(tabReport);
		}

		private void btnSelectAllTests_Click(object sender, System.EventArgs e)
		{
			mTestViewer.CheckAllNodes(true);
		}

		private void btnDeselectAllTests_Click(object sender, System.EventArgs e)
		{
			mTestViewer.CheckAllNodes(false);
		}

		private void btnRunTestsRunTests_Click(object sender, System.EventArgs e)
		{
			mRunCheckedTests();
		}

		private void btnViewWfm_Click(object sender, System.EventArgs e)
		{
			// Does nothing until a connection is being shown.
			if (mFirstConnection != null)
			{
				ConnectionDefinition.ViewWaveform(mFirstConnection, mEvaluator);
			}
		}

		/// <summary>
		/// Checking "I have completed these instructions" makes the shown connection current.
		/// </summary>
		private void chkCompletedConnectivity_CheckedChanged(object sender, System.EventArgs e)
		{
			// While InsideUpdateConnect is set, a change to the box is ignored, so only changes
			// made outside that update move the current connection.
			if (InsideUpdateConnect || mFirstConnection == null)
			{
				return;
			}
			if (chkCompletedConnectivity.Checked)
			{
				// The connection's configuration variables are set before the connection is
				// recorded as current. Unchecking stores "UNKNOWN" rather than an empty value.
				mFirstConnection.SetConfigVariables();
				Settings.GetInstance().CurrentConnnection = mFirstConnection.Tag;
			}
			else
			{
				Settings.GetInstance().CurrentConnnection = "UNKNOWN";
			}
			mUpdateRunTestInfo();
		}
		#endregion

		#region - Compliance / debug mode -
		/// <summary>
		/// The Debug radio button.
		/// </summary>
		private void radioButton1_CheckedChanged(object sender, System.EventArgs e)
		{
			// CheckedChanged also fires on the button being unchecked. Filtering on Checked lets
			// only the newly chosen button act, and UpdatingButtons ignores changes made while the
			// buttons are refreshed.
			if (UpdatingButtons || !radioDebugMode.Checked)
			{
				return;
			}
			mSetUserDebugMode(true);
		}

		private void radioCompliance_CheckedChanged(object sender, System.EventArgs e)
		{
			if (UpdatingButtons || !radioCompliance.Checked)
			{
				return;
			}
			mSetUserDebugMode(false);
		}

		private void mSetUserDebugMode(bool debug)
		{
			// Dirty is set only on a real change, so re-choosing the current mode does not mark
			// the project modified.
			if (UserDebugMode != debug)
			{
				UserDebugMode = debug;
				Dirty = true;
			}
			// A cancelled change leaves the mode as it was; the buttons show it again.
			UpdateButtons();
			RefreshTestSettingsTree();
		}
		#endregion

		#region - Toolbar -
		private void toolbarTestSelection_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Buttons are matched by reference; a button not listed here is ignored.
			ToolBarButton button = e.Button;
			if (button == btnNewDevice)
				CreateNewDevice(false);
			else if (button == btnOpenProject)
				mnuOpenProject_Click(sender, e);
			else if (button == btnSaveProject)
				SaveUserProject();
			else if (button == btnSaveAs)
				mSaveProjectAs();
			else if (button == btnConfigure)
				SelectTab(tabConfigureTest);
			else if (button == btnRunTests)
				mRunCheckedTests();
			else if (button == btnRunBranch)
				mnuRunBranch_Click(sender, e);
			else if (button == btnResults)
				SelectTab(tabReport);
			else if (button == btnSelectAll)
				mTestViewer.CheckAllNodes(true);
			else if (button == btnSelectNone)
				mTestViewer.CheckAllNodes(false);
			else if (button == btnToggleInfo)
				panelTestDescription.Visible = btnToggleInfo.Pushed;
			else if (button == btnDeleteSelectedResults)
				mnuDeleteResult_Click(sender, e);
			else if (button == btnPreferences)
				ShowPreferences(frmPreferences.ePreferenceTab.SAVE_LOAD);
			else if (button == btnBack)
				mStepTab(-1);
			else if (button == btnForward)
				mStepTab(1);
			else if (button == btnPrintPreview)
				mnuFilePrintPreview_Click(sender, e);
			else if (button == btnPrintSilent)
			{
				// The report is brought up to date in the browser before it prints.
				ViewReport();
				mctlWebBrowserReport.Print();
			}
			else if (button == btnReloadXML)
				mnuReloadAppDefinition_Click(sender, e);
		}

		/// <summary>
		/// Back / Forward: the previous / next tab of the task flow.
		/// </summary>
		private void mStepTab(int step)
		{
			// Moves by tab index, so the task-flow order is the tab order. Example: Back on tab 0
			// gives -1, which is ignored; Forward on the last tab is ignored likewise.
			int index = tabControl.SelectedIndex + step;
			if (index >= 0 && index < tabControl.TabCount)
			{
				SelectTab(tabControl.TabPages[index]);
			}
		}
		#endregion

		#region - Tabs -
		private void tabControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		private void tabControl_Click(object sender, System.EventArgs e)
		{
			// Set by a click on the tab strip and reset to false at the end of
			// tabControl_SelectedIndexChanged.
			mUserTabChange = true;
		}

		private void tabControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mLastTabRelativeClickPos = new Point(e.X, e.Y);
		}

		/// <summary>
		/// Each tab is brought up to date when it is shown; the task flow follows the tab.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			TabPage tab = tabControl.SelectedTab;
			if (tab == tabHtmlReport)
			{
				ViewReport();
			}
			else if (tab == tabReport)
			{
				UpdateTestResults();
			}
			else if (tab == tabConfigureTest)
			{
				RefreshTestSettingsTree();
			}
			else if (tab == tabConnect)
			{
				mUpdateConnectivityInfo();
			}
			else if (tab == tabPageRunTests)
			{
				mUpdateRunTestInfo();
				mUpdateFromRunMgr();
			}
			// The tab-specific refresh runs first, so the task-flow and toolbar buttons reflect
			// the refreshed tab.
			mLastTab = tab;
			mUserTabChange = false;
			mUpdateTaskFlowButtons();
			UpdateButtons();
		}
		#endregion

		#region - Settings tree (Configure tab) -
		private void tvctlTestSettings_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
		}

		/// <summary>
		/// The settings tree stays expanded.
		/// </summary>
		private void tvctlTestSettings_BeforeCollapse(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// Every collapse is cancelled, whether it comes from the user or from code.
			e.Cancel = true;
		}

		private void tvctlTestSettings_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
		}

		/// <summary>
		/// A setting's node shows its combo box and description in the details pane.
		/// </summary>
		private void tvctlTestSettings_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Clearing first removes the previous setting's combo box. A node without a
			// OneOfNCombo tag shows only its text, with no description.
			panelConfigDetailsControls.Controls.Clear();
			OneOfNCombo config = e.Node == null ? null : e.Node.Tag as OneOfNCombo;
			if (config == null)
			{
				lblSelectedSetting.Text = e.Node == null ? string.Empty : e.Node.Text;
				txtSelectedConfigDescription.Text = string.Empty;
				return;
			}
			lblSelectedSetting.Text = config.LabelString;
			txtSelectedConfigDescription.Text = config.Description;
			ComboBox combo = config.GetCombo();
			combo.Dock = DockStyle.Top;
			combo.Visible = true;
			// The combo box can be changed only when the project is open for read and write.
			combo.Enabled = ProjectManager.Instance.Access == TestStepLib.Objects.ProjectAccess.ReadAndWrite;
			panelConfigDetailsControls.Controls.Add(combo);
			// Removing before adding keeps the handler attached once, however often the same node
			// is reselected.
			combo.SelectedIndexChanged -= mSettingCombo_SelectedIndexChanged;
			combo.SelectedIndexChanged += mSettingCombo_SelectedIndexChanged;
		}

		/// <summary>
		/// The node of a setting shows the setting's current choice.
		/// </summary>
		private void mSettingCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			TreeNode node = tvctlTestSettings.SelectedNode;
			OneOfNCombo config = node == null ? null : node.Tag as OneOfNCombo;
			// Checking the sender ignores events from a combo box other than the selected node's.
			// Example: label "Mode" with choice "Fast" gives the node text "Mode (Fast)".
			if (config != null && config.GetCombo() == sender)
			{
				node.Text = config.LabelString + " (" + config.GetCombo().Text + ")";
			}
		}
		#endregion

		#region - Results list and trial details -
		private void lstResults_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			mUpdateResultDetails(mForceResultUpdate);
			UpdateReportButtons();
		}

		private void lstResults_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The menu shows only when the list has no ContextMenu of its own and the project is
			// writable.
			if (e.Button == MouseButtons.Right && lstResults.ContextMenu == null && mnuResult != null
				&& ProjectManager.Instance.Access == TestStepLib.Objects.ProjectAccess.ReadAndWrite)
			{
				mnuResult.Show(lstResults, new Point(e.X, e.Y));
			}
		}

		private void lstResults_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Clicking the sorted column again reverses the order; a different column starts
			// ascending.
			if (e.Column == mColumnSorter.SortColumn)
			{
				mColumnSorter.Order = mColumnSorter.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
			}
			else
			{
				mColumnSorter.SortColumn = e.Column;
				mColumnSorter.Order = SortOrder.Ascending;
			}
			lstResults.Sort();
		}

		private void lstResults_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		private void lstResults_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Delete goes through the same confirmed deletion as the context menu.
			if (e.KeyCode == Keys.Delete)
			{
				mnuDeleteResult_Click(sender, e);
			}
			else if (e.KeyCode == Keys.Enter)
			{
				ViewSelectedHTML();
			}
		}

		private void mnuResult_Popup(object sender, System.EventArgs e)
		{
			UpdateContextMenus();
			// Retest needs a selection, and viewing HTML needs at least one result in the list.
			mnuRetestResult.Enabled = lstResults.SelectedItems.Count > 0;
			mnuViewHTMLResults.Enabled = lstResults.Items.Count > 0;
		}

		private void mnuDeleteResult_Click(object sender, System.EventArgs e)
		{
			if (lstResults.SelectedItems.Count == 0)
			{
				return;
			}
			List<ReportedTest> selected = new List<ReportedTest>();
			string names = string.Empty;
			// Rows whose Tag is not a ReportedTest are skipped. Names are listed one per line in
			// the prompt.
			foreach (ListViewItem item in lstResults.SelectedItems)
			{
				ReportedTest reportedTest = item.Tag as ReportedTest;
				if (reportedTest != null)
				{
					selected.Add(reportedTest);
					names += reportedTest.TestDescription.TestName + "\n";
				}
			}
			if (UserMsg.Ask(this, "Delete the results of:\n\n" + names, "Delete Results?",
				MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
			{
				return;
			}
			foreach (ReportedTest reportedTest in selected)
			{
				// Results are deleted by test ID, using the selection captured before the prompt.
				mComplianceReport.DeleteResultById(reportedTest.TestDescription.TestID);
			}
			SaveScratchPadProject(UPDATING_PROJECT);
			tabTrialDetails.SelectedTab = null;
			UpdateTestResults();
		}

		private void mnuDeleteAll_Click(object sender, System.EventArgs e)
		{
			mClearReport(true);
		}

		private void mnuRetestResult_Click(object sender, System.EventArgs e)
		{
			List<int> ids = new List<int>();
			foreach (ListViewItem item in lstResults.SelectedItems)
			{
				ReportedTest reportedTest = item.Tag as ReportedTest;
				if (reportedTest != null)
				{
					// An empty selection gives an empty list to mRunTests.
					ids.Add(reportedTest.TestDescription.TestID);
				}
			}
			mRunTests(ids);
		}

		private void mnuViewHTMLResults_Click(object sender, System.EventArgs e)
		{
			ViewSelectedHTML();
		}

		private void tabTrialDetails_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Tab changes made while the result details are being rebuilt are ignored.
			if (mInUpdateResultDetails)
			{
				return;
			}
			mShowTrial(tabTrialDetails.SelectedTab);
		}

		private void lstResultDetails_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

		private void lstResultDetails_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mShowListItemTip(lstResultDetails, mResultDetailsTip, e);
		}

		private void lstResultDetails_MouseHover(object sender, System.EventArgs e)
		{
		}

		private void lstTrialSummaryDetails_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mShowListItemTip(lstTrialSummaryDetails, mResultDetailsTip, e);
		}

		/// <summary>
		/// A click on a trial's row of the summary shows that trial's tab.
		/// </summary>
		private void lstTrialSummaryDetails_Click(object sender, System.EventArgs e)
		{
			if (lstTrialSummaryDetails.SelectedItems.Count == 0)
			{
				return;
			}
			// A row whose Tag is not a trial gives null, and mSelectTrialTab then does nothing.
			ReportedTestTrial trial = lstTrialSummaryDetails.SelectedItems[0].Tag as ReportedTestTrial;
			mSelectTrialTab(trial);
		}

		private void linkTrialSummaryExtremeTrial_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			mSelectTrialTab(lnkTrialSummaryExtremeTrial.Tag as ReportedTestTrial);
		}

		private void mSelectTrialTab(ReportedTestTrial trial)
		{
			if (trial == null)
			{
				return;
			}
			foreach (TabPage page in tabTrialDetails.TabPages)
			{
				// Pages are matched by reference on the trial. With no match, the current tab
				// stays selected.
				if (page.Tag == trial)
				{
					tabTrialDetails.SelectedTab = page;
					return;
				}
			}
		}

		private void mShowListItemTip(ListView list, ToolTip tip, MouseEventArgs e)
		{
			if (tip == null)
			{
				return;
			}
			ListViewItem item = list.GetItemAt(e.X, e.Y);
			// Away from any row the tip text is empty, which clears the tip.
			string text = item == null ? string.Empty : GetListItemTooltip(item, list, false);
			// The tip is set only when its text changes, so moving within one row does not reset
			// it on every mouse move.
			if (tip.GetToolTip(list) != text)
			{
				tip.SetToolTip(list, text);
			}
		}
		#endregion

		#region - Task flow -
		private void panelTaskFlow_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		}

		private void mnuMinimizeLargeTaskFlow_Click(object sender, System.EventArgs e)
		{
			// Minimizing swaps the large task-flow panel for the small one; closing hides the task
			// flow altogether.
			mShowPanelTaskFlow(false);
			mShowPanelMinimizedTaskFlow(true);
		}

		private void mnuCloseLargeTaskFlow_Click(object sender, System.EventArgs e)
		{
			ShowTaskFlow(false, true);
		}

		private void btnTaskFlowRunTests_Click(object sender, System.EventArgs e)
		{
			// Repaints the task-flow panel, then switches tabs.
			panelTaskFlow.Invalidate();
			SelectTab(tabPageRunTests);
		}

		private void btnTaskFlowConnect_Click(object sender, System.EventArgs e)
		{
			panelTaskFlow.Invalidate();
			SelectTab(tabConnect);
		}

		private void btnTaskFlowConfigTests_Click(object sender, System.EventArgs e)
		{
			panelTaskFlow.Invalidate();
			SelectTab(tabConfigureTest);
		}

		private void btnTaskFlowSelectTests_Click(object sender, System.EventArgs e)
		{
			panelTaskFlow.Invalidate();
			SelectTab(tabTestSelection);
		}

		private void btnTaskFlowSelectTests_CheckedChanged(object sender, System.EventArgs e)
		{
		}

		private void btnMinimizeTaskFlow_Click(object sender, System.EventArgs e)
		{
			mShowPanelTaskFlow(false);
			mShowPanelMinimizedTaskFlow(true);
		}

		private void mnuCloseTaskFlowWindow_Click(object sender, System.EventArgs e)
		{
			ShowTaskFlow(false, true);
		}

		private void btnShowTaskFlow_Click(object sender, System.EventArgs e)
		{
			ShowTaskFlow(true, true);
		}
		#endregion

		#region - Debug context menu -
		private void mnuDebug_Popup(object sender, System.EventArgs e)
		{
			UpdateContextMenus();
		}

		private void mnuStopBeforeEachStep_Click(object sender, System.EventArgs e)
		{
			AppDebug.SingleStep = !AppDebug.SingleStep;
			UpdateContextMenus();
		}

		private void mnuScopePresent_Click(object sender, System.EventArgs e)
		{
			AppDebug.ScopePresent = !AppDebug.ScopePresent;
			UpdateContextMenus();
		}

		/// <summary>
		/// Reads the application definition again (tests, groups, configurations); the results
		/// are kept in the project and shown again.
		/// </summary>
		private void mnuReloadAppDefinition_Click(object sender, System.EventArgs e)
		{
			// Saves first so current results are in the project. RunMgr is rewired after the
			// reload so it uses the objects the reload leaves in mTestManager, mTestViewer,
			// mTestList and mComplianceReport. The report is then reloaded from report.dat in the
			// project folder.
			SaveScratchPadProject(UPDATING_PROJECT);
			mReloadAppDefinition();
			TestStepLib.Objects.RunMgr.I.Initialize(mTestManager);
			TestStepLib.Objects.RunMgr.I.SetSelectedTestIdListProvider(mTestViewer);
			TestStepLib.Objects.RunMgr.I.SetTestNameProvider(mTestList);
			TestStepLib.Objects.RunMgr.I.SetResultStatusProvider(mComplianceReport);
			TestStepLib.Objects.RunMgr.I.ConnectionMgr = mTestManager;
			ProjectManager.Instance.ComplianceReporter = mComplianceReport;
			mComplianceReport.DoLoadReport(ProjectManager.Instance.ApplicationName,
				Path.Combine(Settings.GetInstance().ProjectDir, "report.dat"), false);
			UpdateTestResults();
		}
		#endregion
	}
}
