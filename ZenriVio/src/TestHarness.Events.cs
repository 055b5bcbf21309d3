/*
 * Handles the main test form's user-interface events and implements the form's remote-facing test,
 * limit-set and result accessors. Most handlers pass user actions to the test manager, the run
 * manager, the limit model or the project helpers. They then refresh the affected controls.
 * Switching project access rebuilds the tab strip by first removing every tab in LockDownUI and
 * then adding back only those allowed for the new access level. The run-event combos are filled
 * from the run manager's option lists, and their change handlers return early while
 * mUpdatingFromRunMgr is set, so values are not pushed back during the form's own updates.
 */
namespace ZenriVio
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Windows.Forms;
	
	using ZenriVio.Framework;
using TestStepLib;
	using TestStepLib.Objects;
	
	using ZenriVio;
	using Agilent.Velmevio.AppFW.Remote;
	using Agilent.Velmevio.AppFW.Remote.Exceptions;
	
	using AgtAppUtilClass;
	
	using Agilent.Velmevio.AppFW.Basics;
    /// <summary>
    /// TestHarness.Events.cs - TestHarness events
    /// </summary>
    public partial class TestHarness : System.Windows.Forms.Form, IMRUClient, TestStepLib.Customizations.IFrameworkExtension, ZenriVio.Framework.IAnalysis, ZenriVio.Framework.ITests
    {
		
		#region - Event handlers -

		#region - Form and lists -
		private void lstResults_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+A selects all results.
			if (e.KeyCode.ToString().ToLower() == "a" && e.Control)
			{
				// Each item is selected individually; the handler triggers only when the
				// lowercased key name is "a" and Control is held.
				foreach (ListViewItem item in lstResults.Items)
				{
					item.Selected = true;
				}
			}
		}

		/// <summary>
		/// The split ratios are saved on every move so the stored layout follows the splitter.
		/// Result details are re-laid out only when the report tab is showing.
		/// </summary>
		private void splitterResultDetails_SplitterMoved(object sender, SplitterEventArgs e)
		{
			mSaveRatios();
			if (tabControl.SelectedTab == tabReport)
			{
				mForceUpdateResultDetails();
			}
		}

		/// <summary>
		/// Hover feedback: a new Font is built from the current one with only the Underline style.
		/// </summary>
		private void chkCompletedConnectivity_MouseEnter(object sender, System.EventArgs e)
		{
			Font underlinedFont = new Font(chkCompletedConnectivity.Font, FontStyle.Underline);
			chkCompletedConnectivity.Font = underlinedFont;
		}

		private void chkCompletedConnectivity_MouseLeave(object sender, System.EventArgs e)
		{
			// FontStyle.Regular replaces the whole style, so any other style on the control is
			// cleared too.
			Font regularFont = new Font(chkCompletedConnectivity.Font, FontStyle.Regular);
			chkCompletedConnectivity.Font = regularFont;
		}

		private void mnuShowDebugOutput_Click(object sender, System.EventArgs e)
		{
			TestStepLib.AppDebug.ShowDebugOutput();
		}

		/// <summary>
		/// Returns true only when app info exists, its RestoreSetupOnExit flag is set and Utils
		/// reports a saved setup; a null mAppInfo gives false.
		/// </summary>
		private bool mNeedRestoreSetup()
		{
			if (mAppInfo != null && mAppInfo.RestoreSetupOnExit && Utils.SetupSaved)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Event connections are torn down before any prompt, and the restore only runs when
		/// mCheckForScopeChangesOnClosing is set and mNeedRestoreSetup agrees. The finally block
		/// calls IOManager's Destroy in every case, so the restore, which uses the IO connection,
		/// has to run before it.
		/// </summary>
		private void TestHarness_Closed(object sender, System.EventArgs e)
		{
			try
			{
				mAppEventConnector.AppExit();
				mAppEventConnector.DisconnectAllEventSinks();
				mAppEventConnector.DisconnectEvents(this, mTestManager);
				if (mCheckForScopeChangesOnClosing && mNeedRestoreSetup())
				{
					DialogResult answer;
					// In remote mode no user is asked; the answer is taken as Yes and the settings
					// are restored.
					if (RemoteAppUtils.IsRemote)
					{
						answer = DialogResult.Yes;
					}
					else
					{
						answer = UserMsg.Ask(this, "Would you like to restore the original oscilloscope settings prior to testing?",
							"Restore Oscilloscope Settings?", MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1);
					}
					if (answer == DialogResult.Yes)
					{
						try
						{
							Utils.RestoreScopeSetup(TestStepLib.IOManager.I.GetConnection());
						}
						catch (Exception ex)
						{
							RemoteAppUtils.AssertLocal();
							UserMsg.Tell("Error Restoring Oscilloscope Settings: " + ex.Message);
						}
					}
				}
				UserMsg.WriteToLog("App exited");
			}
			finally
			{
				TestStepLib.IOManager.I.Destroy();
			}
		}

		private void btnTaskFlowSetupEnvironment_CheckedChanged(object sender, System.EventArgs e)
		{
		}

		private void TestHarness_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Invalidate queues a repaint of the task-flow panel along with the switch to the setup
		/// tab.
		/// </summary>
		private void btnTaskFlowSetupEnvironment_Click(object sender, System.EventArgs e)
		{
			panelTaskFlow.Invalidate();
			SelectTab(tabSetupEnvironment);
		}

		private void btnRunTestsFromConnect_Click(object sender, System.EventArgs e)
		{
			mRunCheckedTests();
		}

		private void mnuDebugKeepAppOnTop_Click(object sender, System.EventArgs e)
		{
			// Flips the menu check, pushes the new state into AppDebug.KeepOnTop and then rebuilds
			// the context menus.
			mnuDebugKeepAppOnTop.Checked = !mnuDebugKeepAppOnTop.Checked;
			TestStepLib.AppDebug.KeepOnTop = mnuDebugKeepAppOnTop.Checked;
			UpdateContextMenus();
		}

		private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			throw e.Exception;
		}

		private static void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
		{
			throw new Exception();
		}

		public System.Windows.Forms.Menu MainMenu
		{
			get
			{
				return mainMenu1;
			}
		}

		/// <summary>
		/// Has the EventHandler signature so it can be attached to a change notification; it
		/// reapplies Utils.KeepApplicationOnTop to TopMost.
		/// </summary>
		public void KeepAppOnTopHandler(object o, System.EventArgs e)
		{
			TopMost = Utils.KeepApplicationOnTop;
		}

		private void lstResultDetails_KeyUp(object sender, KeyEventArgs e)
		{
			// Ctrl+C on key-up copies the whole list, every row and not just the selection, as
			// tab-separated text.
			if (e.Control && e.KeyCode == Keys.C)
			{
				mCopyListViewTSVToClipboard(lstResultDetails);
			}
		}

		private void lstTrialSummaryDetails_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Control && e.KeyCode == Keys.C)
			{
				mCopyListViewTSVToClipboard(lstTrialSummaryDetails);
			}
		}

		/// <summary>
		/// The TSV text is wrapped in a DataObject under the plain Text format before it goes on
		/// the clipboard, then a status message is shown.
		/// </summary>
		private void mCopyListViewTSVToClipboard(ListView lv)
		{
			string tsv = mGetListViewTSV(lv);
			DataObject dataObject = new DataObject();
			dataObject.SetData(DataFormats.Text, tsv);
			Clipboard.SetDataObject(dataObject);
			SetMainStatus("Result Details copied to clipboard");
		}

		/// <summary>
		/// Builds a header line of column titles joined by tabs, with a newline only when there is
		/// at least one column, then one line per item with its sub-items joined by tabs. For
		/// columns "Test","Value" and one item "Rise","1.2" the result is
		/// "Test\tValue\nRise\t1.2\n"; a list with no columns and no items gives an empty string.
		/// </summary>
		private string mGetListViewTSV(ListView lv)
		{
			bool first = true;
			bool hasHeader = false;
			string tsv = "";
			foreach (ColumnHeader column in lv.Columns)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					tsv += "\t";
				}
				tsv += column.Text;
				hasHeader = true;
			}
			if (hasHeader)
			{
				tsv += "\n";
			}
			foreach (ListViewItem item in lv.Items)
			{
				// The same first flag is reset for each row so that no row starts with a tab.
				first = true;
				// SubItems includes the item's own text as its first entry, so the first column is
				// not lost.
				foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
				{
					string text = subItem.Text;
					if (first)
					{
						first = false;
					}
					else
					{
						tsv += "\t";
					}
					tsv += text;
				}
				tsv += "\n";
			}
			return tsv;
		}

		private void lnkModifyViewFilterNExtreme_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ShowPreferences(frmPreferences.ePreferenceTab.REPORT);
		}

		private void btnShowPermutationStatus_Click(object sender, System.EventArgs e)
		{
			string status = TestStepLib.TestPlan.TestPlanMgr.I.GetCurrentStatus();
			TestPlanStatusDlg statusDialog = new TestPlanStatusDlg(status);
			statusDialog.StartPosition = FormStartPosition.CenterParent;
			statusDialog.ShowDialog(this);
		}
		#endregion

		#region - Read-only mode -
		/// <summary>
		/// Returns at once when the access level is unchanged. Otherwise the edit menus follow
		/// ReadAndWrite, the UI is stripped by LockDownUI, and tabs are added back for the new
		/// level.
		/// </summary>
		private void ConfigureReadOnlyMode(ProjectAccess projectAccess)
		{
			if (projectAccess == m_CurrentProjectAccess)
			{
				return;
			}
			bool fullAccess = projectAccess == ProjectAccess.ReadAndWrite;
			mnuSaveProject.Enabled = fullAccess;
			mnuSaveProjectAs.Enabled = fullAccess;
			mnuViewTaskFlow.Enabled = fullAccess;
			mnuViewOptions.Enabled = fullAccess;
			mnuDeleteResult.Enabled = fullAccess;
			mnuDeleteTrial.Enabled = fullAccess;
			btnPreferences.Enabled = fullAccess;
			mnuTools.Enabled = fullAccess;
			// Layout is suspended while many tabs are removed and added in a row.
			tabControl.SuspendLayout();
			LockDownUI();
			// Tabs are added in this order, which sets their left-to-right order in the strip;
			// each case also picks the tab used as mDefaultTab.
			switch (projectAccess)
			{
				case ProjectAccess.ReadAndWrite:
					mShowPanelTaskFlow(true);
					splitter1.Show();
					lstResults.ContextMenu = mnuResult;
					tabControl.Controls.Add(tabSetupEnvironment);
					tabControl.Controls.Add(tabTestSelection);
					mShowConfigureTab(true);
					tabControl.Controls.Add(tabConnect);
					tabControl.Controls.Add(tabPageRunTests);
					tabControl.Controls.Add(tabReport);
					tabControl.Controls.Add(tabHtmlReport);
					mDefaultTab = tabSetupEnvironment;
					ShowTaskFlow(true, false);
					break;
				case ProjectAccess.ReadOnly:
					tabControl.Controls.Add(tabReport);
					tabControl.Controls.Add(tabHtmlReport);
					mDefaultTab = tabReport;
					// Read-only access clears every check in the test viewer.
					mTestViewer.CheckAllNodes(false);
					break;
				case ProjectAccess.HtmlReportOnly:
					tabControl.Controls.Add(tabHtmlReport);
					mDefaultTab = tabHtmlReport;
					mTestViewer.CheckAllNodes(false);
					break;
			}
			// Stored last, so a later call with the same level hits the early return.
			m_CurrentProjectAccess = projectAccess;
		}

		private void TellUserProjectIsReadOnly()
		{
			// Shows ProjectManager's ReadOnlyReason as a warning titled for a legacy project
			// import.
			UserMsg.Tell(this, ProjectManager.Instance.ReadOnlyReason, "Legacy Project Import", UserMsg.EMsgType.Warning);
		}

		/// <summary>
		/// Hides the task-flow panel and splitter, drops the results context menu and removes every
		/// tab, giving ConfigureReadOnlyMode an empty strip to build on. Removing a tab that is not
		/// in the strip has no effect.
		/// </summary>
		private void LockDownUI()
		{
			mShowPanelTaskFlow(false);
			splitter1.Hide();
			lstResults.ContextMenu = null;
			tabControl.Controls.Remove(tabHtmlReport);
			tabControl.Controls.Remove(tabReport);
			tabControl.Controls.Remove(tabPageRunTests);
			tabControl.Controls.Remove(tabConnect);
			mShowConfigureTab(false);
			tabControl.Controls.Remove(tabTestSelection);
			tabControl.Controls.Remove(tabSetupEnvironment);
		}
		#endregion

		#region - Documentation -
		/// <summary>
		/// Writes three text files into path: test info, configuration info filtered to public
		/// settings, and instrument info.
		/// </summary>
		private void mCreateUserDocumentation(string path)
		{
			mCreateTestDoc(path);
			mCreateConfigDoc(path, true);
			mCreateDeviceDoc(path);
		}

		private static void mCreateTestDoc(string path)
		{
			string testInfoFile = Path.Combine(path, "TestInfo.txt");
			Utils.MakeTestInfoFile(TestStepLib.Settings.GetInstance().ConfigDir, testInfoFile);
		}

		/// <summary>
		/// The filtered form writes ConfigInfo.txt and the unfiltered form writes AllConfigInfo.txt
		/// with an extra leading "Include in Remote Docs" column. Fields are separated by '|' and a
		/// setting's values by ','. A filtered entry with location "Configure", label "Probe Type",
		/// variable "Probe", values A and B and description "x" becomes "Configure|Probe
		/// Type|Probe|A,B|x".
		/// </summary>
		private void mCreateConfigDoc(string path, bool FilterForRemoteDocs)
		{
			string configInfoFile;
			if (FilterForRemoteDocs)
			{
				configInfoFile = Path.Combine(path, "ConfigInfo.txt");
			}
			else
			{
				configInfoFile = Path.Combine(path, "AllConfigInfo.txt");
			}
			// The append flag is false, so an existing file is overwritten.
			StreamWriter writer = new StreamWriter(configInfoFile, false);
			Agilent.Velmevio.AppFW.Remote.ConfigInfo[] configInfos = MakeConfigInfo(FilterForRemoteDocs);
			char separator = '|';
			char valueSeparator = ',';
			string header = "GUI Location" + separator + "Label" + separator + "Variable" + separator + "Values" + separator + "Description";
			if (!FilterForRemoteDocs)
			{
				header = "Include in Remote Docs" + separator + header;
			}
			writer.WriteLine(header);
			foreach (Agilent.Velmevio.AppFW.Remote.ConfigInfo configInfo in configInfos)
			{
				string line = string.Empty;
				if (!FilterForRemoteDocs)
				{
					line = line + configInfo.IncludeInRemoteDocs + separator.ToString();
				}
				line = line + configInfo.GuiLocation + separator + configInfo.Label + separator + configInfo.Variable + separator;
				// With no values the Values field stays empty, giving two separators in a row.
				if (configInfo.Values.Count > 0)
				{
					foreach (string value in configInfo.Values)
					{
						line = line + value + valueSeparator;
					}
					// Removes the comma left after the last value.
					line = line.TrimEnd(new char[] { valueSeparator });
				}
				line = line + separator + configInfo.Description;
				writer.WriteLine(line);
			}
			writer.Close();
		}

		private static void mCreateDeviceDoc(string path)
		{
			string instrumentInfoFile = Path.Combine(path, "InstrumentInfo.txt");
			Utils.MakeInstrumentInfoFile(TestStepLib.Settings.GetInstance().ConfigDir, instrumentInfoFile);
		}

		/// <summary>
		/// When either internal setting GenerateRemoteInfoDocs or PrintAllConfigInfo is on, the
		/// unaltered config list is used and every choice is described. Otherwise the user's
		/// current configs are used. Filtering keeps only configs the test group marks public.
		/// Configure-tab entries come first, then setup-tab entries under the same filter, then the
		/// run manager's entries, which are added without the filter.
		/// </summary>
		public Agilent.Velmevio.AppFW.Remote.ConfigInfo[] MakeConfigInfo(bool FilterForRemoteDocs)
		{
			System.Collections.Generic.List<Agilent.Velmevio.AppFW.Remote.ConfigInfo> configInfos = new System.Collections.Generic.List<Agilent.Velmevio.AppFW.Remote.ConfigInfo>();
			bool showAllChoices = InternalSettingsMgr.I.GenerateRemoteInfoDocs || InternalSettingsMgr.I.PrintAllConfigInfo;
			OneOfNCombo[] configs = showAllChoices ? mUnadulteratedConfigsForConfigInfo : UserConfigs.GetInstance().Configs;
			foreach (OneOfNCombo config in configs)
			{
				bool isPublic = mTestTree.Group.IsConfigPublic(config.VariableName);
				if (!FilterForRemoteDocs || isPublic)
				{
					Agilent.Velmevio.AppFW.Remote.ConfigInfo configInfo = new Agilent.Velmevio.AppFW.Remote.ConfigInfo("Configure", config.VariableName,
						new System.Collections.ObjectModel.ReadOnlyCollection<string>(config.GetChoiceDescription(showAllChoices)),
						config.LabelString, config.Description, config.DebugOnly, isPublic);
					configInfos.Add(configInfo);
				}
			}
			configInfos.AddRange(GetSetupTabConfigInfo(FilterForRemoteDocs));
			configInfos.AddRange(RunMgr.I.GetConfigInfo());
			return configInfos.ToArray();
		}
		#endregion
		
		#region - Menu -
		
			#region - File -

				#region - Export -
				/// <summary>
				/// The dialog requires a .csv extension. A missing directory is created only if the
				/// user answers OK, and Cancel ends the export.
				/// </summary>
				private void mnuExportCSV_Click(object sender, System.EventArgs e)
				{
					SaveFileAs fileDiag = new SaveFileAs(Settings.GetInstance());
					fileDiag.RequiredExtension = ".csv";
					DialogResult dr = fileDiag.ShowDialog(this);
					if (dr == DialogResult.OK)
					{
						if (!Directory.Exists(fileDiag.FileDir))
						{
							DialogResult answer = UserMsg.Ask("The requested directory does not exist:\n" + fileDiag.FileDir + "\n\nCreate it?",
								"Create Directory?", MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button2);
							if (answer == DialogResult.Cancel)
							{
								return;
							}
						}
						// CreateDirectory does nothing when the folder already exists.
						Directory.CreateDirectory(fileDiag.FileDir);
						mTestManager.ExportToCsvFile(Path.Combine(fileDiag.FileDir, fileDiag.FileName));
					}
				}

				/// <summary>
				/// While exporting, the HTML flag is set and summary-table hyperlinks are turned
				/// off, and the report is regenerated before the MHT save prompt. The finally block
				/// restores both and regenerates again, so the on-screen report gets its hyperlinks
				/// back even if the save throws.
				/// </summary>
				private void menuItemExportHtmlSingleFile_Click(object sender, System.EventArgs e)
				{
				    // Get the hyperlinks in the summary table to go away for the export.
			        try
			        {
			            mExportingHtml = true;								
								ViewReport();
			            mComplianceReport.UseHyperlinksInSummaryTable = false;
			            //  Regenerate the report so that the summary table
			            //  with the UseHyperlinks setting is included.
									SaveScratchPadProject(String.Empty);
			            mWebReport.PromptSaveMHT();
			        }
			        finally
			        {
			            mExportingHtml = false;
			            mComplianceReport.UseHyperlinksInSummaryTable = true;
									SaveScratchPadProject(String.Empty);
			        }
				}
				
				/// <summary>
				/// The report is shown first, then the dialog in Report mode supplies the target
				/// folder and group name. A FormatException from mExportReportTo is shown as a
				/// plain message, and any other failure as an error.
				/// </summary>
				private void menuItemExportHtmlMultiFile_Click(object sender, System.EventArgs e)
				{	   
				    ViewReport();
					SaveProjectAs fileDiag = new SaveProjectAs(Settings.GetInstance());
					fileDiag.Action = SaveProjectAs.ActionType.Report;
					fileDiag.AdditionalInstructions = "To view on another computer, copy the entire folder.";
					fileDiag.StartPosition = FormStartPosition.CenterParent;
					DialogResult dr = fileDiag.ShowDialog(this);
					if (dr == DialogResult.OK)
					{
						try
						{
							mExportReportTo(fileDiag.DirPath, fileDiag.GroupName);
						}
						catch (FormatException ex)
						{
							UserMsg.Tell("Export failed. Reason:\n" + ex.Message);
						}
						catch (Exception ex)
						{
							UserMsg.Tell("Export failed. Reason:\n" + ex.Message, UserMsg.EMsgType.Error);
						}
					}
				}

				/// <summary>
				/// The target folder's file index is opened and DeleteFiles is called on it before
				/// anything is copied. An empty list of report files throws FormatException before
				/// any copy. The report is copied as name plus ".html", so "Run1" gives Run1.html,
				/// and relative paths are then removed from that copy. Each support file is copied
				/// from ReportFilesDir under its own name, and the index finally records the
				/// support files plus the report name.
				/// </summary>
				private static void mExportReportTo(string targetPath, string name)
				{
					string fileIndexPath = Path.Combine(targetPath, FileIndex.REPORT_FILE_INDEX_FILENAME);
					FileIndex fileIndex = new FileIndex(fileIndexPath);
					fileIndex.DeleteFiles();
					System.Collections.Generic.List<string> filesToExport = TestStepLib.ComplianceReporter.GetNamesOfReportFilesToExport();
					if (filesToExport.Count <= 0)
					{
						throw new FormatException("Could not identify files to export.");
					}
					string reportFile = TestStepLib.Settings.GetInstance().GetReportFile();
					string reportFileName = name + ".html";
					string targetReportFile = Path.Combine(targetPath, reportFileName);
					Utils.CopyOverwriteFullPath(reportFile, targetReportFile);
					TestStepLib.ComplianceReporter.RemoveRelativePathsInReport(targetReportFile);
					foreach (string fileName in filesToExport)
					{
						string sourceFile = Path.Combine(TestStepLib.Settings.GetInstance().ReportFilesDir, fileName);
						string targetFile = Path.Combine(targetPath, fileName);
						Utils.CopyOverwriteFullPath(sourceFile, targetFile);
					}
					filesToExport.Add(reportFileName);
					fileIndex.AddRange(filesToExport);
				}

			#endregion

			#endregion

			#region - MHT Repair -
				private void mnuToolsMhtRepair_Click(object sender, System.EventArgs e)
				{
					// Launches a helper executable from the FrameworkDir setting with a fixed data
					// folder as its argument.
					string launchString = Path.Combine(TestStepLib.Settings.GetInstance().GetSetting("FrameworkDir"), "AteMhtLinkFixer.exe");
					Utils.Launch(launchString, @"c:\testdata", false, true );
				}
			#endregion
			
			#region - Compliance Limits -
				private void mnuTools_Popup(object sender, EventArgs e)
				{   // Show sub-item only if there is a limit set to change!
					// Evaluated each time the Tools menu pops up, so it follows limit sets
					// activated since the menu was last opened.
					menuComplianceLimits.Visible = !String.IsNullOrEmpty(mActiveLimitSet.Name);            
				}
				
				private void btnActivateLimitSet_Click(object sender, System.EventArgs e)
				{
					// The user picks the file through the limit model. False means conflicting
					// results are not deleted, unlike the remote path, which passes the caller's
					// choice.
					LimitModel lm = mCreateLimitModel("Activate/Refresh");
						string limitSetFileFullPath = lm.GetLimitSetFullPathFromUser();
						mActivateLimitSet(limitSetFileFullPath, false);
					// Refresh the limit display...
						RefreshCurrentTab();								
				}
				
				private void btnCreateLimitSet_Click(object sender, System.EventArgs e)
				{
					// When user-defined limits are off, the button does nothing.
					if (!UserDefinedLimitsEnabled)
					{
						return;
					}
					// Create a limit model...
						LimitModel lm = mCreateLimitModel("Load");
					// Create a create limit form...
						ZenriVio.Forms.CreateLimitSetDialog clsd = new ZenriVio.Forms.CreateLimitSetDialog(lm);
					// Hook the form up to be a view in the model...
						lm.RegisterObserver(clsd);
					// Show the form...
						clsd.StartPosition = FormStartPosition.CenterParent;
						// The dialog is registered as an observer before it is shown modally, so
						// it is attached to the model for its whole lifetime.
						clsd.ShowDialog(this);
				}
				private LimitModel mCreateLimitModel(string action)
				{
					// Each call builds a new model with the given action label and this form.
					LimitModel lm = new LimitModel(action, this);
					return lm;
				}
			#endregion
				
				#region - TestHarness.ITests -				
				
				// Accessors...
    			public System.Boolean UserDefinedLimitsEnabled
				{
					get
					{
						// Reads the static LimitModel setting, so the value is the same for every
						// form.
						return LimitModel.UserDefinedLimitsEnabled;
					}
				}
				
				// Methods...
			    public void ActivateLimitSet(ActivateLimitSetOptions also)
				{
					// Throws InvalidLimitSetActionException when user-defined limits are off,
					// before any path is built.
					if (!UserDefinedLimitsEnabled)
					{
						throw new InvalidLimitSetActionException("The target application does not support user-defined limitsets.");
					}
					// Create the full path to the target file...
					string limitSetFileFullPath;
			        // OFFICIAL names are resolved by the limit model. FILE names are combined with
			        // the given path, or the project path when it is null or empty, so Path ""
			        // with Name "a.xml" gives the project folder plus a.xml. Any other type,
			        // including NONE, throws ArgumentOutOfRangeException.
			        switch (also.Type)
					{
						case LimitSetType.OFFICIAL:
							LimitModel lm = mCreateLimitModel(string.Empty);
							limitSetFileFullPath = lm.GetOfficialLimitSetFullPath(also.Name);
							break;
						case LimitSetType.FILE:
							string path = string.IsNullOrEmpty(also.Path) ? ProjectManager.Instance.ProjectPath : also.Path;
							limitSetFileFullPath = Path.Combine(path, also.Name);
							break;
						default:
							throw new ArgumentOutOfRangeException("also.Type");
					}
					// Activate the specified limit set...
						mActivateLimitSet(limitSetFileFullPath, also.DeleteConflictingResults);
					// And refresh display...
						RefreshGui();				
				}   
			    
			    // Interface Accessors...
			    public TestLimits GetTestLimits(int testID)
				{
					// Passes the test ID straight to mMakeLimitSpec.
					TestLimits tl = mMakeLimitSpec(testID);
					return tl;
				}
        
			    public System.Collections.Generic.List<string> DisplayableOfficialLimitSets
				{
					get
					{
						// Reads and writes a static LimitModel list, so changes are shared by all
						// forms.
						return LimitModel.DisplayableOfficialLimitSetNames;
					}
				    set
					{
						LimitModel.DisplayableOfficialLimitSetNames = value;
					}
				}
				public Agilent.Velmevio.AppFW.Remote.LimitSetInfo ActiveLimitSetInfo
				{
					get
					{
						// A new info object is built on each read. An invalid set reports "Not
						// Available." with type NONE; a valid set is OFFICIAL when LimitModel
						// recognises its name and FILE otherwise.
						LimitSetInfo lsi = new LimitSetInfo();
						if (mActiveLimitSet.IsValid)
						{
							lsi.Name = mActiveLimitSet.Name;
							lsi.Type = (LimitModel.IsOfficial(lsi.Name)) ? LimitSetType.OFFICIAL : LimitSetType.FILE;
						}
						else
						{
							lsi.Name = "Not Available.";
							lsi.Type = LimitSetType.NONE;
						}
						return lsi;
					}
				}

				public System.Collections.Generic.List<int> GetAllResultTestIds()
				{
					return mComplianceReport.GetAllResultTestIds();
				}

				public string GetCsvResults()
				{
					// Exports to results.csv in ReportFilesDir, reads the whole text back and
					// deletes the file, so no file of that name is left in the folder afterwards.
					string csvFile = Path.Combine(TestStepLib.Settings.GetInstance().ReportFilesDir, "results.csv");
					mTestManager.ExportToCsvFile(csvFile);
					StreamReader reader = new StreamReader(csvFile);
					string csv = reader.ReadToEnd();
					reader.Close();
					File.Delete(csvFile);
					return csv;
				}

				public void SelectTests(System.Collections.Generic.List<int> testIds)
				{
					System.Collections.Generic.List<int> unavailableTestIds = new System.Collections.Generic.List<int>();
					// Every requested ID is checked against AvailableTests before anything is
					// checked, with a linear scan per ID.
					foreach (int testId in testIds)
					{
						bool found = false;
						foreach (Agilent.Velmevio.AppFW.Remote.TestInfo testInfo in AvailableTests)
						{
							if (testInfo.ID == testId)
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							unavailableTestIds.Add(testId);
						}
					}
					// Any unknown ID aborts the whole call, and no test is checked. For IDs 3, 99
					// and 100 with only 3 available, the message ends with "99,100". Duplicate
					// unknown IDs appear once per occurrence.
					if (unavailableTestIds.Count > 0)
					{
						string message = "The following Test IDs cannot be selected in the current configuration: ";
						foreach (int unavailableTestId in unavailableTestIds)
						{
							message = message + unavailableTestId + ",";
						}
						message = message.TrimEnd(new char[] { ',' });
						throw new TestNotAvailableException(message);
					}
					mTestViewer.CheckTestList(testIds);
				}

				public void RemoteActionEnter()
				{
					// The remote flag and the "REMOTE" status are set only after the enabled
					// check. While the flag is set, closing the form restores scope settings
					// without asking.
					if (!ZenriVio.Remote.RemoteMgr.I.RemoteInterfaceEnabled)
					{
						mThrowRemoteInterfaceDisabledException();
					}
					RemoteAppUtils.IsRemote = true;
					statusRemote.Text = "REMOTE";
				}

				public void RemoteActionExit()
				{
					// Clears the remote flag and the status text that RemoteActionEnter set.
					RemoteAppUtils.IsRemote = false;
					if (!RemoteAppUtils.IsRemote)
					{
						statusRemote.Text = string.Empty;
					}
				}

				public void RunEnded()
				{
					// The skipped-results panel shows only when the tracker holds entries.
					pnlResultsSkipped.Visible = mTestManager.SkippedTestTracker.HasEntries;
					// Setting TopMost briefly pulls the window in front at the end of a run. It is
					// then set back to the user's keep-on-top preference so the window is not left
					// pinned.
					TopMost = true;
					this.BringToFront();
					TopMost = Utils.KeepApplicationOnTop;
				}
				#endregion
				
			#region - Time Out - 
			private void cbRunUntilDefinitions1_SelectedIndexChanged(object sender, System.EventArgs e)
			{
			    // Skipped while the form itself is loading values from the run manager.
			    if (mUpdatingFromRunMgr)
			    {
			        return;
			    }
				// Strips the inactive marker that mPopulateRunEventCombo may have added, so the
				// run manager receives the plain event name.
				string runEvent1 = TestStepLib.RunUntil.RunEvent.RemoveInactiveMarker(cmbRunEvent1.Text);
				RunMgr.I.ActivatePrimaryRunEvent(runEvent1);
			}
			private void cbRunUntilDefinitions2_SelectedIndexChanged(object sender, System.EventArgs e)
			{
			    if (mUpdatingFromRunMgr)
			    {
			        return;
			    }
				string runEvent2 = TestStepLib.RunUntil.RunEvent.RemoveInactiveMarker(cmbRunEvent2.Text);
				RunMgr.I.ActivateSecondaryRunEvent(runEvent2);
			}
			  private void mPopulateRunEventCombos()
			{
				mPopulateRunEventCombo(cmbRunEvent1, RunMgr.I.PrimaryRunEventOptions);
				// The secondary combo and its OR caption are enabled only when secondary options
				// exist; otherwise the combo is emptied.
				lblStopConditionORCaption.Enabled = cmbRunEvent2.Enabled =
						RunMgr.I.SecondaryRunEventOptions.Count > 0;
				if (cmbRunEvent2.Enabled)
				{
					mPopulateRunEventCombo(cmbRunEvent2, RunMgr.I.SecondaryRunEventOptions);
				}
				else
				{
					cmbRunEvent2.Items.Clear();
				}
			}

			/// <summary>
			/// Null or empty names are skipped, and names missing from AvailableRunEventOptions are
			/// added with the inactive marker. Sorting is on while items are added, then turned off
			/// so that removing and re-adding each unavailable entry moves it to the end. For
			/// Count, Fail and an unavailable Time, the list ends up as Count, Fail, then the
			/// marked Time.
			/// </summary>
			private static void mPopulateRunEventCombo(ComboBox comboBoxToPopulate, System.Collections.Generic.IEnumerable<string> runUntilDefinitionNames)
			{
				comboBoxToPopulate.Items.Clear();
				comboBoxToPopulate.Sorted = true;
				foreach (string runUntilDefinitionName in runUntilDefinitionNames)
				{
					if (!String.IsNullOrEmpty(runUntilDefinitionName))
					{
						if (RunMgr.I.AvailableRunEventOptions.Contains(runUntilDefinitionName))
						{
							comboBoxToPopulate.Items.Add(runUntilDefinitionName);
						}
						else
						{
							comboBoxToPopulate.Items.Add(TestStepLib.RunUntil.RunEvent.AddInactiveMarker(runUntilDefinitionName));
						}
					}
				}
                // Collected in the combo's sorted order, so the moved entries keep that order
                // among themselves.
                System.Collections.Generic.List<string> inactiveMarkedEvents = new System.Collections.Generic.List<string>();
                foreach (string eventName in comboBoxToPopulate.Items)
                {
                    if (!RunMgr.I.AvailableRunEventOptions.Contains(eventName))
                    {
                        inactiveMarkedEvents.Add(eventName);
                    }
                }
				// Must be off before re-adding, or Add would put the entries back in sorted
				// positions.
				comboBoxToPopulate.Sorted = false;
                foreach(string badEvent in inactiveMarkedEvents)
                {
                    comboBoxToPopulate.Items.Remove(badEvent);
                    comboBoxToPopulate.Items.Add(badEvent);
                }
			}
			#endregion
			
			#region - Email -
				private void btnConfigureEmail_Click(object sender, System.EventArgs e)
				{
					// Create the email dialog.
						ZenriVio.Forms.EmailDialog ed = new ZenriVio.Forms.EmailDialog(this);
					// Display it.
						ed.StartPosition = FormStartPosition.CenterParent;
						DialogResult dr = ed.ShowDialog(this);
						// Only OK passes To, From and Server to the run manager; any other result
						// discards the dialog's input.
						if (dr == DialogResult.OK)
						{ 
							// Save off the configured email information...
								RunMgr.I.ConfigureEmail(ed.Info.To, ed.Info.From, ed.Info.Server);
						}
				}
			#endregion
		#endregion
		
		#endregion

        #region - Dirty stuff -

		public bool Dirty
		{
			get
			{
				return mIsDirty;
			}
			set 
			{ 
				// Setting false is always applied when it changes the value. Before the harness
				// has loaded, the new value is stored but mHandleDirtyIndicator is not called for
				// it.
				if (mIsDirty != value)      // Only when something changes.
				{ 
					if(value && (!mEnableDirty))
					{   // If they're trying to set dirty, and dirty is currently disabled,
						// we don't want to think we're dirty.
						return;
					}
					mIsDirty = value;
					if (TestStepLib.Settings.GetInstance().TestHarnessLoaded)	// Only after loading!
					{
						mHandleDirtyIndicator();
					}
				}
			}
		}
		#endregion		
		
		#region - other get sets -
		
		/// <summary>
		/// Enables non-local applications (e.g. the scope) to access the TestHarness.
		/// </summary>
		/// <returns>The TestHarness.</returns>
		public static ZenriVio.Framework.IAppInfo ApplicationInfo
		{
			get
			{
				return s_obj.AppInfo;
			}
		}
		/// <summary>
		/// Exposes retrieval of key attributes of currently loaded test group (name, revision, version, signature...)
		/// </summary>
		public TestStepLib.Objects.TestGroupInfo TestGroupInfo
		{
			get
			{
				TestStepLib.Objects.TestGroupInfo tgi = mTestTree.GetTestGroupInfo();
				return tgi;
			}
		}
		/// <summary>
		/// Expose the scope validator to other assemblies.
		/// </summary>
		public static IScopeOption ScopeOptionMgr	
		{
			get
			{
				return s_obj.mScopeOptionValidator;
			}
		}

		/// <summary>
		/// The main application version.
		/// </summary>
		/// <remarks>
		/// This works for any case, i.e., pre-defined or user-defined apps. It uses the application
		/// info version for user-defined apps.
		/// </remarks>
		public System.Version ApplicationVersion
		{
			get
			{
				// Built-in apps take the version from the custom-steps assembly's name.
				System.Version version = (this.mAppInfo.UserDefinedApp) ? mAppInfo.ApplicationVersion : TestStepLib.CustomTypes.CustomStepsAssembly.GetName().Version;
				return version;
			}
		}
		
		#endregion

        #region Options management
		private void cbStoreMode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            // Parses the combo text as a StoreModeType name, ignoring case. Text that matches no
            // name makes Enum.Parse throw ArgumentException. This handler has no
            // mUpdatingFromRunMgr check.
            TestStepLib.Objects.RunMgr.StoreModeType storeMode = 
                (TestStepLib.Objects.RunMgr.StoreModeType)Enum.Parse(typeof(TestStepLib.Objects.RunMgr.StoreModeType), cbStoreMode.Text, true);
            TestStepLib.Objects.RunMgr.I.SetStoreMode( storeMode, false );
		}

		private void cmbRunUntilRepetition_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            if (mUpdatingFromRunMgr)
            {
                return;
            }
			// The selected item's text is passed unchanged as the repetition name.
			RunMgr.I.ActivateRunRepetition(cmbRunUntilRepetition.SelectedItem.ToString());
		}

		private void cmbRunUntilEventAction_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            if (mUpdatingFromRunMgr)
            {
                return;
            }
			// Case-insensitive parse of the selected text into the action enum.
			RunMgr.I.RunEventAction = 
                (RunMgr.RunEventActionType)Enum.Parse(typeof(RunMgr.RunEventActionType),
                    cmbRunUntilEventAction.SelectedItem.ToString(), true);
		}

		private void chkRunUntilEventAction_CheckedChanged(object sender, System.EventArgs e)
		{
			// Mirrors the check box straight into the run manager without checking
			// mUpdatingFromRunMgr.
			RunMgr.I.RunEventActionEnabled = chkRunUntilEventAction.Checked;
		}

        /// <summary>
        /// Refills both combos and then selects the names of the run manager's first two event
        /// definitions. Each definition's configuration control replaces the contents of its panel.
        /// Nothing is selected or replaced when the primary combo is empty.
        /// </summary>
        private void mUpdateRunEvents()
        {
			mPopulateRunEventCombos();
            if (cmbRunEvent1.Items.Count > 0)
            {
                cmbRunEvent1.SelectedItem =
                    RunMgr.I.RunEvent.EventDefinitions[0].Name;
				// A name not found among the items leaves the selection null, which happens for
				// example when only the marked inactive form of that name is listed. The
				// run-until-fail constant is then selected instead.
				if (cmbRunEvent1.SelectedItem == null)
				{
					cmbRunEvent1.SelectedItem = AteConstants.RUN_UNTIL_FAIL;
				}
                pnlRunEvent1Configuration.Controls.Clear();
                pnlRunEvent1Configuration.Controls.Add(RunMgr.I.RunEvent.EventDefinitions[0].ConfigurationControl);
                cmbRunEvent2.SelectedItem =
                    RunMgr.I.RunEvent.EventDefinitions[1].Name;
                pnlRunEvent2Configuration.Controls.Clear();
                pnlRunEvent2Configuration.Controls.Add(RunMgr.I.RunEvent.EventDefinitions[1].ConfigurationControl);
				// The OR caption and the secondary combo are shown only when there is more than
				// one secondary option.
				lblStopConditionORCaption.Visible = RunMgr.I.SecondaryRunEventOptions.Count > 1;
				cmbRunEvent2.Visible = RunMgr.I.SecondaryRunEventOptions.Count > 1;
            }
        }
        #endregion 
    }
}
