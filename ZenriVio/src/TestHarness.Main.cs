using System;
using System.IO;
using System.Windows.Forms;
using AgtAppUtilClass;
using TestStepLib;
using TestStepLib.Objects;
using ZenriVio.Framework;

namespace ZenriVio
{
	/// <summary>
	/// TestHarness.Main.cs - the program's start and the project (new / open / save) jobs.
	/// </summary>
	public partial class TestHarness : System.Windows.Forms.Form, IMRUClient, TestStepLib.Customizations.IFrameworkExtension, IAnalysis, ITests
	{
		/// <summary>
		/// The program's entry point: one instance at a time, the splash screen while the main
		/// window is built, then the main window. In documentation mode (docs=true) the window
		/// writes its documents while it is built; the splash is closed and the program ends.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			using (SingleProgramInstance spi = new SingleProgramInstance())
			{
				if (!spi.IsSingleInstance)
				{
					spi.RaiseOtherProcess();
					return;
				}
				Application.EnableVisualStyles();
				SplashScreen splash = new SplashScreen();
				splash.Show();
				Application.DoEvents();
				using (TestHarness testHarness = new TestHarness(splash, args))
				{
					if (testHarness.mGenerateDocsOnly)
					{
						splash.Close();
						return;
					}
					Application.Run(testHarness);
				}
			}
		}

		#region - Project -
		/// <summary>
		/// IMRUClient: a project picked from File > Recent Projects.
		/// </summary>
		public void OpenMRUFile(string file)
		{
			OpenProject(file, false);
		}

		/// <summary>
		/// Opens a saved project (its .proj file). Unless unsaved changes may be discarded, the user
		/// is asked to save them first; Cancel keeps the current project. False when the project
		/// was not loaded.
		/// </summary>
		public bool OpenProject(string projectFile, bool discardUnsaved)
		{
			if (!discardUnsaved && QuerySaveChanges() == DialogResult.Cancel)
			{
				return false;
			}
			bool loaded = LoadProject(projectFile);
			if (loaded && mMRUManager != null)
			{
				mMRUManager.Add(projectFile);
			}
			return loaded;
		}

		/// <summary>
		/// Starts a new project (File > New Project, remote NewProject). Unless unsaved changes
		/// may be discarded, the user is asked to save them first.
		/// </summary>
		public void CreateNewDevice(bool discardUnsaved)
		{
			if (!discardUnsaved && QuerySaveChanges() == DialogResult.Cancel)
			{
				return;
			}
			CreateNewProject();
		}

		/// <summary>
		/// An empty scratch-pad project: no results, no user project name, full access, the
		/// configuration defaults of the current mode and the default limit set.
		/// </summary>
		private void CreateNewProject()
		{
			mLoadingProject = true;
			try
			{
				SetMainStatus("Creating new project");
				ProjectManager.Instance.ComplianceReporter = mComplianceReport;
				mComplianceReport.ClearResults(false);
				ProjectManager.Instance.New();
				Settings.GetInstance().UserProjectName = string.Empty;
				Settings.GetInstance().UserProjectDir = string.Empty;
				Settings.GetInstance().CurrentConnnection = "UNKNOWN";
				mActiveLimitSet = new TestLimitSet();
				SetupConfigs();
				DefaultConfigs(true);
				mCustomDeviceDescription.RefreshControlsFromSettings();
				ConfigureReadOnlyMode(ProjectAccess.ReadAndWrite);
				try
				{
					mActivateDefaultLimitSet();
				}
				catch (ArgumentException e)
				{
					// A layout without the official limit set starts with none active.
					UserMsg.WriteToLog(e.Message);
				}
				lblActiveLimitSet.Text = ActiveLimitSetInfo.Name;
				SaveScratchPadProject(string.Empty);
			}
			finally
			{
				mLoadingProject = false;
			}
			tabTrialDetails.SelectedTab = null;
			UpdateTestResults();
			mUpdateTestAvailability(false);
			Dirty = false;
			mHandleDirtyIndicator();
			SelectTab(mDefaultTab);
		}

		/// <summary>
		/// Loads a saved project (or the scratch pad's unsaved results) through ProjectManager: its
		/// results, configuration variables, test selection and access level.
		/// </summary>
		private bool LoadProject(string projectFile)
		{
			bool loaded = false;
			mLoadingProject = true;
			try
			{
				SetMainStatus("Loading project");
				ProjectManager.Instance.ComplianceReporter = mComplianceReport;
				ComplianceReporter tempReporter = new ComplianceReporter(mTestList, mEvaluator, mReportHeaders, mCustomDeviceDescription);
				loaded = ProjectManager.Instance.Load(this, projectFile, tempReporter, mActiveLimitSet);
				if (loaded)
				{
					mComplianceReport.DoLoadReport(ProjectManager.Instance.ApplicationName,
						Path.Combine(Settings.GetInstance().ProjectDir, "report.dat"), false);
					SetupConfigs();
					mCustomDeviceDescription.RefreshControlsFromSettings();
					if (ProjectManager.Instance.RestoreSavedTestSelection)
					{
						mRestoreTestSelection();
					}
					RunMgr.I.ConfigureProviders();
					ConfigureReadOnlyMode(ProjectManager.Instance.Access);
					if (ProjectManager.Instance.Access != ProjectAccess.ReadAndWrite)
					{
						TellUserProjectIsReadOnly();
					}
					mAppEventConnector.ProjectLoaded();
				}
			}
			catch (Exception ex)
			{
				RemoteAppUtils.AssertLocal();
				UserMsg.Tell("Unable to open project:\n" + projectFile + "\n\n" + ex.Message, "Open Project", UserMsg.EMsgType.Error);
				loaded = false;
			}
			finally
			{
				mLoadingProject = false;
				SetMainStatus(string.Empty);
			}
			tabTrialDetails.SelectedTab = null;
			UpdateTestResults();
			mUpdateTestAvailability(false);
			Dirty = false;
			mHandleDirtyIndicator();
			SelectTab(mDefaultTab);
			return loaded;
		}

		/// <summary>
		/// Writes the scratch-pad project (results, report, test selection) and marks it as
		/// holding unsaved results, so a crash can restore them.
		/// </summary>
		private void SaveScratchPadProject(string statusText)
		{
			SetMainStatus(statusText);
			try
			{
				mComplianceReport.SaveReport();
				mSaveTestSelection();
				if (mComplianceReport.ReportedTests.Count > 0)
				{
					ProjectManager.SetUnsavedResultsIndicator();
				}
			}
			finally
			{
				SetMainStatus(string.Empty);
			}
		}

		/// <summary>
		/// Saves the project under the user's project name (asking for one, File > Save Project
		/// As, when it has none yet).
		/// </summary>
		private void SaveUserProject()
		{
			if (string.IsNullOrEmpty(Settings.GetInstance().UserProjectName) || string.IsNullOrEmpty(Settings.GetInstance().UserProjectDir))
			{
				mSaveProjectAs();
				return;
			}
			try
			{
				SaveScratchPadProject(UPDATING_PROJECT);
				SetMainStatus("Saving project");
				ProjectManager.Instance.Save();
				if (mMRUManager != null)
				{
					mMRUManager.Add(Path.Combine(Settings.GetInstance().UserProjectDir, Settings.GetInstance().UserProjectName + ".proj"));
				}
				Dirty = false;
				mHandleDirtyIndicator();
			}
			catch (Exception ex)
			{
				RemoteAppUtils.AssertLocal();
				UserMsg.Tell("The project was not saved. Reason:\n" + ex.Message, "Save Project", UserMsg.EMsgType.Error);
			}
			finally
			{
				SetMainStatus(string.Empty);
			}
		}

		/// <summary>
		/// Asks for the project's folder and name, then saves it there.
		/// </summary>
		private void mSaveProjectAs()
		{
			SaveProjectAs dialog = new SaveProjectAs(Settings.GetInstance());
			dialog.Action = SaveProjectAs.ActionType.Project;
			dialog.StartPosition = FormStartPosition.CenterParent;
			if (dialog.ShowDialog(this) != DialogResult.OK || string.IsNullOrEmpty(dialog.GroupName))
			{
				return;
			}
			if (Directory.Exists(dialog.DirPath) && dialog.DirPath != Settings.GetInstance().UserProjectDir)
			{
				if (UserMsg.Ask(this, "The folder\n" + dialog.DirPath + "\nexists already. Overwrite the project in it?", "Overwrite Project?",
					MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button2) != DialogResult.OK)
				{
					return;
				}
			}
			Settings.GetInstance().UserProjectBaseDir = Path.GetDirectoryName(dialog.DirPath);
			Settings.GetInstance().UserProjectDir = dialog.DirPath;
			Settings.GetInstance().UserProjectName = dialog.GroupName;
			SaveUserProject();
		}

		private const string TEST_SELECTION_FILE = "testselection.xml";

		/// <summary>
		/// The checked tests go with the project (scratch pad) so that opening it checks them again.
		/// </summary>
		private void mSaveTestSelection()
		{
			if (mTestViewer == null || !Directory.Exists(Settings.GetInstance().ProjectDir))
			{
				return;
			}
			Utils.SendObjectToFile(mTestViewer.GetCheckedTestList().ToArray(), typeof(int[]),
				Path.Combine(Settings.GetInstance().ProjectDir, TEST_SELECTION_FILE));
		}

		private void mRestoreTestSelection()
		{
			string file = Path.Combine(Settings.GetInstance().ProjectDir, TEST_SELECTION_FILE);
			if (!File.Exists(file))
			{
				return;
			}
			int[] ids = (int[])Utils.GetObjectFromFile(typeof(int[]), file);
			mTestViewer.CheckAllNodes(false);
			mTestViewer.CheckTestList(ids);
		}
		#endregion

		#region - File menu -
		private void mnuFileMenu_Popup(object sender, System.EventArgs e)
		{
			bool fullAccess = ProjectManager.Instance.Access == ProjectAccess.ReadAndWrite;
			mnuSaveProject.Enabled = fullAccess && Dirty;
			mnuSaveProjectAs.Enabled = fullAccess;
			bool hasResults = mComplianceReport.ReportedTests.Count > 0;
			mnuExportResults.Enabled = hasResults;
			mnuFilePrint.Enabled = mnuFilePrintPreview.Enabled = hasResults;
			mnuRecentProjects.Enabled = mnuRecentProjects.MenuItems.Count > 0;
		}

		private void mnuFileMenu_Click(object sender, System.EventArgs e)
		{
		}

		private void mnuFileNewDevice_Click(object sender, System.EventArgs e)
		{
			CreateNewDevice(false);
		}

		private void mnuOpenProject_Click(object sender, System.EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Projects (*.proj)|*.proj";
				dialog.InitialDirectory = ProjectManager.Instance.ProjectPath;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					OpenProject(dialog.FileName, false);
				}
			}
		}

		private void mnuSaveProject_Click(object sender, System.EventArgs e)
		{
			SaveUserProject();
		}

		private void mnuSaveProjectAs_Click(object sender, System.EventArgs e)
		{
			mSaveProjectAs();
		}

		/// <summary>
		/// The HTML report is what File > Print, Page Setup and Print Preview act on.
		/// </summary>
		private void mnuFilePrint_Click(object sender, System.EventArgs e)
		{
			ViewReport();
			mctlWebBrowserReport.ShowPrintDialog();
		}

		private void mnuFilePageSetup_Click(object sender, System.EventArgs e)
		{
			mctlWebBrowserReport.ShowPageSetupDialog();
		}

		private void mnuFilePrintPreview_Click(object sender, System.EventArgs e)
		{
			ViewReport();
			mctlWebBrowserReport.ShowPrintPreviewDialog();
		}
		#endregion
	}
}
