using System;	
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using ZenriVio.Framework;


namespace ZenriVio
{
	public partial class TestHarness : System.Windows.Forms.Form, IMRUClient, TestStepLib.Customizations.IFrameworkExtension, ZenriVio.Framework.IAnalysis, ZenriVio.Framework.ITests
	{ 
		#region Windows FORM Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestHarness));
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.mnuFileMenu = new System.Windows.Forms.MenuItem();
            this.mnuFileConnectToScope = new System.Windows.Forms.MenuItem();
            this.mnuFileOpenXML = new System.Windows.Forms.MenuItem();
            this.mnuSaveXMLAs = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.mnuFileNewDevice = new System.Windows.Forms.MenuItem();
            this.mnuOpenProject = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.mnuSaveProject = new System.Windows.Forms.MenuItem();
            this.mnuSaveProjectAs = new System.Windows.Forms.MenuItem();
            this.mnuExportResults = new System.Windows.Forms.MenuItem();
            this.mnuExportCsv = new System.Windows.Forms.MenuItem();
            this.mnuExportHtml = new System.Windows.Forms.MenuItem();
            this.menuItemExportHtmlSingleFile = new System.Windows.Forms.MenuItem();
            this.menuItemExportHtmlMultiFile = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.mnuFilePrint = new System.Windows.Forms.MenuItem();
            this.mnuFilePageSetup = new System.Windows.Forms.MenuItem();
            this.mnuFilePrintPreview = new System.Windows.Forms.MenuItem();
            this.mnuRecentProjects = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.mnuFileExit = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.mnuViewOptions = new System.Windows.Forms.MenuItem();
            this.mnuViewHTMLReport = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.mnuViewTaskFlow = new System.Windows.Forms.MenuItem();
            this.mnuViewTestTree = new System.Windows.Forms.MenuItem();
            this.mnuViewToolbar = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mnuViewPreferences = new System.Windows.Forms.MenuItem();
            this.mnuTools = new System.Windows.Forms.MenuItem();
            this.menuComplianceLimits = new System.Windows.Forms.MenuItem();
            this.menuActivateLimitSet = new System.Windows.Forms.MenuItem();
            this.menuCreateLimitSet = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.mnuHelpContents = new System.Windows.Forms.MenuItem();
            this.mnuViewTestProcedure = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.mnuHelpOtherApps = new System.Windows.Forms.MenuItem();
            this.mnuHelpAbout = new System.Windows.Forms.MenuItem();
            this.btnEditSteps = new System.Windows.Forms.Button();
            this.dlgOpenFile = new System.Windows.Forms.OpenFileDialog();
            this.tvctlTests = new System.Windows.Forms.TreeView();
            this.mnuTest = new System.Windows.Forms.ContextMenu();
            this.mnuRunSelectedTests = new System.Windows.Forms.MenuItem();
            this.mnuRetest = new System.Windows.Forms.MenuItem();
            this.mnuRunAllTests = new System.Windows.Forms.MenuItem();
            this.mnuRunTestNTimes = new System.Windows.Forms.MenuItem();
            this.mnuSelectNone = new System.Windows.Forms.MenuItem();
            this.mnuSelectAll = new System.Windows.Forms.MenuItem();
            this.mnuSelectBranchOnly = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.mnuRunAllCheckedTests = new System.Windows.Forms.MenuItem();
            this.mnuRunBranch = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.mnuViewSelectedResult = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.mnuClearResults = new System.Windows.Forms.MenuItem();
            this.mnuClearAll = new System.Windows.Forms.MenuItem();
            this.imglistToolbar = new System.Windows.Forms.ImageList(this.components);
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.statusTestsSelected = new System.Windows.Forms.StatusBarPanel();
            this.statusMain = new System.Windows.Forms.StatusBarPanel();
            this.statusConfig = new System.Windows.Forms.StatusBarPanel();
            this.statusRemote = new System.Windows.Forms.StatusBarPanel();
            this.panelLeftPane = new System.Windows.Forms.Panel();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.panelTestSelection = new System.Windows.Forms.Panel();
            this.splitter4 = new System.Windows.Forms.Splitter();
            this.panelTestSelectionTree = new System.Windows.Forms.Panel();
            this.btnMinimizeTestTree = new System.Windows.Forms.Button();
            this.panelTestDescription = new System.Windows.Forms.Panel();
            this.txtTestDescription = new System.Windows.Forms.TextBox();
            this.panelTestDetailName = new System.Windows.Forms.Panel();
            this.panelTestAndAvailability = new System.Windows.Forms.Panel();
            this.lblUnavailable = new System.Windows.Forms.Label();
            this.lblSelectedTestName = new System.Windows.Forms.Label();
            this.btnConfigureTest = new System.Windows.Forms.Button();
            this.panelTestSelectionRight = new System.Windows.Forms.Panel();
            this.grpTestSelection = new System.Windows.Forms.GroupBox();
            this.btnConfigureTests = new System.Windows.Forms.Button();
            this.btnRunCheckedTests = new System.Windows.Forms.Button();
            this.btnViewResults = new System.Windows.Forms.Button();
            this.btnSelectAllTests = new System.Windows.Forms.Button();
            this.btnDeselectAllTests = new System.Windows.Forms.Button();
            this.toolbarMain = new System.Windows.Forms.ToolBar();
            this.btnNewDevice = new System.Windows.Forms.ToolBarButton();
            this.btnOpenProject = new System.Windows.Forms.ToolBarButton();
            this.btnSaveProject = new System.Windows.Forms.ToolBarButton();
            this.sep2 = new System.Windows.Forms.ToolBarButton();
            this.btnConfigure = new System.Windows.Forms.ToolBarButton();
            this.btnRunTests = new System.Windows.Forms.ToolBarButton();
            this.btnRunBranch = new System.Windows.Forms.ToolBarButton();
            this.btnResults = new System.Windows.Forms.ToolBarButton();
            this.sep1 = new System.Windows.Forms.ToolBarButton();
            this.btnSelectAll = new System.Windows.Forms.ToolBarButton();
            this.btnSelectNone = new System.Windows.Forms.ToolBarButton();
            this.btnToggleInfo = new System.Windows.Forms.ToolBarButton();
            this.btnDeleteSelectedResults = new System.Windows.Forms.ToolBarButton();
            this.btnPreferences = new System.Windows.Forms.ToolBarButton();
            this.btnBack = new System.Windows.Forms.ToolBarButton();
            this.btnForward = new System.Windows.Forms.ToolBarButton();
            this.btnSaveAs = new System.Windows.Forms.ToolBarButton();
            this.btnPrintPreview = new System.Windows.Forms.ToolBarButton();
            this.btnPrintSilent = new System.Windows.Forms.ToolBarButton();
            this.sep3 = new System.Windows.Forms.ToolBarButton();
            this.btnReloadXML = new System.Windows.Forms.ToolBarButton();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabSetupEnvironment = new System.Windows.Forms.TabPage();
            this.tabTestSelection = new System.Windows.Forms.TabPage();
            this.tabConfigureTest = new System.Windows.Forms.TabPage();
            this.panelConfiguration = new System.Windows.Forms.Panel();
            this.tvctlTestSettings = new ZenriVio.ComboboxTreeView();
            this.splitter7 = new System.Windows.Forms.Splitter();
            this.panelConfigDetails = new System.Windows.Forms.Panel();
            this.txtSelectedConfigDescription = new System.Windows.Forms.TextBox();
            this.panelConfigDetailsControls = new System.Windows.Forms.Panel();
            this.lblSelectedSetting = new System.Windows.Forms.Label();
            this.panelComplianceLimits = new System.Windows.Forms.Panel();
            this.lblActiveLimitSetCaption = new System.Windows.Forms.Label();
            this.lblActiveLimitSet = new System.Windows.Forms.Label();
            this.btnConfigActivateLimitSet = new System.Windows.Forms.Button();
            this.panelUserDebugMode = new System.Windows.Forms.Panel();
            this.lblMode = new System.Windows.Forms.Label();
            this.radioDebugMode = new System.Windows.Forms.RadioButton();
            this.radioCompliance = new System.Windows.Forms.RadioButton();
            this.tabConnect = new System.Windows.Forms.TabPage();
            this.mWebConnect = new System.Windows.Forms.WebBrowser();
            this.panelCompletedInstructions = new System.Windows.Forms.Panel();
            this.btnRunTestsFromConnect = new System.Windows.Forms.Button();
            this.panelCompletedInstructionsCheckbox = new System.Windows.Forms.Panel();
            this.chkCompletedConnectivity = new System.Windows.Forms.CheckBox();
            this.btnViewWfm = new System.Windows.Forms.Button();
            this.splitterConnect = new System.Windows.Forms.Splitter();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblConnectFollowInstructions = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.lblNumPhysicalConnections = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.lblConnectionNumTestsChecked = new System.Windows.Forms.Label();
            this.lblFirstConnection = new System.Windows.Forms.Label();
            this.tabPageRunTests = new System.Windows.Forms.TabPage();
            this.pnlRunTestsRight = new System.Windows.Forms.Panel();
            this.pnlRunTestsRightTop = new System.Windows.Forms.Panel();
            this.grpPermutations = new System.Windows.Forms.GroupBox();
            this.btnShowPermutationStatus = new System.Windows.Forms.Button();
            this.btnManageTestPlans = new System.Windows.Forms.Button();
            this.chkEnableTestPlanRun = new System.Windows.Forms.CheckBox();
            this.pnlRunTestsRightBottom = new System.Windows.Forms.Panel();
            this.grpRunUntil = new System.Windows.Forms.GroupBox();
            this.btnConfigureEmail = new System.Windows.Forms.Button();
            this.chkRunUntilEmail = new System.Windows.Forms.CheckBox();
            this.pnlRunRepetitionConfig = new System.Windows.Forms.Panel();
            this.cmbRunUntilEventAction = new System.Windows.Forms.ComboBox();
            this.chkRunUntilEventAction = new System.Windows.Forms.CheckBox();
            this.cmbRunUntilRepetition = new System.Windows.Forms.ComboBox();
            this.lblRunUntilRepetitionCaption = new System.Windows.Forms.Label();
            this.grpStoreMode = new System.Windows.Forms.GroupBox();
            this.cbStoreMode = new System.Windows.Forms.ComboBox();
            this.lblStoreModePart2 = new System.Windows.Forms.Label();
            this.lblStoreModePart1 = new System.Windows.Forms.Label();
            this.txtRunSettingsDescription = new System.Windows.Forms.TextBox();
            this.grpEvent = new System.Windows.Forms.GroupBox();
            this.pnlRunEvent2Configuration = new System.Windows.Forms.Panel();
            this.cmbRunEvent2 = new System.Windows.Forms.ComboBox();
            this.lblStopConditionORCaption = new System.Windows.Forms.Label();
            this.pnlRunEvent1Configuration = new System.Windows.Forms.Panel();
            this.cmbRunEvent1 = new System.Windows.Forms.ComboBox();
            this.btnRunTestsRunTests = new System.Windows.Forms.Button();
            this.pnlRunTestsLeft = new System.Windows.Forms.Panel();
            this.lblRunTestsCurrentConnection = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblMultiConfigWarning = new System.Windows.Forms.Label();
            this.lblRunTestsNumConnections = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.lblRunTestNumChecked = new System.Windows.Forms.Label();
            this.lblRunTestTitle = new System.Windows.Forms.Label();
            this.tabReport = new System.Windows.Forms.TabPage();
            this.panelResults = new System.Windows.Forms.Panel();
            this.panelResultsList = new System.Windows.Forms.Panel();
            this.lstResults = new System.Windows.Forms.ListView();
            this.columnHeaderTestName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderMeasuredValue = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderMargin = new System.Windows.Forms.ColumnHeader();
            this.SpecRange = new System.Windows.Forms.ColumnHeader();
            this.mnuResult = new System.Windows.Forms.ContextMenu();
            this.mnuDeleteTrial = new System.Windows.Forms.MenuItem();
            this.mnuDeleteResult = new System.Windows.Forms.MenuItem();
            this.mnuDeleteAll = new System.Windows.Forms.MenuItem();
            this.mnuRetestResult = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.mnuViewHTMLResults = new System.Windows.Forms.MenuItem();
            this.pnlResultsSkipped = new System.Windows.Forms.Panel();
            this.lnkLblResultsSkippedDetails = new System.Windows.Forms.LinkLabel();
            this.pnlResultsSummary = new System.Windows.Forms.Panel();
            this.lblSkippedTestCaption = new System.Windows.Forms.Label();
            this.splitter5 = new System.Windows.Forms.Splitter();
            this.panelResultDetails = new System.Windows.Forms.Panel();
            this.tabTrialDetails = new System.Windows.Forms.TabControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.lstResultDetails = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.lstTrialSummaryDetails = new System.Windows.Forms.ListView();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.splitterResultDetails = new System.Windows.Forms.Splitter();
            this.panelResultImages = new System.Windows.Forms.Panel();
            this.panelTrialSummaryOverview = new System.Windows.Forms.Panel();
            this.grpExtremeTrialLink = new System.Windows.Forms.GroupBox();
            this.lnkTrialSummaryExtremeTrial = new System.Windows.Forms.LinkLabel();
            this.grpExtremeTrial = new System.Windows.Forms.GroupBox();
            this.lblTrialSummaryNumTrials = new System.Windows.Forms.Label();
            this.grpShowDetails = new System.Windows.Forms.GroupBox();
            this.lnkModifyViewFilterNExtreme = new System.Windows.Forms.LinkLabel();
            this.lblViewFilterExtremeNTrials2 = new System.Windows.Forms.Label();
            this.splitterTrialSummary = new System.Windows.Forms.Splitter();
            this.lblSelectedResultName = new System.Windows.Forms.Label();
            this.tabHtmlReport = new System.Windows.Forms.TabPage();
            this.mctlWebBrowserReport = new System.Windows.Forms.WebBrowser();
            this.button1 = new System.Windows.Forms.Button();
            this.mErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.panelMain = new System.Windows.Forms.Panel();
            this.panelRight = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.splitter3 = new System.Windows.Forms.Splitter();
            this.panelTaskFlow = new System.Windows.Forms.Panel();
            this.mnuLargeTaskFlow = new System.Windows.Forms.ContextMenu();
            this.mnuMinimizeLargeTaskFlow = new System.Windows.Forms.MenuItem();
            this.mnuCloseLargeTaskFlow = new System.Windows.Forms.MenuItem();
            this.btnTaskFlowSetupEnvironment = new System.Windows.Forms.RadioButton();
            this.btnTaskFlowRunTests = new System.Windows.Forms.Button();
            this.btnTaskFlowConnect = new System.Windows.Forms.RadioButton();
            this.btnTaskFlowConfigTests = new System.Windows.Forms.RadioButton();
            this.btnTaskFlowSelectTests = new System.Windows.Forms.RadioButton();
            this.btnMinimizeTaskFlow = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.panelMinimizedTaskFlow = new System.Windows.Forms.Panel();
            this.mnuTaskFlow = new System.Windows.Forms.ContextMenu();
            this.mnuCloseTaskFlowWindow = new System.Windows.Forms.MenuItem();
            this.btnShowTaskFlow = new System.Windows.Forms.Button();
            this.mnuDebug = new System.Windows.Forms.ContextMenu();
            this.mnuShowDebugOutput = new System.Windows.Forms.MenuItem();
            this.mnuStopBeforeEachStep = new System.Windows.Forms.MenuItem();
            this.mnuScopePresent = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.mnuReloadAppDefinition = new System.Windows.Forms.MenuItem();
            this.mnuDebugKeepAppOnTop = new System.Windows.Forms.MenuItem();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.button2 = new System.Windows.Forms.Button();
            this.label11 = new System.Windows.Forms.Label();
            this.mnuToolsMhtRepair = new System.Windows.Forms.MenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.statusTestsSelected)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusConfig)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusRemote)).BeginInit();
            this.panelLeftPane.SuspendLayout();
            this.panelTestSelection.SuspendLayout();
            this.panelTestSelectionTree.SuspendLayout();
            this.panelTestDescription.SuspendLayout();
            this.panelTestDetailName.SuspendLayout();
            this.panelTestAndAvailability.SuspendLayout();
            this.panelTestSelectionRight.SuspendLayout();
            this.grpTestSelection.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabTestSelection.SuspendLayout();
            this.tabConfigureTest.SuspendLayout();
            this.panelConfiguration.SuspendLayout();
            this.panelConfigDetails.SuspendLayout();
            this.panelComplianceLimits.SuspendLayout();
            this.panelUserDebugMode.SuspendLayout();
            this.tabConnect.SuspendLayout();
            this.panelCompletedInstructions.SuspendLayout();
            this.panelCompletedInstructionsCheckbox.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabPageRunTests.SuspendLayout();
            this.pnlRunTestsRight.SuspendLayout();
            this.pnlRunTestsRightTop.SuspendLayout();
            this.grpPermutations.SuspendLayout();
            this.pnlRunTestsRightBottom.SuspendLayout();
            this.grpRunUntil.SuspendLayout();
            this.grpStoreMode.SuspendLayout();
            this.grpEvent.SuspendLayout();
            this.pnlRunTestsLeft.SuspendLayout();
            this.tabReport.SuspendLayout();
            this.panelResults.SuspendLayout();
            this.panelResultsList.SuspendLayout();
            this.pnlResultsSkipped.SuspendLayout();
            this.panelResultDetails.SuspendLayout();
            this.tabTrialDetails.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panelTrialSummaryOverview.SuspendLayout();
            this.grpExtremeTrialLink.SuspendLayout();
            this.grpExtremeTrial.SuspendLayout();
            this.grpShowDetails.SuspendLayout();
            this.tabHtmlReport.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mErrorProvider)).BeginInit();
            this.panelMain.SuspendLayout();
            this.panelRight.SuspendLayout();
            this.panelTaskFlow.SuspendLayout();
            this.panelMinimizedTaskFlow.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuFileMenu,
            this.menuItem2,
            this.mnuTools,
            this.menuItem3});
            // 
            // mnuFileMenu
            // 
            this.mnuFileMenu.Index = 0;
            this.mnuFileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuFileConnectToScope,
            this.mnuFileOpenXML,
            this.mnuSaveXMLAs,
            this.menuItem11,
            this.mnuFileNewDevice,
            this.mnuOpenProject,
            this.menuItem14,
            this.mnuSaveProject,
            this.mnuSaveProjectAs,
            this.mnuExportResults,
            this.menuItem10,
            this.mnuFilePrint,
            this.mnuFilePageSetup,
            this.mnuFilePrintPreview,
            this.mnuRecentProjects,
            this.menuItem15,
            this.mnuFileExit});
            this.mnuFileMenu.Text = "File";
            this.mnuFileMenu.Popup += new System.EventHandler(this.mnuFileMenu_Popup);
            this.mnuFileMenu.Click += new System.EventHandler(this.mnuFileMenu_Click);
            // 
            // mnuFileConnectToScope
            // 
            this.mnuFileConnectToScope.Index = 0;
            this.mnuFileConnectToScope.Text = "Connect to Scope...";
            this.mnuFileConnectToScope.Click += new System.EventHandler(this.mnuFileConnectToScope_Click);
            // 
            // mnuFileOpenXML
            // 
            this.mnuFileOpenXML.Index = 1;
            this.mnuFileOpenXML.Text = "Open XML File...";
            this.mnuFileOpenXML.Visible = false;
            this.mnuFileOpenXML.Click += new System.EventHandler(this.mnuFileOpenXML_Click);
            // 
            // mnuSaveXMLAs
            // 
            this.mnuSaveXMLAs.Index = 2;
            this.mnuSaveXMLAs.Text = "Save XML As...";
            this.mnuSaveXMLAs.Visible = false;
            this.mnuSaveXMLAs.Click += new System.EventHandler(this.mnuSaveXMLAs_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 3;
            this.menuItem11.Text = "-";
            this.menuItem11.Visible = false;
            // 
            // mnuFileNewDevice
            // 
            this.mnuFileNewDevice.Index = 4;
            this.mnuFileNewDevice.Text = "New Project...";
            this.mnuFileNewDevice.Click += new System.EventHandler(this.mnuFileNewDevice_Click);
            // 
            // mnuOpenProject
            // 
            this.mnuOpenProject.Index = 5;
            this.mnuOpenProject.Text = "Open Project...";
            this.mnuOpenProject.Click += new System.EventHandler(this.mnuOpenProject_Click);
            // 
            // menuItem14
            // 
            this.menuItem14.Index = 6;
            this.menuItem14.Text = "-";
            // 
            // mnuSaveProject
            // 
            this.mnuSaveProject.Index = 7;
            this.mnuSaveProject.Text = "Save Project";
            this.mnuSaveProject.Click += new System.EventHandler(this.mnuSaveProject_Click);
            // 
            // mnuSaveProjectAs
            // 
            this.mnuSaveProjectAs.Index = 8;
            this.mnuSaveProjectAs.Text = "Save Project &As...";
            this.mnuSaveProjectAs.Click += new System.EventHandler(this.mnuSaveProjectAs_Click);
            // 
            // mnuExportResults
            // 
            this.mnuExportResults.Index = 9;
            this.mnuExportResults.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuExportCsv,
            this.mnuExportHtml});
            this.mnuExportResults.Text = "Export Results";
            // 
            // mnuExportCsv
            // 
            this.mnuExportCsv.Index = 0;
            this.mnuExportCsv.Text = "CSV";
            this.mnuExportCsv.Click += new System.EventHandler(this.mnuExportCSV_Click);
            // 
            // mnuExportHtml
            // 
            this.mnuExportHtml.Index = 1;
            this.mnuExportHtml.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemExportHtmlSingleFile,
            this.menuItemExportHtmlMultiFile});
            this.mnuExportHtml.Text = "HTML";
            // 
            // menuItemExportHtmlSingleFile
            // 
            this.menuItemExportHtmlSingleFile.Index = 0;
            this.menuItemExportHtmlSingleFile.Text = "Single-File";
            this.menuItemExportHtmlSingleFile.Click += new System.EventHandler(this.menuItemExportHtmlSingleFile_Click);
            // 
            // menuItemExportHtmlMultiFile
            // 
            this.menuItemExportHtmlMultiFile.Index = 1;
            this.menuItemExportHtmlMultiFile.Text = "Multi-File";
            this.menuItemExportHtmlMultiFile.Click += new System.EventHandler(this.menuItemExportHtmlMultiFile_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 10;
            this.menuItem10.Text = "-";
            // 
            // mnuFilePrint
            // 
            this.mnuFilePrint.Index = 11;
            this.mnuFilePrint.Text = "Print...";
            this.mnuFilePrint.Click += new System.EventHandler(this.mnuFilePrint_Click);
            // 
            // mnuFilePageSetup
            // 
            this.mnuFilePageSetup.Index = 12;
            this.mnuFilePageSetup.Text = "Page Setup...";
            this.mnuFilePageSetup.Click += new System.EventHandler(this.mnuFilePageSetup_Click);
            // 
            // mnuFilePrintPreview
            // 
            this.mnuFilePrintPreview.Index = 13;
            this.mnuFilePrintPreview.Text = "Print Preview...";
            this.mnuFilePrintPreview.Click += new System.EventHandler(this.mnuFilePrintPreview_Click);
            // 
            // mnuRecentProjects
            // 
            this.mnuRecentProjects.Index = 14;
            this.mnuRecentProjects.Text = "Recent Projects";
            // 
            // menuItem15
            // 
            this.menuItem15.Index = 15;
            this.menuItem15.Text = "-";
            // 
            // mnuFileExit
            // 
            this.mnuFileExit.Index = 16;
            this.mnuFileExit.Text = "E&xit";
            this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 1;
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuViewOptions,
            this.mnuViewHTMLReport,
            this.menuItem6,
            this.mnuViewTaskFlow,
            this.mnuViewTestTree,
            this.mnuViewToolbar,
            this.menuItem1,
            this.mnuViewPreferences});
            this.menuItem2.Text = "View";
            this.menuItem2.Popup += new System.EventHandler(this.menuItem2_Popup);
            // 
            // mnuViewOptions
            // 
            this.mnuViewOptions.Index = 0;
            this.mnuViewOptions.Text = "Test Configuration...";
            this.mnuViewOptions.Click += new System.EventHandler(this.mnuViewOptions_Click);
            // 
            // mnuViewHTMLReport
            // 
            this.mnuViewHTMLReport.Index = 1;
            this.mnuViewHTMLReport.Text = "HTML Report...";
            this.mnuViewHTMLReport.Click += new System.EventHandler(this.mnuViewHTMLReport_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 2;
            this.menuItem6.Text = "-";
            // 
            // mnuViewTaskFlow
            // 
            this.mnuViewTaskFlow.Index = 3;
            this.mnuViewTaskFlow.Text = "Task Flow";
            this.mnuViewTaskFlow.Click += new System.EventHandler(this.mnuViewTaskFlow_Click);
            // 
            // mnuViewTestTree
            // 
            this.mnuViewTestTree.Index = 4;
            this.mnuViewTestTree.Text = "Test Tree";
            this.mnuViewTestTree.Visible = false;
            this.mnuViewTestTree.Click += new System.EventHandler(this.mnuViewTestTree_Click);
            // 
            // mnuViewToolbar
            // 
            this.mnuViewToolbar.Index = 5;
            this.mnuViewToolbar.Text = "Toolbar";
            this.mnuViewToolbar.Click += new System.EventHandler(this.mnuViewToolbar_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 6;
            this.menuItem1.Text = "-";
            // 
            // mnuViewPreferences
            // 
            this.mnuViewPreferences.Index = 7;
            this.mnuViewPreferences.Text = "Preferences...";
            this.mnuViewPreferences.Click += new System.EventHandler(this.mnuViewPreferences_Click);
            // 
            // mnuTools
            // 
            this.mnuTools.Index = 2;
            this.mnuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuComplianceLimits});
            this.mnuTools.Text = "Tools";
            this.mnuTools.Popup += new System.EventHandler(this.mnuTools_Popup);
            // 
            // menuComplianceLimits
            // 
            this.menuComplianceLimits.Index = 0;
            this.menuComplianceLimits.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuActivateLimitSet,
            this.menuCreateLimitSet});
            this.menuComplianceLimits.Text = "Compliance limits";
            // 
            // menuActivateLimitSet
            // 
            this.menuActivateLimitSet.Index = 0;
            this.menuActivateLimitSet.Text = "Activate/Refresh limit set...";
            this.menuActivateLimitSet.Click += new System.EventHandler(this.btnActivateLimitSet_Click);
            // 
            // menuCreateLimitSet
            // 
            this.menuCreateLimitSet.Index = 1;
            this.menuCreateLimitSet.Text = "Create/Edit limit set...";
            this.menuCreateLimitSet.Click += new System.EventHandler(this.btnCreateLimitSet_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 3;
            this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuHelpContents,
            this.mnuViewTestProcedure,
            this.menuItem9,
            this.mnuHelpOtherApps,
            this.mnuHelpAbout});
            this.menuItem3.Text = "Help";
            this.menuItem3.Popup += new System.EventHandler(this.menuItem3_Popup);
            // 
            // mnuHelpContents
            // 
            this.mnuHelpContents.Index = 0;
            this.mnuHelpContents.Text = "Contents...";
            this.mnuHelpContents.Click += new System.EventHandler(this.mnuHelpContents_Click);
            // 
            // mnuViewTestProcedure
            // 
            this.mnuViewTestProcedure.Index = 1;
            this.mnuViewTestProcedure.Text = "View Test Procedure (pdf)...";
            this.mnuViewTestProcedure.Click += new System.EventHandler(this.mnuViewTestProcedure_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 2;
            this.menuItem9.Text = "-";
            // 
            // mnuHelpOtherApps
            // 
            this.mnuHelpOtherApps.Index = 3;
            this.mnuHelpOtherApps.Text = "Infiniium Homepage...";
            this.mnuHelpOtherApps.Click += new System.EventHandler(this.mnuHelpOtherApps_Click);
            // 
            // mnuHelpAbout
            // 
            this.mnuHelpAbout.Index = 4;
            this.mnuHelpAbout.Text = "About...";
            this.mnuHelpAbout.Click += new System.EventHandler(this.mnuHelpAbout_Click);
            // 
            // btnEditSteps
            // 
            this.btnEditSteps.Location = new System.Drawing.Point(88, 24);
            this.btnEditSteps.Name = "btnEditSteps";
            this.btnEditSteps.Size = new System.Drawing.Size(75, 20);
            this.btnEditSteps.TabIndex = 12;
            this.btnEditSteps.Text = "Edit Steps...";
            this.btnEditSteps.Visible = false;
            this.btnEditSteps.Click += new System.EventHandler(this.btnEditSteps_Click);
            // 
            // tvctlTests
            // 
            this.tvctlTests.CheckBoxes = true;
            this.tvctlTests.ContextMenu = this.mnuTest;
            this.tvctlTests.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvctlTests.ImageIndex = 7;
            this.tvctlTests.ImageList = this.imglistToolbar;
            this.tvctlTests.ItemHeight = 16;
            this.tvctlTests.Location = new System.Drawing.Point(0, 0);
            this.tvctlTests.Name = "tvctlTests";
            this.tvctlTests.SelectedImageIndex = 7;
            this.tvctlTests.Size = new System.Drawing.Size(377, 233);
            this.tvctlTests.TabIndex = 18;
            this.tvctlTests.DoubleClick += new System.EventHandler(this.tvctlTests_DoubleClick);
            this.tvctlTests.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tvctlTests_MouseUp);
            this.tvctlTests.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvctlTests_AfterSelect);
            this.tvctlTests.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvctlTests_MouseDown);
            this.tvctlTests.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tvctlTests_KeyUp);
            // 
            // mnuTest
            // 
            this.mnuTest.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuRunSelectedTests,
            this.mnuRetest,
            this.mnuRunAllTests,
            this.mnuRunTestNTimes,
            this.mnuSelectNone,
            this.mnuSelectAll,
            this.mnuSelectBranchOnly,
            this.menuItem12,
            this.menuItem4,
            this.menuItem5});
            this.mnuTest.Popup += new System.EventHandler(this.mnuTest_Popup);
            // 
            // mnuRunSelectedTests
            // 
            this.mnuRunSelectedTests.Index = 0;
            this.mnuRunSelectedTests.Text = "Run Selected Test(s)";
            this.mnuRunSelectedTests.Visible = false;
            this.mnuRunSelectedTests.Click += new System.EventHandler(this.mnuRunSelectedTests_Click);
            // 
            // mnuRetest
            // 
            this.mnuRetest.Index = 1;
            this.mnuRetest.Text = "Clear/Re-run Test(s)";
            this.mnuRetest.Visible = false;
            this.mnuRetest.Click += new System.EventHandler(this.mnuRetest_Click);
            // 
            // mnuRunAllTests
            // 
            this.mnuRunAllTests.Index = 2;
            this.mnuRunAllTests.Text = "Run All Tests";
            this.mnuRunAllTests.Visible = false;
            this.mnuRunAllTests.Click += new System.EventHandler(this.mnuRunAllTests_Click);
            // 
            // mnuRunTestNTimes
            // 
            this.mnuRunTestNTimes.Index = 3;
            this.mnuRunTestNTimes.Text = "Run Test n Times...";
            this.mnuRunTestNTimes.Visible = false;
            // 
            // mnuSelectNone
            // 
            this.mnuSelectNone.Index = 4;
            this.mnuSelectNone.Text = "Uncheck All";
            this.mnuSelectNone.Click += new System.EventHandler(this.mnuSelectNone_Click);
            // 
            // mnuSelectAll
            // 
            this.mnuSelectAll.Index = 5;
            this.mnuSelectAll.Text = "Check All";
            this.mnuSelectAll.Click += new System.EventHandler(this.mnuSelectAll_Click);
            // 
            // mnuSelectBranchOnly
            // 
            this.mnuSelectBranchOnly.Index = 6;
            this.mnuSelectBranchOnly.Text = "Check This Branch Only";
            this.mnuSelectBranchOnly.Click += new System.EventHandler(this.mnuSelectBranchOnly_Click);
            // 
            // menuItem12
            // 
            this.menuItem12.Index = 7;
            this.menuItem12.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuRunAllCheckedTests,
            this.mnuRunBranch});
            this.menuItem12.Text = "Run";
            // 
            // mnuRunAllCheckedTests
            // 
            this.mnuRunAllCheckedTests.Index = 0;
            this.mnuRunAllCheckedTests.Text = "All Checked Tests...";
            this.mnuRunAllCheckedTests.Click += new System.EventHandler(this.menuItem13_Click);
            // 
            // mnuRunBranch
            // 
            this.mnuRunBranch.Index = 1;
            this.mnuRunBranch.Text = "Selected Branch Only...";
            this.mnuRunBranch.Click += new System.EventHandler(this.mnuRunBranch_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 8;
            this.menuItem4.Text = "-";
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 9;
            this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuViewSelectedResult,
            this.menuItem7,
            this.mnuClearResults,
            this.mnuClearAll});
            this.menuItem5.Text = "Results";
            // 
            // mnuViewSelectedResult
            // 
            this.mnuViewSelectedResult.Index = 0;
            this.mnuViewSelectedResult.Text = "View All Results...";
            this.mnuViewSelectedResult.Click += new System.EventHandler(this.mnuViewSelectedResult_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 1;
            this.menuItem7.Text = "-";
            // 
            // mnuClearResults
            // 
            this.mnuClearResults.Index = 2;
            this.mnuClearResults.Text = "Clear Result(s) for this Branch";
            this.mnuClearResults.Click += new System.EventHandler(this.mnuClearResults_Click);
            // 
            // mnuClearAll
            // 
            this.mnuClearAll.Index = 3;
            this.mnuClearAll.Text = "Clear All Results";
            this.mnuClearAll.Click += new System.EventHandler(this.mnuClearAll_Click);
            // 
            // imglistToolbar
            // 
            this.imglistToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglistToolbar.ImageStream")));
            this.imglistToolbar.TransparentColor = System.Drawing.Color.Gray;
            this.imglistToolbar.Images.SetKeyName(0, "");
            this.imglistToolbar.Images.SetKeyName(1, "");
            this.imglistToolbar.Images.SetKeyName(2, "");
            this.imglistToolbar.Images.SetKeyName(3, "");
            this.imglistToolbar.Images.SetKeyName(4, "");
            this.imglistToolbar.Images.SetKeyName(5, "");
            this.imglistToolbar.Images.SetKeyName(6, "");
            this.imglistToolbar.Images.SetKeyName(7, "");
            this.imglistToolbar.Images.SetKeyName(8, "");
            this.imglistToolbar.Images.SetKeyName(9, "");
            this.imglistToolbar.Images.SetKeyName(10, "");
            this.imglistToolbar.Images.SetKeyName(11, "");
            this.imglistToolbar.Images.SetKeyName(12, "");
            this.imglistToolbar.Images.SetKeyName(13, "");
            this.imglistToolbar.Images.SetKeyName(14, "");
            this.imglistToolbar.Images.SetKeyName(15, "");
            this.imglistToolbar.Images.SetKeyName(16, "");
            this.imglistToolbar.Images.SetKeyName(17, "");
            this.imglistToolbar.Images.SetKeyName(18, "");
            this.imglistToolbar.Images.SetKeyName(19, "");
            this.imglistToolbar.Images.SetKeyName(20, "");
            this.imglistToolbar.Images.SetKeyName(21, "");
            this.imglistToolbar.Images.SetKeyName(22, "");
            this.imglistToolbar.Images.SetKeyName(23, "");
            this.imglistToolbar.Images.SetKeyName(24, "");
            this.imglistToolbar.Images.SetKeyName(sScrollBarFudgeWidth, "");
            this.imglistToolbar.Images.SetKeyName(26, "");
            this.imglistToolbar.Images.SetKeyName(27, "");
            this.imglistToolbar.Images.SetKeyName(28, "");
            this.imglistToolbar.Images.SetKeyName(29, "");
            this.imglistToolbar.Images.SetKeyName(30, "");
            this.imglistToolbar.Images.SetKeyName(31, "");
            this.imglistToolbar.Images.SetKeyName(32, "");
            this.imglistToolbar.Images.SetKeyName(33, "");
            this.imglistToolbar.Images.SetKeyName(34, "");
            this.imglistToolbar.Images.SetKeyName(35, "");
            this.imglistToolbar.Images.SetKeyName(36, "");
            this.imglistToolbar.Images.SetKeyName(37, "");
            this.imglistToolbar.Images.SetKeyName(38, "");
            this.imglistToolbar.Images.SetKeyName(39, "");
            this.imglistToolbar.Images.SetKeyName(40, "");
            this.imglistToolbar.Images.SetKeyName(41, "");
            this.imglistToolbar.Images.SetKeyName(42, "");
            this.imglistToolbar.Images.SetKeyName(43, "");
            this.imglistToolbar.Images.SetKeyName(44, "");
            this.imglistToolbar.Images.SetKeyName(45, "");
            this.imglistToolbar.Images.SetKeyName(46, "");
            this.imglistToolbar.Images.SetKeyName(47, "");
            this.imglistToolbar.Images.SetKeyName(48, "");
            this.imglistToolbar.Images.SetKeyName(49, "");
            this.imglistToolbar.Images.SetKeyName(50, "");
            this.imglistToolbar.Images.SetKeyName(51, "");
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 403);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusTestsSelected,
            this.statusMain,
            this.statusConfig,
            this.statusRemote});
            this.statusBar1.ShowPanels = true;
            this.statusBar1.Size = new System.Drawing.Size(632, 22);
            this.statusBar1.TabIndex = 22;
            this.statusBar1.Text = "statusBar1";
            this.statusBar1.DoubleClick += new System.EventHandler(this.statusBar1_DoubleClick);
            this.statusBar1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.statusBar1_KeyPress);
            this.statusBar1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.statusBar1_MouseUp);
            // 
            // statusTestsSelected
            // 
            this.statusTestsSelected.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            this.statusTestsSelected.Icon = ((System.Drawing.Icon)(resources.GetObject("statusTestsSelected.Icon")));
            this.statusTestsSelected.MinWidth = 20;
            this.statusTestsSelected.Name = "statusTestsSelected";
            this.statusTestsSelected.Text = "None";
            this.statusTestsSelected.Width = 62;
            // 
            // statusMain
            // 
            this.statusMain.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            this.statusMain.Name = "statusMain";
            this.statusMain.Width = 10;
            // 
            // statusConfig
            // 
            this.statusConfig.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            this.statusConfig.Name = "statusConfig";
            this.statusConfig.Width = 10;
            // 
            // statusRemote
            // 
            this.statusRemote.Name = "statusRemote";
            this.statusRemote.Width = 50;
            // 
            // panelLeftPane
            // 
            this.panelLeftPane.BackColor = System.Drawing.SystemColors.Control;
            this.panelLeftPane.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelLeftPane.Controls.Add(this.splitter2);
            this.panelLeftPane.Controls.Add(this.panelTestSelection);
            this.panelLeftPane.Controls.Add(this.btnEditSteps);
            this.panelLeftPane.Controls.Add(this.panelTestSelectionRight);
            this.panelLeftPane.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLeftPane.Location = new System.Drawing.Point(0, 0);
            this.panelLeftPane.Name = "panelLeftPane";
            this.panelLeftPane.Size = new System.Drawing.Size(477, 337);
            this.panelLeftPane.TabIndex = 24;
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter2.Location = new System.Drawing.Point(374, 0);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(3, 333);
            this.splitter2.TabIndex = 24;
            this.splitter2.TabStop = false;
            this.splitter2.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter2_SplitterMoved);
            // 
            // panelTestSelection
            // 
            this.panelTestSelection.Controls.Add(this.splitter4);
            this.panelTestSelection.Controls.Add(this.panelTestSelectionTree);
            this.panelTestSelection.Controls.Add(this.panelTestDescription);
            this.panelTestSelection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTestSelection.Location = new System.Drawing.Point(0, 0);
            this.panelTestSelection.Name = "panelTestSelection";
            this.panelTestSelection.Size = new System.Drawing.Size(377, 333);
            this.panelTestSelection.TabIndex = 23;
            // 
            // splitter4
            // 
            this.splitter4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter4.Location = new System.Drawing.Point(0, 230);
            this.splitter4.Name = "splitter4";
            this.splitter4.Size = new System.Drawing.Size(377, 3);
            this.splitter4.TabIndex = 22;
            this.splitter4.TabStop = false;
            // 
            // panelTestSelectionTree
            // 
            this.panelTestSelectionTree.Controls.Add(this.tvctlTests);
            this.panelTestSelectionTree.Controls.Add(this.btnMinimizeTestTree);
            this.panelTestSelectionTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTestSelectionTree.Location = new System.Drawing.Point(0, 0);
            this.panelTestSelectionTree.Name = "panelTestSelectionTree";
            this.panelTestSelectionTree.Size = new System.Drawing.Size(377, 233);
            this.panelTestSelectionTree.TabIndex = 23;
            // 
            // btnMinimizeTestTree
            // 
            this.btnMinimizeTestTree.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMinimizeTestTree.BackColor = System.Drawing.SystemColors.Control;
            this.btnMinimizeTestTree.Image = ((System.Drawing.Image)(resources.GetObject("btnMinimizeTestTree.Image")));
            this.btnMinimizeTestTree.Location = new System.Drawing.Point(364, 0);
            this.btnMinimizeTestTree.Name = "btnMinimizeTestTree";
            this.btnMinimizeTestTree.Size = new System.Drawing.Size(16, 16);
            this.btnMinimizeTestTree.TabIndex = 20;
            this.btnMinimizeTestTree.UseVisualStyleBackColor = false;
            this.btnMinimizeTestTree.Visible = false;
            this.btnMinimizeTestTree.Click += new System.EventHandler(this.btnMinimizeTestTree_Click);
            // 
            // panelTestDescription
            // 
            this.panelTestDescription.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelTestDescription.Controls.Add(this.txtTestDescription);
            this.panelTestDescription.Controls.Add(this.panelTestDetailName);
            this.panelTestDescription.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelTestDescription.Location = new System.Drawing.Point(0, 233);
            this.panelTestDescription.Name = "panelTestDescription";
            this.panelTestDescription.Size = new System.Drawing.Size(377, 100);
            this.panelTestDescription.TabIndex = 21;
            // 
            // txtTestDescription
            // 
            this.txtTestDescription.AcceptsReturn = true;
            this.txtTestDescription.BackColor = System.Drawing.SystemColors.Info;
            this.txtTestDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtTestDescription.Location = new System.Drawing.Point(0, 40);
            this.txtTestDescription.Multiline = true;
            this.txtTestDescription.Name = "txtTestDescription";
            this.txtTestDescription.ReadOnly = true;
            this.txtTestDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTestDescription.Size = new System.Drawing.Size(373, 56);
            this.txtTestDescription.TabIndex = 2;
            this.txtTestDescription.Text = "Description:";
            // 
            // panelTestDetailName
            // 
            this.panelTestDetailName.Controls.Add(this.panelTestAndAvailability);
            this.panelTestDetailName.Controls.Add(this.btnConfigureTest);
            this.panelTestDetailName.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTestDetailName.Location = new System.Drawing.Point(0, 0);
            this.panelTestDetailName.Name = "panelTestDetailName";
            this.panelTestDetailName.Size = new System.Drawing.Size(373, 40);
            this.panelTestDetailName.TabIndex = 4;
            // 
            // panelTestAndAvailability
            // 
            this.panelTestAndAvailability.Controls.Add(this.lblUnavailable);
            this.panelTestAndAvailability.Controls.Add(this.lblSelectedTestName);
            this.panelTestAndAvailability.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTestAndAvailability.Location = new System.Drawing.Point(0, 0);
            this.panelTestAndAvailability.Name = "panelTestAndAvailability";
            this.panelTestAndAvailability.Size = new System.Drawing.Size(301, 40);
            this.panelTestAndAvailability.TabIndex = 4;
            // 
            // lblUnavailable
            // 
            this.lblUnavailable.BackColor = System.Drawing.Color.Orange;
            this.lblUnavailable.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblUnavailable.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblUnavailable.Location = new System.Drawing.Point(0, 24);
            this.lblUnavailable.Name = "lblUnavailable";
            this.lblUnavailable.Size = new System.Drawing.Size(301, 16);
            this.lblUnavailable.TabIndex = 3;
            this.lblUnavailable.Text = "Currently Unavailable: ";
            this.lblUnavailable.Visible = false;
            // 
            // lblSelectedTestName
            // 
            this.lblSelectedTestName.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSelectedTestName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectedTestName.Location = new System.Drawing.Point(0, 0);
            this.lblSelectedTestName.Name = "lblSelectedTestName";
            this.lblSelectedTestName.Size = new System.Drawing.Size(301, 24);
            this.lblSelectedTestName.TabIndex = 0;
            this.lblSelectedTestName.Text = "Test:  Result";
            // 
            // btnConfigureTest
            // 
            this.btnConfigureTest.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnConfigureTest.Location = new System.Drawing.Point(301, 0);
            this.btnConfigureTest.Name = "btnConfigureTest";
            this.btnConfigureTest.Size = new System.Drawing.Size(72, 40);
            this.btnConfigureTest.TabIndex = 5;
            this.btnConfigureTest.Text = "Configure...";
            this.btnConfigureTest.Visible = false;
            this.btnConfigureTest.Click += new System.EventHandler(this.btnConfigureTest_Click);
            // 
            // panelTestSelectionRight
            // 
            this.panelTestSelectionRight.AutoScroll = true;
            this.panelTestSelectionRight.AutoScrollMinSize = new System.Drawing.Size(85, 270);
            this.panelTestSelectionRight.BackColor = System.Drawing.SystemColors.Control;
            this.panelTestSelectionRight.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelTestSelectionRight.Controls.Add(this.grpTestSelection);
            this.panelTestSelectionRight.Controls.Add(this.btnSelectAllTests);
            this.panelTestSelectionRight.Controls.Add(this.btnDeselectAllTests);
            this.panelTestSelectionRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelTestSelectionRight.Location = new System.Drawing.Point(377, 0);
            this.panelTestSelectionRight.Name = "panelTestSelectionRight";
            this.panelTestSelectionRight.Size = new System.Drawing.Size(96, 333);
            this.panelTestSelectionRight.TabIndex = 22;
            this.panelTestSelectionRight.Visible = false;
            // 
            // grpTestSelection
            // 
            this.grpTestSelection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.grpTestSelection.Controls.Add(this.btnConfigureTests);
            this.grpTestSelection.Controls.Add(this.btnRunCheckedTests);
            this.grpTestSelection.Controls.Add(this.btnViewResults);
            this.grpTestSelection.Location = new System.Drawing.Point(6, 172);
            this.grpTestSelection.Name = "grpTestSelection";
            this.grpTestSelection.Size = new System.Drawing.Size(80, 152);
            this.grpTestSelection.TabIndex = 28;
            this.grpTestSelection.TabStop = false;
            this.grpTestSelection.Text = "0 Tests Selected";
            this.grpTestSelection.Enter += new System.EventHandler(this.grpTestSelection_Enter);
            // 
            // btnConfigureTests
            // 
            this.btnConfigureTests.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnConfigureTests.Location = new System.Drawing.Point(8, 102);
            this.btnConfigureTests.Name = "btnConfigureTests";
            this.btnConfigureTests.Size = new System.Drawing.Size(64, 32);
            this.btnConfigureTests.TabIndex = 22;
            this.btnConfigureTests.Text = "Configure Tests...";
            this.btnConfigureTests.Click += new System.EventHandler(this.button6_Click);
            // 
            // btnRunCheckedTests
            // 
            this.btnRunCheckedTests.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnRunCheckedTests.Location = new System.Drawing.Point(8, 142);
            this.btnRunCheckedTests.Name = "btnRunCheckedTests";
            this.btnRunCheckedTests.Size = new System.Drawing.Size(64, 32);
            this.btnRunCheckedTests.TabIndex = 21;
            this.btnRunCheckedTests.Text = "Run Tests...";
            this.btnRunCheckedTests.Click += new System.EventHandler(this.btnRunCheckedTests_Click);
            // 
            // btnViewResults
            // 
            this.btnViewResults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnViewResults.Location = new System.Drawing.Point(8, 112);
            this.btnViewResults.Name = "btnViewResults";
            this.btnViewResults.Size = new System.Drawing.Size(64, 32);
            this.btnViewResults.TabIndex = 24;
            this.btnViewResults.Text = "View Results...";
            this.btnViewResults.Click += new System.EventHandler(this.btnViewResults_Click);
            // 
            // btnSelectAllTests
            // 
            this.btnSelectAllTests.Location = new System.Drawing.Point(14, 6);
            this.btnSelectAllTests.Name = "btnSelectAllTests";
            this.btnSelectAllTests.Size = new System.Drawing.Size(64, 32);
            this.btnSelectAllTests.TabIndex = 26;
            this.btnSelectAllTests.Text = "Select All";
            this.btnSelectAllTests.Click += new System.EventHandler(this.btnSelectAllTests_Click);
            // 
            // btnDeselectAllTests
            // 
            this.btnDeselectAllTests.Location = new System.Drawing.Point(14, 46);
            this.btnDeselectAllTests.Name = "btnDeselectAllTests";
            this.btnDeselectAllTests.Size = new System.Drawing.Size(64, 32);
            this.btnDeselectAllTests.TabIndex = sScrollBarFudgeWidth;
            this.btnDeselectAllTests.Text = "Select None";
            this.btnDeselectAllTests.Click += new System.EventHandler(this.btnDeselectAllTests_Click);
            // 
            // toolbarMain
            // 
            this.toolbarMain.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.toolbarMain.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.btnNewDevice,
            this.btnOpenProject,
            this.btnSaveProject,
            this.sep2,
            this.btnConfigure,
            this.btnRunTests,
            this.btnRunBranch,
            this.btnResults,
            this.sep1,
            this.btnSelectAll,
            this.btnSelectNone,
            this.btnToggleInfo,
            this.btnDeleteSelectedResults,
            this.btnPreferences,
            this.btnBack,
            this.btnForward,
            this.btnSaveAs,
            this.btnPrintPreview,
            this.btnPrintSilent,
            this.sep3,
            this.btnReloadXML});
            this.toolbarMain.ButtonSize = new System.Drawing.Size(16, 16);
            this.toolbarMain.DropDownArrows = true;
            this.toolbarMain.ImageList = this.imglistToolbar;
            this.toolbarMain.Location = new System.Drawing.Point(0, 0);
            this.toolbarMain.Name = "toolbarMain";
            this.toolbarMain.ShowToolTips = true;
            this.toolbarMain.Size = new System.Drawing.Size(632, 28);
            this.toolbarMain.TabIndex = 21;
            this.toolbarMain.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbarTestSelection_ButtonClick);
            // 
            // btnNewDevice
            // 
            this.btnNewDevice.ImageIndex = 31;
            this.btnNewDevice.Name = "btnNewDevice";
            // 
            // btnOpenProject
            // 
            this.btnOpenProject.ImageIndex = 6;
            this.btnOpenProject.Name = "btnOpenProject";
            // 
            // btnSaveProject
            // 
            this.btnSaveProject.ImageIndex = 33;
            this.btnSaveProject.Name = "btnSaveProject";
            // 
            // sep2
            // 
            this.sep2.Name = "sep2";
            this.sep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // btnConfigure
            // 
            this.btnConfigure.ImageIndex = 43;
            this.btnConfigure.Name = "btnConfigure";
            this.btnConfigure.ToolTipText = "Configure Checked Tests";
            // 
            // btnRunTests
            // 
            this.btnRunTests.ImageIndex = 45;
            this.btnRunTests.Name = "btnRunTests";
            // 
            // btnRunBranch
            // 
            this.btnRunBranch.ImageIndex = 46;
            this.btnRunBranch.Name = "btnRunBranch";
            // 
            // btnResults
            // 
            this.btnResults.ImageIndex = 44;
            this.btnResults.Name = "btnResults";
            // 
            // sep1
            // 
            this.sep1.Name = "sep1";
            this.sep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.ImageIndex = 41;
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.ToolTipText = "Select All Tests";
            // 
            // btnSelectNone
            // 
            this.btnSelectNone.ImageIndex = 42;
            this.btnSelectNone.Name = "btnSelectNone";
            this.btnSelectNone.ToolTipText = "Select No Tests";
            // 
            // btnToggleInfo
            // 
            this.btnToggleInfo.ImageIndex = 40;
            this.btnToggleInfo.Name = "btnToggleInfo";
            this.btnToggleInfo.Pushed = true;
            this.btnToggleInfo.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this.btnToggleInfo.ToolTipText = "Toggle Test Description";
            // 
            // btnDeleteSelectedResults
            // 
            this.btnDeleteSelectedResults.ImageIndex = 47;
            this.btnDeleteSelectedResults.Name = "btnDeleteSelectedResults";
            // 
            // btnPreferences
            // 
            this.btnPreferences.ImageIndex = 48;
            this.btnPreferences.Name = "btnPreferences";
            this.btnPreferences.ToolTipText = "Configure Preferences";
            // 
            // btnBack
            // 
            this.btnBack.ImageIndex = 37;
            this.btnBack.Name = "btnBack";
            this.btnBack.ToolTipText = "Back";
            // 
            // btnForward
            // 
            this.btnForward.ImageIndex = 38;
            this.btnForward.Name = "btnForward";
            this.btnForward.ToolTipText = "Forward";
            // 
            // btnSaveAs
            // 
            this.btnSaveAs.ImageIndex = 33;
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.ToolTipText = "Save This Project As...";
            this.btnSaveAs.Visible = false;
            // 
            // btnPrintPreview
            // 
            this.btnPrintPreview.ImageIndex = 30;
            this.btnPrintPreview.Name = "btnPrintPreview";
            this.btnPrintPreview.ToolTipText = "Print Preview...";
            // 
            // btnPrintSilent
            // 
            this.btnPrintSilent.ImageIndex = 29;
            this.btnPrintSilent.Name = "btnPrintSilent";
            this.btnPrintSilent.ToolTipText = "Print to Default Printer";
            // 
            // sep3
            // 
            this.sep3.Name = "sep3";
            this.sep3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // btnReloadXML
            // 
            this.btnReloadXML.ImageIndex = 39;
            this.btnReloadXML.Name = "btnReloadXML";
            this.btnReloadXML.ToolTipText = "Reload the Test Definition";
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabSetupEnvironment);
            this.tabControl.Controls.Add(this.tabTestSelection);
            this.tabControl.Controls.Add(this.tabConfigureTest);
            this.tabControl.Controls.Add(this.tabConnect);
            this.tabControl.Controls.Add(this.tabPageRunTests);
            this.tabControl.Controls.Add(this.tabReport);
            this.tabControl.Controls.Add(this.tabHtmlReport);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(485, 363);
            this.tabControl.TabIndex = 26;
            this.tabControl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tabControl_MouseMove);
            this.tabControl.Click += new System.EventHandler(this.tabControl_Click);
            this.tabControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tabControl_MouseDown);
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabSetupEnvironment
            // 
            this.tabSetupEnvironment.Location = new System.Drawing.Point(4, 22);
            this.tabSetupEnvironment.Name = "tabSetupEnvironment";
            this.tabSetupEnvironment.Size = new System.Drawing.Size(477, 337);
            this.tabSetupEnvironment.TabIndex = 7;
            this.tabSetupEnvironment.Text = "Set Up";
            // 
            // tabTestSelection
            // 
            this.tabTestSelection.Controls.Add(this.panelLeftPane);
            this.tabTestSelection.Location = new System.Drawing.Point(4, 22);
            this.tabTestSelection.Name = "tabTestSelection";
            this.tabTestSelection.Size = new System.Drawing.Size(477, 337);
            this.tabTestSelection.TabIndex = 3;
            this.tabTestSelection.Text = "Select Tests";
            // 
            // tabConfigureTest
            // 
            this.tabConfigureTest.Controls.Add(this.panelConfiguration);
            this.tabConfigureTest.Controls.Add(this.panelComplianceLimits);
            this.tabConfigureTest.Controls.Add(this.panelUserDebugMode);
            this.tabConfigureTest.Location = new System.Drawing.Point(4, 22);
            this.tabConfigureTest.Name = "tabConfigureTest";
            this.tabConfigureTest.Padding = new System.Windows.Forms.Padding(2);
            this.tabConfigureTest.Size = new System.Drawing.Size(477, 337);
            this.tabConfigureTest.TabIndex = 0;
            this.tabConfigureTest.Text = "Configure";
            this.tabConfigureTest.ToolTipText = "Options for Currently Selected Test";
            this.tabConfigureTest.Click += new System.EventHandler(this.tabConfigureTest_Click);
            // 
            // panelConfiguration
            // 
            this.panelConfiguration.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelConfiguration.Controls.Add(this.tvctlTestSettings);
            this.panelConfiguration.Controls.Add(this.splitter7);
            this.panelConfiguration.Controls.Add(this.panelConfigDetails);
            this.panelConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelConfiguration.Location = new System.Drawing.Point(2, 42);
            this.panelConfiguration.Name = "panelConfiguration";
            this.panelConfiguration.Size = new System.Drawing.Size(473, 293);
            this.panelConfiguration.TabIndex = 4;
            // 
            // tvctlTestSettings
            // 
            this.tvctlTestSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvctlTestSettings.HideSelection = false;
            this.tvctlTestSettings.ImageIndex = 7;
            this.tvctlTestSettings.ImageList = this.imglistToolbar;
            this.tvctlTestSettings.Location = new System.Drawing.Point(0, 0);
            this.tvctlTestSettings.Name = "tvctlTestSettings";
            this.tvctlTestSettings.SelectedImageIndex = 7;
            this.tvctlTestSettings.Size = new System.Drawing.Size(238, 289);
            this.tvctlTestSettings.TabIndex = 5;
            this.tvctlTestSettings.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvctlTestSettings_BeforeExpand);
            this.tvctlTestSettings.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvctlTestSettings_BeforeCollapse);
            this.tvctlTestSettings.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvctlTestSettings_AfterSelect);
            this.tvctlTestSettings.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvctlTestSettings_BeforeSelect);
            // 
            // splitter7
            // 
            this.splitter7.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter7.Location = new System.Drawing.Point(238, 0);
            this.splitter7.Name = "splitter7";
            this.splitter7.Size = new System.Drawing.Size(3, 289);
            this.splitter7.TabIndex = 7;
            this.splitter7.TabStop = false;
            // 
            // panelConfigDetails
            // 
            this.panelConfigDetails.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelConfigDetails.Controls.Add(this.txtSelectedConfigDescription);
            this.panelConfigDetails.Controls.Add(this.panelConfigDetailsControls);
            this.panelConfigDetails.Controls.Add(this.lblSelectedSetting);
            this.panelConfigDetails.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelConfigDetails.Location = new System.Drawing.Point(241, 0);
            this.panelConfigDetails.Name = "panelConfigDetails";
            this.panelConfigDetails.Size = new System.Drawing.Size(228, 289);
            this.panelConfigDetails.TabIndex = 6;
            // 
            // txtSelectedConfigDescription
            // 
            this.txtSelectedConfigDescription.AcceptsReturn = true;
            this.txtSelectedConfigDescription.BackColor = System.Drawing.SystemColors.Info;
            this.txtSelectedConfigDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSelectedConfigDescription.Location = new System.Drawing.Point(0, 80);
            this.txtSelectedConfigDescription.Multiline = true;
            this.txtSelectedConfigDescription.Name = "txtSelectedConfigDescription";
            this.txtSelectedConfigDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSelectedConfigDescription.Size = new System.Drawing.Size(224, 205);
            this.txtSelectedConfigDescription.TabIndex = 4;
            this.txtSelectedConfigDescription.Text = "Description:";
            // 
            // panelConfigDetailsControls
            // 
            this.panelConfigDetailsControls.AutoScroll = true;
            this.panelConfigDetailsControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelConfigDetailsControls.Location = new System.Drawing.Point(0, 16);
            this.panelConfigDetailsControls.Name = "panelConfigDetailsControls";
            this.panelConfigDetailsControls.Size = new System.Drawing.Size(224, 64);
            this.panelConfigDetailsControls.TabIndex = 1;
            // 
            // lblSelectedSetting
            // 
            this.lblSelectedSetting.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSelectedSetting.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectedSetting.Location = new System.Drawing.Point(0, 0);
            this.lblSelectedSetting.Name = "lblSelectedSetting";
            this.lblSelectedSetting.Size = new System.Drawing.Size(224, 16);
            this.lblSelectedSetting.TabIndex = 0;
            this.lblSelectedSetting.Text = "Settings For: ";
            // 
            // panelComplianceLimits
            // 
            this.panelComplianceLimits.Controls.Add(this.lblActiveLimitSetCaption);
            this.panelComplianceLimits.Controls.Add(this.lblActiveLimitSet);
            this.panelComplianceLimits.Controls.Add(this.btnConfigActivateLimitSet);
            this.panelComplianceLimits.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelComplianceLimits.Location = new System.Drawing.Point(2, 20);
            this.panelComplianceLimits.Name = "panelComplianceLimits";
            this.panelComplianceLimits.Size = new System.Drawing.Size(473, 22);
            this.panelComplianceLimits.TabIndex = 8;
            // 
            // lblActiveLimitSetCaption
            // 
            this.lblActiveLimitSetCaption.AutoSize = true;
            this.lblActiveLimitSetCaption.Location = new System.Drawing.Point(163, 6);
            this.lblActiveLimitSetCaption.Name = "lblActiveLimitSetCaption";
            this.lblActiveLimitSetCaption.Size = new System.Drawing.Size(41, 13);
            this.lblActiveLimitSetCaption.TabIndex = 3;
            this.lblActiveLimitSetCaption.Text = "Active:";
            // 
            // lblActiveLimitSet
            // 
            this.lblActiveLimitSet.AutoSize = true;
            this.lblActiveLimitSet.Location = new System.Drawing.Point(203, 6);
            this.lblActiveLimitSet.Name = "lblActiveLimitSet";
            this.lblActiveLimitSet.Size = new System.Drawing.Size(112, 13);
            this.lblActiveLimitSet.TabIndex = 2;
            this.lblActiveLimitSet.Text = "(active limit set name)";
            // 
            // btnConfigActivateLimitSet
            // 
            this.btnConfigActivateLimitSet.Location = new System.Drawing.Point(2, 2);
            this.btnConfigActivateLimitSet.Name = "btnConfigActivateLimitSet";
            this.btnConfigActivateLimitSet.Size = new System.Drawing.Size(156, 20);
            this.btnConfigActivateLimitSet.TabIndex = 1;
            this.btnConfigActivateLimitSet.Text = "Activate/Refresh Limit Set...";
            this.btnConfigActivateLimitSet.UseVisualStyleBackColor = true;
            this.btnConfigActivateLimitSet.Click += new System.EventHandler(this.btnActivateLimitSet_Click);
            // 
            // panelUserDebugMode
            // 
            this.panelUserDebugMode.Controls.Add(this.lblMode);
            this.panelUserDebugMode.Controls.Add(this.radioDebugMode);
            this.panelUserDebugMode.Controls.Add(this.radioCompliance);
            this.panelUserDebugMode.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelUserDebugMode.Location = new System.Drawing.Point(2, 2);
            this.panelUserDebugMode.Name = "panelUserDebugMode";
            this.panelUserDebugMode.Size = new System.Drawing.Size(473, 18);
            this.panelUserDebugMode.TabIndex = 5;
            // 
            // lblMode
            // 
            this.lblMode.AutoSize = true;
            this.lblMode.Location = new System.Drawing.Point(5, 2);
            this.lblMode.Name = "lblMode";
            this.lblMode.Size = new System.Drawing.Size(40, 13);
            this.lblMode.TabIndex = 2;
            this.lblMode.Text = "Mode: ";
            // 
            // radioDebugMode
            // 
            this.radioDebugMode.AutoSize = true;
            this.radioDebugMode.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.radioDebugMode.Location = new System.Drawing.Point(136, 0);
            this.radioDebugMode.Name = "radioDebugMode";
            this.radioDebugMode.Size = new System.Drawing.Size(56, 17);
            this.radioDebugMode.TabIndex = 1;
            this.radioDebugMode.Text = "Debug";
            this.radioDebugMode.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioCompliance
            // 
            this.radioCompliance.AutoSize = true;
            this.radioCompliance.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.radioCompliance.Location = new System.Drawing.Point(51, 0);
            this.radioCompliance.Name = "radioCompliance";
            this.radioCompliance.Size = new System.Drawing.Size(79, 17);
            this.radioCompliance.TabIndex = 0;
            this.radioCompliance.Text = "Compliance";
            this.radioCompliance.CheckedChanged += new System.EventHandler(this.radioCompliance_CheckedChanged);
            // 
            // tabConnect
            // 
            this.tabConnect.Controls.Add(this.mWebConnect);
            this.tabConnect.Controls.Add(this.panelCompletedInstructions);
            this.tabConnect.Controls.Add(this.splitterConnect);
            this.tabConnect.Controls.Add(this.panel1);
            this.tabConnect.Controls.Add(this.lblFirstConnection);
            this.tabConnect.Location = new System.Drawing.Point(4, 22);
            this.tabConnect.Name = "tabConnect";
            this.tabConnect.Size = new System.Drawing.Size(477, 337);
            this.tabConnect.TabIndex = 5;
            this.tabConnect.Text = "Connect";
            // 
            // mWebConnect
            // 
            this.mWebConnect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mWebConnect.Location = new System.Drawing.Point(75, 20);
            this.mWebConnect.Name = "mWebConnect";
            this.mWebConnect.Size = new System.Drawing.Size(402, 285);
            this.mWebConnect.TabIndex = 1;
            // 
            // panelCompletedInstructions
            // 
            this.panelCompletedInstructions.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelCompletedInstructions.Controls.Add(this.btnRunTestsFromConnect);
            this.panelCompletedInstructions.Controls.Add(this.panelCompletedInstructionsCheckbox);
            this.panelCompletedInstructions.Controls.Add(this.btnViewWfm);
            this.panelCompletedInstructions.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelCompletedInstructions.Location = new System.Drawing.Point(75, 305);
            this.panelCompletedInstructions.Name = "panelCompletedInstructions";
            this.panelCompletedInstructions.Padding = new System.Windows.Forms.Padding(4);
            this.panelCompletedInstructions.Size = new System.Drawing.Size(402, 32);
            this.panelCompletedInstructions.TabIndex = 4;
            // 
            // btnRunTestsFromConnect
            // 
            this.btnRunTestsFromConnect.Location = new System.Drawing.Point(324, 3);
            this.btnRunTestsFromConnect.Name = "btnRunTestsFromConnect";
            this.btnRunTestsFromConnect.Size = new System.Drawing.Size(68, 23);
            this.btnRunTestsFromConnect.TabIndex = 3;
            this.btnRunTestsFromConnect.Text = "Run Tests";
            this.btnRunTestsFromConnect.Click += new System.EventHandler(this.btnRunTestsFromConnect_Click);
            // 
            // panelCompletedInstructionsCheckbox
            // 
            this.panelCompletedInstructionsCheckbox.BackColor = System.Drawing.Color.Orange;
            this.panelCompletedInstructionsCheckbox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelCompletedInstructionsCheckbox.Controls.Add(this.chkCompletedConnectivity);
            this.panelCompletedInstructionsCheckbox.Location = new System.Drawing.Point(104, 3);
            this.panelCompletedInstructionsCheckbox.Name = "panelCompletedInstructionsCheckbox";
            this.panelCompletedInstructionsCheckbox.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.panelCompletedInstructionsCheckbox.Size = new System.Drawing.Size(212, 24);
            this.panelCompletedInstructionsCheckbox.TabIndex = 2;
            // 
            // chkCompletedConnectivity
            // 
            this.chkCompletedConnectivity.Cursor = System.Windows.Forms.Cursors.Hand;
            this.chkCompletedConnectivity.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkCompletedConnectivity.Location = new System.Drawing.Point(2, 0);
            this.chkCompletedConnectivity.Name = "chkCompletedConnectivity";
            this.chkCompletedConnectivity.Size = new System.Drawing.Size(206, 20);
            this.chkCompletedConnectivity.TabIndex = 0;
            this.chkCompletedConnectivity.Text = "I have completed these instructions";
            this.chkCompletedConnectivity.MouseLeave += new System.EventHandler(this.chkCompletedConnectivity_MouseLeave);
            this.chkCompletedConnectivity.MouseEnter += new System.EventHandler(this.chkCompletedConnectivity_MouseEnter);
            this.chkCompletedConnectivity.CheckedChanged += new System.EventHandler(this.chkCompletedConnectivity_CheckedChanged);
            // 
            // btnViewWfm
            // 
            this.btnViewWfm.Location = new System.Drawing.Point(3, 3);
            this.btnViewWfm.Name = "btnViewWfm";
            this.btnViewWfm.Size = new System.Drawing.Size(68, 23);
            this.btnViewWfm.TabIndex = 1;
            this.btnViewWfm.Text = "View Wfm";
            this.btnViewWfm.Click += new System.EventHandler(this.btnViewWfm_Click);
            // 
            // splitterConnect
            // 
            this.splitterConnect.Location = new System.Drawing.Point(72, 20);
            this.splitterConnect.Name = "splitterConnect";
            this.splitterConnect.Size = new System.Drawing.Size(3, 317);
            this.splitterConnect.TabIndex = 3;
            this.splitterConnect.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.lblConnectFollowInstructions);
            this.panel1.Controls.Add(this.label10);
            this.panel1.Controls.Add(this.lblNumPhysicalConnections);
            this.panel1.Controls.Add(this.label9);
            this.panel1.Controls.Add(this.lblConnectionNumTestsChecked);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 20);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(72, 317);
            this.panel1.TabIndex = 2;
            this.panel1.SizeChanged += new System.EventHandler(this.panel1_SizeChanged);
            // 
            // lblConnectFollowInstructions
            // 
            this.lblConnectFollowInstructions.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblConnectFollowInstructions.Location = new System.Drawing.Point(0, 148);
            this.lblConnectFollowInstructions.Name = "lblConnectFollowInstructions";
            this.lblConnectFollowInstructions.Size = new System.Drawing.Size(68, 80);
            this.lblConnectFollowInstructions.TabIndex = 7;
            this.lblConnectFollowInstructions.Text = "Follow these instructions to start testing";
            // 
            // label10
            // 
            this.label10.Dock = System.Windows.Forms.DockStyle.Top;
            this.label10.Location = new System.Drawing.Point(0, 136);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(68, 12);
            this.label10.TabIndex = 3;
            // 
            // lblNumPhysicalConnections
            // 
            this.lblNumPhysicalConnections.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblNumPhysicalConnections.Location = new System.Drawing.Point(0, 60);
            this.lblNumPhysicalConnections.Name = "lblNumPhysicalConnections";
            this.lblNumPhysicalConnections.Size = new System.Drawing.Size(68, 76);
            this.lblNumPhysicalConnections.TabIndex = 1;
            this.lblNumPhysicalConnections.Text = "3 Different physical configurations are required";
            // 
            // label9
            // 
            this.label9.Dock = System.Windows.Forms.DockStyle.Top;
            this.label9.Location = new System.Drawing.Point(0, 56);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(68, 4);
            this.label9.TabIndex = 2;
            // 
            // lblConnectionNumTestsChecked
            // 
            this.lblConnectionNumTestsChecked.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblConnectionNumTestsChecked.Location = new System.Drawing.Point(0, 0);
            this.lblConnectionNumTestsChecked.Name = "lblConnectionNumTestsChecked";
            this.lblConnectionNumTestsChecked.Size = new System.Drawing.Size(68, 56);
            this.lblConnectionNumTestsChecked.TabIndex = 0;
            this.lblConnectionNumTestsChecked.Text = "You have checked 15 tests to run.";
            // 
            // lblFirstConnection
            // 
            this.lblFirstConnection.BackColor = System.Drawing.SystemColors.ControlDark;
            this.lblFirstConnection.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblFirstConnection.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblFirstConnection.Location = new System.Drawing.Point(0, 0);
            this.lblFirstConnection.Name = "lblFirstConnection";
            this.lblFirstConnection.Size = new System.Drawing.Size(477, 20);
            this.lblFirstConnection.TabIndex = 5;
            this.lblFirstConnection.Text = "Instructions For:";
            this.lblFirstConnection.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // tabPageRunTests
            // 
            this.tabPageRunTests.Controls.Add(this.pnlRunTestsRight);
            this.tabPageRunTests.Controls.Add(this.pnlRunTestsLeft);
            this.tabPageRunTests.Controls.Add(this.lblRunTestTitle);
            this.tabPageRunTests.Location = new System.Drawing.Point(4, 22);
            this.tabPageRunTests.Name = "tabPageRunTests";
            this.tabPageRunTests.Size = new System.Drawing.Size(477, 337);
            this.tabPageRunTests.TabIndex = 6;
            this.tabPageRunTests.Text = "Run Tests";
            this.tabPageRunTests.ToolTipText = "Run Tests";
            // 
            // pnlRunTestsRight
            // 
            this.pnlRunTestsRight.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlRunTestsRight.Controls.Add(this.pnlRunTestsRightTop);
            this.pnlRunTestsRight.Controls.Add(this.pnlRunTestsRightBottom);
            this.pnlRunTestsRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlRunTestsRight.Location = new System.Drawing.Point(88, 20);
            this.pnlRunTestsRight.Name = "pnlRunTestsRight";
            this.pnlRunTestsRight.Size = new System.Drawing.Size(389, 317);
            this.pnlRunTestsRight.TabIndex = 11;
            // 
            // pnlRunTestsRightTop
            // 
            this.pnlRunTestsRightTop.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlRunTestsRightTop.Controls.Add(this.grpPermutations);
            this.pnlRunTestsRightTop.Location = new System.Drawing.Point(0, 0);
            this.pnlRunTestsRightTop.Name = "pnlRunTestsRightTop";
            this.pnlRunTestsRightTop.Size = new System.Drawing.Size(385, 55);
            this.pnlRunTestsRightTop.TabIndex = 9;
            this.pnlRunTestsRightTop.Visible = false;
            // 
            // grpPermutations
            // 
            this.grpPermutations.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpPermutations.Controls.Add(this.btnShowPermutationStatus);
            this.grpPermutations.Controls.Add(this.btnManageTestPlans);
            this.grpPermutations.Controls.Add(this.chkEnableTestPlanRun);
            this.grpPermutations.Location = new System.Drawing.Point(4, 3);
            this.grpPermutations.Name = "grpPermutations";
            this.grpPermutations.Size = new System.Drawing.Size(377, 46);
            this.grpPermutations.TabIndex = 0;
            this.grpPermutations.TabStop = false;
            this.grpPermutations.Text = "Permutations";
            this.grpPermutations.Visible = false;
            // 
            // btnShowPermutationStatus
            // 
            this.btnShowPermutationStatus.Location = new System.Drawing.Point(255, 18);
            this.btnShowPermutationStatus.Name = "btnShowPermutationStatus";
            this.btnShowPermutationStatus.Size = new System.Drawing.Size(110, 23);
            this.btnShowPermutationStatus.TabIndex = 2;
            this.btnShowPermutationStatus.Text = "Show Status";
            this.btnShowPermutationStatus.UseVisualStyleBackColor = true;
            this.btnShowPermutationStatus.Click += new System.EventHandler(this.btnShowPermutationStatus_Click);
            // 
            // btnManageTestPlans
            // 
            this.btnManageTestPlans.Location = new System.Drawing.Point(135, 18);
            this.btnManageTestPlans.Name = "btnManageTestPlans";
            this.btnManageTestPlans.Size = new System.Drawing.Size(110, 23);
            this.btnManageTestPlans.TabIndex = 1;
            this.btnManageTestPlans.Text = "Manage TestPlans";
            this.btnManageTestPlans.UseVisualStyleBackColor = true;
            // 
            // chkEnableTestPlanRun
            // 
            this.chkEnableTestPlanRun.AutoSize = true;
            this.chkEnableTestPlanRun.Location = new System.Drawing.Point(10, 21);
            this.chkEnableTestPlanRun.Name = "chkEnableTestPlanRun";
            this.chkEnableTestPlanRun.Size = new System.Drawing.Size(86, 17);
            this.chkEnableTestPlanRun.TabIndex = 0;
            this.chkEnableTestPlanRun.Text = "TestPlan run";
            this.chkEnableTestPlanRun.UseVisualStyleBackColor = true;
            // 
            // pnlRunTestsRightBottom
            // 
            this.pnlRunTestsRightBottom.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlRunTestsRightBottom.Controls.Add(this.grpRunUntil);
            this.pnlRunTestsRightBottom.Controls.Add(this.grpStoreMode);
            this.pnlRunTestsRightBottom.Controls.Add(this.txtRunSettingsDescription);
            this.pnlRunTestsRightBottom.Controls.Add(this.grpEvent);
            this.pnlRunTestsRightBottom.Controls.Add(this.btnRunTestsRunTests);
            this.pnlRunTestsRightBottom.Location = new System.Drawing.Point(0, 50);
            this.pnlRunTestsRightBottom.Name = "pnlRunTestsRightBottom";
            this.pnlRunTestsRightBottom.Size = new System.Drawing.Size(385, 263);
            this.pnlRunTestsRightBottom.TabIndex = 10;
            // 
            // grpRunUntil
            // 
            this.grpRunUntil.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpRunUntil.Controls.Add(this.btnConfigureEmail);
            this.grpRunUntil.Controls.Add(this.chkRunUntilEmail);
            this.grpRunUntil.Controls.Add(this.pnlRunRepetitionConfig);
            this.grpRunUntil.Controls.Add(this.cmbRunUntilEventAction);
            this.grpRunUntil.Controls.Add(this.chkRunUntilEventAction);
            this.grpRunUntil.Controls.Add(this.cmbRunUntilRepetition);
            this.grpRunUntil.Controls.Add(this.lblRunUntilRepetitionCaption);
            this.grpRunUntil.Location = new System.Drawing.Point(4, 52);
            this.grpRunUntil.Name = "grpRunUntil";
            this.grpRunUntil.Size = new System.Drawing.Size(379, 65);
            this.grpRunUntil.TabIndex = 1;
            this.grpRunUntil.TabStop = false;
            this.grpRunUntil.Text = "Run Until";
            // 
            // btnConfigureEmail
            // 
            this.btnConfigureEmail.Location = new System.Drawing.Point(89, 40);
            this.btnConfigureEmail.Name = "btnConfigureEmail";
            this.btnConfigureEmail.Size = new System.Drawing.Size(106, 23);
            this.btnConfigureEmail.TabIndex = 4;
            this.btnConfigureEmail.Text = "Configure";
            this.btnConfigureEmail.UseVisualStyleBackColor = true;
            this.btnConfigureEmail.Click += new System.EventHandler(this.btnConfigureEmail_Click);
            // 
            // chkRunUntilEmail
            // 
            this.chkRunUntilEmail.AutoSize = true;
            this.chkRunUntilEmail.Location = new System.Drawing.Point(10, 43);
            this.chkRunUntilEmail.Name = "chkRunUntilEmail";
            this.chkRunUntilEmail.Size = new System.Drawing.Size(77, 17);
            this.chkRunUntilEmail.TabIndex = 3;
            this.chkRunUntilEmail.Text = "Send email";
            this.chkRunUntilEmail.UseVisualStyleBackColor = true;
            this.chkRunUntilEmail.CheckedChanged += new System.EventHandler(this.chkRunUntilEmail_CheckedChanged);
            // 
            // pnlRunRepetitionConfig
            // 
            this.pnlRunRepetitionConfig.Location = new System.Drawing.Point(216, 14);
            this.pnlRunRepetitionConfig.Name = "pnlRunRepetitionConfig";
            this.pnlRunRepetitionConfig.Size = new System.Drawing.Size(196, sScrollBarFudgeWidth);
            this.pnlRunRepetitionConfig.TabIndex = 2;
            // 
            // cmbRunUntilEventAction
            // 
            this.cmbRunUntilEventAction.FormattingEnabled = true;
            this.cmbRunUntilEventAction.Location = new System.Drawing.Point(293, 41);
            this.cmbRunUntilEventAction.Name = "cmbRunUntilEventAction";
            this.cmbRunUntilEventAction.Size = new System.Drawing.Size(119, 21);
            this.cmbRunUntilEventAction.Sorted = true;
            this.cmbRunUntilEventAction.TabIndex = 6;
            this.cmbRunUntilEventAction.Visible = false;
            this.cmbRunUntilEventAction.SelectedIndexChanged += new System.EventHandler(this.cmbRunUntilEventAction_SelectedIndexChanged);
            // 
            // chkRunUntilEventAction
            // 
            this.chkRunUntilEventAction.AutoSize = true;
            this.chkRunUntilEventAction.Location = new System.Drawing.Point(216, 43);
            this.chkRunUntilEventAction.Name = "chkRunUntilEventAction";
            this.chkRunUntilEventAction.Size = new System.Drawing.Size(71, 17);
            this.chkRunUntilEventAction.TabIndex = 5;
            this.chkRunUntilEventAction.Text = "On event";
            this.chkRunUntilEventAction.UseVisualStyleBackColor = true;
            this.chkRunUntilEventAction.CheckedChanged += new System.EventHandler(this.chkRunUntilEventAction_CheckedChanged);
            // 
            // cmbRunUntilRepetition
            // 
            this.cmbRunUntilRepetition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRunUntilRepetition.FormattingEnabled = true;
            this.cmbRunUntilRepetition.Location = new System.Drawing.Point(89, 16);
            this.cmbRunUntilRepetition.Name = "cmbRunUntilRepetition";
            this.cmbRunUntilRepetition.Size = new System.Drawing.Size(121, 21);
            this.cmbRunUntilRepetition.Sorted = true;
            this.cmbRunUntilRepetition.TabIndex = 1;
            this.cmbRunUntilRepetition.SelectedIndexChanged += new System.EventHandler(this.cmbRunUntilRepetition_SelectedIndexChanged);
            // 
            // lblRunUntilRepetitionCaption
            // 
            this.lblRunUntilRepetitionCaption.AutoSize = true;
            this.lblRunUntilRepetitionCaption.Location = new System.Drawing.Point(10, 19);
            this.lblRunUntilRepetitionCaption.Name = "lblRunUntilRepetitionCaption";
            this.lblRunUntilRepetitionCaption.Size = new System.Drawing.Size(76, 13);
            this.lblRunUntilRepetitionCaption.TabIndex = 0;
            this.lblRunUntilRepetitionCaption.Text = "Run test plans";
            // 
            // grpStoreMode
            // 
            this.grpStoreMode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpStoreMode.Controls.Add(this.cbStoreMode);
            this.grpStoreMode.Controls.Add(this.lblStoreModePart2);
            this.grpStoreMode.Controls.Add(this.lblStoreModePart1);
            this.grpStoreMode.Location = new System.Drawing.Point(3, 4);
            this.grpStoreMode.Name = "grpStoreMode";
            this.grpStoreMode.Size = new System.Drawing.Size(379, 42);
            this.grpStoreMode.TabIndex = 0;
            this.grpStoreMode.TabStop = false;
            this.grpStoreMode.Text = "Store Mode";
            // 
            // cbStoreMode
            // 
            this.cbStoreMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbStoreMode.FormattingEnabled = true;
            this.cbStoreMode.Location = new System.Drawing.Point(152, 16);
            this.cbStoreMode.Name = "cbStoreMode";
            this.cbStoreMode.Size = new System.Drawing.Size(59, 21);
            this.cbStoreMode.TabIndex = 1;
            this.cbStoreMode.SelectedIndexChanged += new System.EventHandler(this.cbStoreMode_SelectedIndexChanged);
            // 
            // lblStoreModePart2
            // 
            this.lblStoreModePart2.AutoSize = true;
            this.lblStoreModePart2.Location = new System.Drawing.Point(217, 20);
            this.lblStoreModePart2.Name = "lblStoreModePart2";
            this.lblStoreModePart2.Size = new System.Drawing.Size(40, 13);
            this.lblStoreModePart2.TabIndex = 2;
            this.lblStoreModePart2.Text = "N trials";
            // 
            // lblStoreModePart1
            // 
            this.lblStoreModePart1.AutoSize = true;
            this.lblStoreModePart1.Location = new System.Drawing.Point(10, 20);
            this.lblStoreModePart1.Name = "lblStoreModePart1";
            this.lblStoreModePart1.Size = new System.Drawing.Size(140, 13);
            this.lblStoreModePart1.TabIndex = 0;
            this.lblStoreModePart1.Text = "During run, store details for";
            // 
            // txtRunSettingsDescription
            // 
            this.txtRunSettingsDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRunSettingsDescription.BackColor = System.Drawing.SystemColors.Info;
            this.txtRunSettingsDescription.Location = new System.Drawing.Point(4, 227);
            this.txtRunSettingsDescription.Multiline = true;
            this.txtRunSettingsDescription.Name = "txtRunSettingsDescription";
            this.txtRunSettingsDescription.ReadOnly = true;
            this.txtRunSettingsDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRunSettingsDescription.Size = new System.Drawing.Size(262, 33);
            this.txtRunSettingsDescription.TabIndex = 3;
            // 
            // grpEvent
            // 
            this.grpEvent.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpEvent.Controls.Add(this.pnlRunEvent2Configuration);
            this.grpEvent.Controls.Add(this.cmbRunEvent2);
            this.grpEvent.Controls.Add(this.lblStopConditionORCaption);
            this.grpEvent.Controls.Add(this.pnlRunEvent1Configuration);
            this.grpEvent.Controls.Add(this.cmbRunEvent1);
            this.grpEvent.Location = new System.Drawing.Point(3, 123);
            this.grpEvent.Name = "grpEvent";
            this.grpEvent.Size = new System.Drawing.Size(378, 98);
            this.grpEvent.TabIndex = 2;
            this.grpEvent.TabStop = false;
            this.grpEvent.Text = "Event";
            // 
            // pnlRunEvent2Configuration
            // 
            this.pnlRunEvent2Configuration.Location = new System.Drawing.Point(223, 41);
            this.pnlRunEvent2Configuration.Name = "pnlRunEvent2Configuration";
            this.pnlRunEvent2Configuration.Size = new System.Drawing.Size(190, 50);
            this.pnlRunEvent2Configuration.TabIndex = 3;
            // 
            // cmbRunEvent2
            // 
            this.cmbRunEvent2.DropDownHeight = 200;
            this.cmbRunEvent2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRunEvent2.DropDownWidth = 200;
            this.cmbRunEvent2.FormattingEnabled = true;
            this.cmbRunEvent2.IntegralHeight = false;
            this.cmbRunEvent2.Location = new System.Drawing.Point(223, 14);
            this.cmbRunEvent2.Name = "cmbRunEvent2";
            this.cmbRunEvent2.Size = new System.Drawing.Size(190, 21);
            this.cmbRunEvent2.Sorted = true;
            this.cmbRunEvent2.TabIndex = 2;
            this.cmbRunEvent2.Visible = false;
            this.cmbRunEvent2.SelectedIndexChanged += new System.EventHandler(this.cbRunUntilDefinitions2_SelectedIndexChanged);
            // 
            // lblStopConditionORCaption
            // 
            this.lblStopConditionORCaption.AutoSize = true;
            this.lblStopConditionORCaption.Location = new System.Drawing.Point(199, 17);
            this.lblStopConditionORCaption.Name = "lblStopConditionORCaption";
            this.lblStopConditionORCaption.Size = new System.Drawing.Size(22, 13);
            this.lblStopConditionORCaption.TabIndex = 7;
            this.lblStopConditionORCaption.Text = "OR";
            this.lblStopConditionORCaption.Visible = false;
            // 
            // pnlRunEvent1Configuration
            // 
            this.pnlRunEvent1Configuration.Location = new System.Drawing.Point(6, 41);
            this.pnlRunEvent1Configuration.Name = "pnlRunEvent1Configuration";
            this.pnlRunEvent1Configuration.Size = new System.Drawing.Size(190, 50);
            this.pnlRunEvent1Configuration.TabIndex = 1;
            // 
            // cmbRunEvent1
            // 
            this.cmbRunEvent1.DropDownHeight = 200;
            this.cmbRunEvent1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRunEvent1.DropDownWidth = 200;
            this.cmbRunEvent1.FormattingEnabled = true;
            this.cmbRunEvent1.IntegralHeight = false;
            this.cmbRunEvent1.Location = new System.Drawing.Point(6, 14);
            this.cmbRunEvent1.Name = "cmbRunEvent1";
            this.cmbRunEvent1.Size = new System.Drawing.Size(190, 21);
            this.cmbRunEvent1.Sorted = true;
            this.cmbRunEvent1.TabIndex = 0;
            this.cmbRunEvent1.SelectedIndexChanged += new System.EventHandler(this.cbRunUntilDefinitions1_SelectedIndexChanged);
            // 
            // btnRunTestsRunTests
            // 
            this.btnRunTestsRunTests.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRunTestsRunTests.BackColor = System.Drawing.SystemColors.Control;
            this.btnRunTestsRunTests.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRunTestsRunTests.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnRunTestsRunTests.Location = new System.Drawing.Point(269, 227);
            this.btnRunTestsRunTests.Name = "btnRunTestsRunTests";
            this.btnRunTestsRunTests.Size = new System.Drawing.Size(116, 33);
            this.btnRunTestsRunTests.TabIndex = 4;
            this.btnRunTestsRunTests.Text = "Run";
            this.btnRunTestsRunTests.UseVisualStyleBackColor = false;
            this.btnRunTestsRunTests.Click += new System.EventHandler(this.btnRunTestsRunTests_Click);
            // 
            // pnlRunTestsLeft
            // 
            this.pnlRunTestsLeft.AutoScroll = true;
            this.pnlRunTestsLeft.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlRunTestsLeft.Controls.Add(this.lblRunTestsCurrentConnection);
            this.pnlRunTestsLeft.Controls.Add(this.label4);
            this.pnlRunTestsLeft.Controls.Add(this.lblMultiConfigWarning);
            this.pnlRunTestsLeft.Controls.Add(this.lblRunTestsNumConnections);
            this.pnlRunTestsLeft.Controls.Add(this.label13);
            this.pnlRunTestsLeft.Controls.Add(this.lblRunTestNumChecked);
            this.pnlRunTestsLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlRunTestsLeft.Location = new System.Drawing.Point(0, 20);
            this.pnlRunTestsLeft.Name = "pnlRunTestsLeft";
            this.pnlRunTestsLeft.Size = new System.Drawing.Size(88, 317);
            this.pnlRunTestsLeft.TabIndex = 7;
            // 
            // lblRunTestsCurrentConnection
            // 
            this.lblRunTestsCurrentConnection.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblRunTestsCurrentConnection.Location = new System.Drawing.Point(0, 140);
            this.lblRunTestsCurrentConnection.Name = "lblRunTestsCurrentConnection";
            this.lblRunTestsCurrentConnection.Size = new System.Drawing.Size(84, 76);
            this.lblRunTestsCurrentConnection.TabIndex = 4;
            this.lblRunTestsCurrentConnection.Text = "The current physical configuration is:";
            // 
            // label4
            // 
            this.label4.Dock = System.Windows.Forms.DockStyle.Top;
            this.label4.Location = new System.Drawing.Point(0, 136);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(84, 4);
            this.label4.TabIndex = 3;
            // 
            // lblMultiConfigWarning
            // 
            this.lblMultiConfigWarning.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMultiConfigWarning.BackColor = System.Drawing.Color.Gold;
            this.lblMultiConfigWarning.ForeColor = System.Drawing.Color.Black;
            this.lblMultiConfigWarning.Location = new System.Drawing.Point(0, 231);
            this.lblMultiConfigWarning.Name = "lblMultiConfigWarning";
            this.lblMultiConfigWarning.Size = new System.Drawing.Size(84, 82);
            this.lblMultiConfigWarning.TabIndex = 11;
            this.lblMultiConfigWarning.Text = "You will be prompted  for changes to the physical configuration during this run.";
            // 
            // lblRunTestsNumConnections
            // 
            this.lblRunTestsNumConnections.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblRunTestsNumConnections.Location = new System.Drawing.Point(0, 60);
            this.lblRunTestsNumConnections.Name = "lblRunTestsNumConnections";
            this.lblRunTestsNumConnections.Size = new System.Drawing.Size(84, 76);
            this.lblRunTestsNumConnections.TabIndex = 1;
            this.lblRunTestsNumConnections.Text = "3 Different physical configurations are required";
            this.lblRunTestsNumConnections.Click += new System.EventHandler(this.label12_Click);
            // 
            // label13
            // 
            this.label13.Dock = System.Windows.Forms.DockStyle.Top;
            this.label13.Location = new System.Drawing.Point(0, 56);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(84, 4);
            this.label13.TabIndex = 2;
            // 
            // lblRunTestNumChecked
            // 
            this.lblRunTestNumChecked.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblRunTestNumChecked.Location = new System.Drawing.Point(0, 0);
            this.lblRunTestNumChecked.Name = "lblRunTestNumChecked";
            this.lblRunTestNumChecked.Size = new System.Drawing.Size(84, 56);
            this.lblRunTestNumChecked.TabIndex = 0;
            this.lblRunTestNumChecked.Text = "You have checked 15 tests to run.";
            // 
            // lblRunTestTitle
            // 
            this.lblRunTestTitle.BackColor = System.Drawing.SystemColors.ControlDark;
            this.lblRunTestTitle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRunTestTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblRunTestTitle.Location = new System.Drawing.Point(0, 0);
            this.lblRunTestTitle.Name = "lblRunTestTitle";
            this.lblRunTestTitle.Size = new System.Drawing.Size(477, 20);
            this.lblRunTestTitle.TabIndex = 6;
            this.lblRunTestTitle.Text = "(No Tests Are Selected)";
            this.lblRunTestTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // tabReport
            // 
            this.tabReport.Controls.Add(this.panelResults);
            this.tabReport.Location = new System.Drawing.Point(4, 22);
            this.tabReport.Name = "tabReport";
            this.tabReport.Padding = new System.Windows.Forms.Padding(2);
            this.tabReport.Size = new System.Drawing.Size(477, 337);
            this.tabReport.TabIndex = 1;
            this.tabReport.Text = "Results";
            this.tabReport.ToolTipText = "Test Results";
            // 
            // panelResults
            // 
            this.panelResults.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelResults.Controls.Add(this.panelResultsList);
            this.panelResults.Controls.Add(this.pnlResultsSkipped);
            this.panelResults.Controls.Add(this.splitter5);
            this.panelResults.Controls.Add(this.panelResultDetails);
            this.panelResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelResults.Location = new System.Drawing.Point(2, 2);
            this.panelResults.Name = "panelResults";
            this.panelResults.Size = new System.Drawing.Size(473, 333);
            this.panelResults.TabIndex = 19;
            // 
            // panelResultsList
            // 
            this.panelResultsList.Controls.Add(this.lstResults);
            this.panelResultsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelResultsList.Location = new System.Drawing.Point(0, 14);
            this.panelResultsList.Name = "panelResultsList";
            this.panelResultsList.Size = new System.Drawing.Size(469, 106);
            this.panelResultsList.TabIndex = 21;
            // 
            // lstResults
            // 
            this.lstResults.AllowColumnReorder = true;
            this.lstResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstResults.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderTestName,
            this.columnHeaderMeasuredValue,
            this.columnHeaderMargin,
            this.SpecRange});
            this.lstResults.ContextMenu = this.mnuResult;
            this.lstResults.FullRowSelect = true;
            this.lstResults.HideSelection = false;
            this.lstResults.Location = new System.Drawing.Point(1, 1);
            this.lstResults.Name = "lstResults";
            this.lstResults.Size = new System.Drawing.Size(469, 107);
            this.lstResults.SmallImageList = this.imglistToolbar;
            this.lstResults.TabIndex = 0;
            this.lstResults.UseCompatibleStateImageBehavior = false;
            this.lstResults.View = System.Windows.Forms.View.Details;
            this.lstResults.SelectedIndexChanged += new System.EventHandler(this.lstResults_SelectedIndexChanged);
            this.lstResults.DoubleClick += new System.EventHandler(this.lstResults_DoubleClick);
            this.lstResults.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lstResults_MouseUp);
            this.lstResults.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstResults_ColumnClick);
            this.lstResults.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lstResults_MouseMove);
            this.lstResults.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lstResults_KeyPress);
            this.lstResults.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstResults_KeyUp);
            this.lstResults.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstResults_KeyDown);
            // 
            // columnHeaderTestName
            // 
            this.columnHeaderTestName.Text = "Test Name";
            this.columnHeaderTestName.Width = 279;
            // 
            // columnHeaderMeasuredValue
            // 
            this.columnHeaderMeasuredValue.Text = "Actual Val";
            this.columnHeaderMeasuredValue.Width = 75;
            // 
            // columnHeaderMargin
            // 
            this.columnHeaderMargin.Text = "Margin";
            // 
            // SpecRange
            // 
            this.SpecRange.Text = "Spec Range";
            this.SpecRange.Width = 130;
            // 
            // mnuResult
            // 
            this.mnuResult.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuDeleteTrial,
            this.mnuDeleteResult,
            this.mnuDeleteAll,
            this.mnuRetestResult,
            this.menuItem8,
            this.mnuViewHTMLResults});
            this.mnuResult.Popup += new System.EventHandler(this.mnuResult_Popup);
            // 
            // mnuDeleteTrial
            // 
            this.mnuDeleteTrial.Enabled = false;
            this.mnuDeleteTrial.Index = 0;
            this.mnuDeleteTrial.Text = "Delete One Trial...";
            this.mnuDeleteTrial.Click += new System.EventHandler(this.mDeleteAnyTrial);
            // 
            // mnuDeleteResult
            // 
            this.mnuDeleteResult.Enabled = false;
            this.mnuDeleteResult.Index = 1;
            this.mnuDeleteResult.Text = "Delete Selected Test...";
            this.mnuDeleteResult.Click += new System.EventHandler(this.mnuDeleteResult_Click);
            // 
            // mnuDeleteAll
            // 
            this.mnuDeleteAll.Enabled = false;
            this.mnuDeleteAll.Index = 2;
            this.mnuDeleteAll.Text = "Delete All Tests...";
            this.mnuDeleteAll.Click += new System.EventHandler(this.mnuDeleteAll_Click);
            // 
            // mnuRetestResult
            // 
            this.mnuRetestResult.Index = 3;
            this.mnuRetestResult.Text = "Re-Test";
            this.mnuRetestResult.Visible = false;
            this.mnuRetestResult.Click += new System.EventHandler(this.mnuRetestResult_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 4;
            this.menuItem8.Text = "-";
            // 
            // mnuViewHTMLResults
            // 
            this.mnuViewHTMLResults.Enabled = false;
            this.mnuViewHTMLResults.Index = 5;
            this.mnuViewHTMLResults.Text = "View HTML Results...";
            this.mnuViewHTMLResults.Click += new System.EventHandler(this.mnuViewHTMLResults_Click);
            // 
            // pnlResultsSkipped
            // 
            this.pnlResultsSkipped.Controls.Add(this.lnkLblResultsSkippedDetails);
            this.pnlResultsSkipped.Controls.Add(this.pnlResultsSummary);
            this.pnlResultsSkipped.Controls.Add(this.lblSkippedTestCaption);
            this.pnlResultsSkipped.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlResultsSkipped.Location = new System.Drawing.Point(0, 0);
            this.pnlResultsSkipped.Name = "pnlResultsSkipped";
            this.pnlResultsSkipped.Size = new System.Drawing.Size(469, 14);
            this.pnlResultsSkipped.TabIndex = 20;
            this.pnlResultsSkipped.Visible = false;
            // 
            // lnkLblResultsSkippedDetails
            // 
            this.lnkLblResultsSkippedDetails.AutoSize = true;
            this.lnkLblResultsSkippedDetails.Location = new System.Drawing.Point(349, 0);
            this.lnkLblResultsSkippedDetails.Name = "lnkLblResultsSkippedDetails";
            this.lnkLblResultsSkippedDetails.Size = new System.Drawing.Size(116, 13);
            this.lnkLblResultsSkippedDetails.TabIndex = 22;
            this.lnkLblResultsSkippedDetails.TabStop = true;
            this.lnkLblResultsSkippedDetails.Text = "Click here for details...";
            this.lnkLblResultsSkippedDetails.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkLblResultsSkippedDetails_LinkClicked);
            // 
            // pnlResultsSummary
            // 
            this.pnlResultsSummary.Location = new System.Drawing.Point(1, 33);
            this.pnlResultsSummary.Name = "pnlResultsSummary";
            this.pnlResultsSummary.Size = new System.Drawing.Size(468, 89);
            this.pnlResultsSummary.TabIndex = 21;
            // 
            // lblSkippedTestCaption
            // 
            this.lblSkippedTestCaption.AutoSize = true;
            this.lblSkippedTestCaption.BackColor = System.Drawing.Color.Cyan;
            this.lblSkippedTestCaption.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSkippedTestCaption.Location = new System.Drawing.Point(0, 0);
            this.lblSkippedTestCaption.Name = "lblSkippedTestCaption";
            this.lblSkippedTestCaption.Size = new System.Drawing.Size(335, 13);
            this.lblSkippedTestCaption.TabIndex = 0;
            this.lblSkippedTestCaption.Text = "One or more selected tests reported problems and did not complete.";
            // 
            // splitter5
            // 
            this.splitter5.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter5.Location = new System.Drawing.Point(0, 120);
            this.splitter5.Name = "splitter5";
            this.splitter5.Size = new System.Drawing.Size(469, 3);
            this.splitter5.TabIndex = 19;
            this.splitter5.TabStop = false;
            this.splitter5.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter5_SplitterMoved);
            // 
            // panelResultDetails
            // 
            this.panelResultDetails.AutoScroll = true;
            this.panelResultDetails.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelResultDetails.Controls.Add(this.tabTrialDetails);
            this.panelResultDetails.Controls.Add(this.panelTrialSummaryOverview);
            this.panelResultDetails.Controls.Add(this.splitterTrialSummary);
            this.panelResultDetails.Controls.Add(this.lblSelectedResultName);
            this.panelResultDetails.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelResultDetails.Location = new System.Drawing.Point(0, 123);
            this.panelResultDetails.Name = "panelResultDetails";
            this.panelResultDetails.Size = new System.Drawing.Size(469, 206);
            this.panelResultDetails.TabIndex = 18;
            this.panelResultDetails.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // tabTrialDetails
            // 
            this.tabTrialDetails.Controls.Add(this.tabPage2);
            this.tabTrialDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabTrialDetails.ImageList = this.imglistToolbar;
            this.tabTrialDetails.Location = new System.Drawing.Point(106, 16);
            this.tabTrialDetails.Name = "tabTrialDetails";
            this.tabTrialDetails.SelectedIndex = 0;
            this.tabTrialDetails.Size = new System.Drawing.Size(359, 186);
            this.tabTrialDetails.TabIndex = 5;
            this.tabTrialDetails.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tabTrialDetails_KeyUp);
            this.tabTrialDetails.SelectedIndexChanged += new System.EventHandler(this.tabTrialDetails_SelectedIndexChanged);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.lstResultDetails);
            this.tabPage2.Controls.Add(this.lstTrialSummaryDetails);
            this.tabPage2.Controls.Add(this.splitterResultDetails);
            this.tabPage2.Controls.Add(this.panelResultImages);
            this.tabPage2.Location = new System.Drawing.Point(4, 23);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(351, 159);
            this.tabPage2.TabIndex = 0;
            this.tabPage2.Text = "Trial 1";
            // 
            // lstResultDetails
            // 
            this.lstResultDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2,
            this.columnHeader3});
            this.lstResultDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstResultDetails.Location = new System.Drawing.Point(0, 0);
            this.lstResultDetails.MultiSelect = false;
            this.lstResultDetails.Name = "lstResultDetails";
            this.lstResultDetails.Size = new System.Drawing.Size(227, 159);
            this.lstResultDetails.TabIndex = 2;
            this.lstResultDetails.UseCompatibleStateImageBehavior = false;
            this.lstResultDetails.View = System.Windows.Forms.View.Details;
            this.lstResultDetails.SelectedIndexChanged += new System.EventHandler(this.lstResultDetails_SelectedIndexChanged);
            this.lstResultDetails.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lstResultDetails_MouseMove);
            this.lstResultDetails.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstResultDetails_KeyUp);
            this.lstResultDetails.MouseHover += new System.EventHandler(this.lstResultDetails_MouseHover);
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Parameter";
            this.columnHeader2.Width = 170;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Value";
            this.columnHeader3.Width = 180;
            // 
            // lstTrialSummaryDetails
            // 
            this.lstTrialSummaryDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader6,
            this.columnHeader7,
            this.columnHeader8,
            this.columnHeader9});
            this.lstTrialSummaryDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstTrialSummaryDetails.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lstTrialSummaryDetails.FullRowSelect = true;
            this.lstTrialSummaryDetails.GridLines = true;
            this.lstTrialSummaryDetails.Location = new System.Drawing.Point(0, 0);
            this.lstTrialSummaryDetails.Name = "lstTrialSummaryDetails";
            this.lstTrialSummaryDetails.Size = new System.Drawing.Size(227, 159);
            this.lstTrialSummaryDetails.SmallImageList = this.imglistToolbar;
            this.lstTrialSummaryDetails.TabIndex = 6;
            this.lstTrialSummaryDetails.UseCompatibleStateImageBehavior = false;
            this.lstTrialSummaryDetails.View = System.Windows.Forms.View.Details;
            this.lstTrialSummaryDetails.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lstTrialSummaryDetails_MouseMove);
            this.lstTrialSummaryDetails.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstTrialSummaryDetails_KeyUp);
            this.lstTrialSummaryDetails.Click += new System.EventHandler(this.lstTrialSummaryDetails_Click);
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Trial #";
            this.columnHeader6.Width = 70;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Actual Value";
            this.columnHeader7.Width = 80;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "Margin";
            this.columnHeader8.Width = 70;
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "Trial Details";
            this.columnHeader9.Width = 70;
            // 
            // splitterResultDetails
            // 
            this.splitterResultDetails.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitterResultDetails.Location = new System.Drawing.Point(227, 0);
            this.splitterResultDetails.Name = "splitterResultDetails";
            this.splitterResultDetails.Size = new System.Drawing.Size(4, 159);
            this.splitterResultDetails.TabIndex = 4;
            this.splitterResultDetails.TabStop = false;
            this.splitterResultDetails.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitterResultDetails_SplitterMoved);
            // 
            // panelResultImages
            // 
            this.panelResultImages.AutoScroll = true;
            this.panelResultImages.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelResultImages.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelResultImages.Location = new System.Drawing.Point(231, 0);
            this.panelResultImages.Name = "panelResultImages";
            this.panelResultImages.Size = new System.Drawing.Size(120, 159);
            this.panelResultImages.TabIndex = 3;
            // 
            // panelTrialSummaryOverview
            // 
            this.panelTrialSummaryOverview.AutoScroll = true;
            this.panelTrialSummaryOverview.AutoScrollMinSize = new System.Drawing.Size(68, 105);
            this.panelTrialSummaryOverview.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelTrialSummaryOverview.Controls.Add(this.grpExtremeTrialLink);
            this.panelTrialSummaryOverview.Controls.Add(this.grpExtremeTrial);
            this.panelTrialSummaryOverview.Controls.Add(this.grpShowDetails);
            this.panelTrialSummaryOverview.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelTrialSummaryOverview.Location = new System.Drawing.Point(3, 16);
            this.panelTrialSummaryOverview.Name = "panelTrialSummaryOverview";
            this.panelTrialSummaryOverview.Padding = new System.Windows.Forms.Padding(4);
            this.panelTrialSummaryOverview.Size = new System.Drawing.Size(103, 186);
            this.panelTrialSummaryOverview.TabIndex = 5;
            // 
            // grpExtremeTrialLink
            // 
            this.grpExtremeTrialLink.Controls.Add(this.lnkTrialSummaryExtremeTrial);
            this.grpExtremeTrialLink.Dock = System.Windows.Forms.DockStyle.Top;
            this.grpExtremeTrialLink.Location = new System.Drawing.Point(4, 73);
            this.grpExtremeTrialLink.Margin = new System.Windows.Forms.Padding(4);
            this.grpExtremeTrialLink.Name = "grpExtremeTrialLink";
            this.grpExtremeTrialLink.Padding = new System.Windows.Forms.Padding(4);
            this.grpExtremeTrialLink.Size = new System.Drawing.Size(91, 43);
            this.grpExtremeTrialLink.TabIndex = 9;
            this.grpExtremeTrialLink.TabStop = false;
            this.grpExtremeTrialLink.Text = "Extreme Trial";
            // 
            // lnkTrialSummaryExtremeTrial
            // 
            this.lnkTrialSummaryExtremeTrial.Dock = System.Windows.Forms.DockStyle.Top;
            this.lnkTrialSummaryExtremeTrial.Location = new System.Drawing.Point(4, 18);
            this.lnkTrialSummaryExtremeTrial.Name = "lnkTrialSummaryExtremeTrial";
            this.lnkTrialSummaryExtremeTrial.Size = new System.Drawing.Size(83, 13);
            this.lnkTrialSummaryExtremeTrial.TabIndex = 7;
            this.lnkTrialSummaryExtremeTrial.TabStop = true;
            this.lnkTrialSummaryExtremeTrial.Text = "Trial 15";
            this.lnkTrialSummaryExtremeTrial.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkTrialSummaryExtremeTrial_LinkClicked);
            // 
            // grpExtremeTrial
            // 
            this.grpExtremeTrial.AutoSize = true;
            this.grpExtremeTrial.Controls.Add(this.lblTrialSummaryNumTrials);
            this.grpExtremeTrial.Dock = System.Windows.Forms.DockStyle.Top;
            this.grpExtremeTrial.Location = new System.Drawing.Point(4, 4);
            this.grpExtremeTrial.Margin = new System.Windows.Forms.Padding(4);
            this.grpExtremeTrial.Name = "grpExtremeTrial";
            this.grpExtremeTrial.Padding = new System.Windows.Forms.Padding(4);
            this.grpExtremeTrial.Size = new System.Drawing.Size(91, 69);
            this.grpExtremeTrial.TabIndex = 8;
            this.grpExtremeTrial.TabStop = false;
            this.grpExtremeTrial.Text = "Summary";
            // 
            // lblTrialSummaryNumTrials
            // 
            this.lblTrialSummaryNumTrials.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTrialSummaryNumTrials.Location = new System.Drawing.Point(4, 18);
            this.lblTrialSummaryNumTrials.Name = "lblTrialSummaryNumTrials";
            this.lblTrialSummaryNumTrials.Size = new System.Drawing.Size(83, 47);
            this.lblTrialSummaryNumTrials.TabIndex = 2;
            this.lblTrialSummaryNumTrials.Text = "4 of 5 Trials Passed";
            // 
            // grpShowDetails
            // 
            this.grpShowDetails.Controls.Add(this.lnkModifyViewFilterNExtreme);
            this.grpShowDetails.Controls.Add(this.lblViewFilterExtremeNTrials2);
            this.grpShowDetails.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.grpShowDetails.Location = new System.Drawing.Point(4, 119);
            this.grpShowDetails.Name = "grpShowDetails";
            this.grpShowDetails.Size = new System.Drawing.Size(91, 59);
            this.grpShowDetails.TabIndex = 7;
            this.grpShowDetails.TabStop = false;
            this.grpShowDetails.Text = "Show details";
            // 
            // lnkModifyViewFilterNExtreme
            // 
            this.lnkModifyViewFilterNExtreme.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lnkModifyViewFilterNExtreme.Location = new System.Drawing.Point(3, 43);
            this.lnkModifyViewFilterNExtreme.Name = "lnkModifyViewFilterNExtreme";
            this.lnkModifyViewFilterNExtreme.Size = new System.Drawing.Size(85, 13);
            this.lnkModifyViewFilterNExtreme.TabIndex = 8;
            this.lnkModifyViewFilterNExtreme.TabStop = true;
            this.lnkModifyViewFilterNExtreme.Text = "Modify...";
            this.lnkModifyViewFilterNExtreme.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lnkModifyViewFilterNExtreme.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkModifyViewFilterNExtreme_LinkClicked);
            // 
            // lblViewFilterExtremeNTrials2
            // 
            this.lblViewFilterExtremeNTrials2.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblViewFilterExtremeNTrials2.Location = new System.Drawing.Point(3, 17);
            this.lblViewFilterExtremeNTrials2.Name = "lblViewFilterExtremeNTrials2";
            this.lblViewFilterExtremeNTrials2.Size = new System.Drawing.Size(85, 16);
            this.lblViewFilterExtremeNTrials2.TabIndex = 6;
            this.lblViewFilterExtremeNTrials2.Text = "Extreme 123";
            // 
            // splitterTrialSummary
            // 
            this.splitterTrialSummary.Location = new System.Drawing.Point(0, 16);
            this.splitterTrialSummary.Name = "splitterTrialSummary";
            this.splitterTrialSummary.Size = new System.Drawing.Size(3, 186);
            this.splitterTrialSummary.TabIndex = 0;
            this.splitterTrialSummary.TabStop = false;
            // 
            // lblSelectedResultName
            // 
            this.lblSelectedResultName.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSelectedResultName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectedResultName.Location = new System.Drawing.Point(0, 0);
            this.lblSelectedResultName.Name = "lblSelectedResultName";
            this.lblSelectedResultName.Size = new System.Drawing.Size(465, 16);
            this.lblSelectedResultName.TabIndex = 0;
            this.lblSelectedResultName.Text = "Details:";
            // 
            // tabHtmlReport
            // 
            this.tabHtmlReport.Controls.Add(this.mctlWebBrowserReport);
            this.tabHtmlReport.Location = new System.Drawing.Point(4, 22);
            this.tabHtmlReport.Name = "tabHtmlReport";
            this.tabHtmlReport.Padding = new System.Windows.Forms.Padding(2);
            this.tabHtmlReport.Size = new System.Drawing.Size(477, 337);
            this.tabHtmlReport.TabIndex = 4;
            this.tabHtmlReport.Text = "Html Report";
            // 
            // mctlWebBrowserReport
            // 
            this.mctlWebBrowserReport.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mctlWebBrowserReport.Location = new System.Drawing.Point(2, 2);
            this.mctlWebBrowserReport.Name = "mctlWebBrowserReport";
            this.mctlWebBrowserReport.Size = new System.Drawing.Size(473, 333);
            this.mctlWebBrowserReport.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(584, 328);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(32, 23);
            this.button1.TabIndex = 11;
            this.button1.Text = ". . .";
            // 
            // mErrorProvider
            // 
            this.mErrorProvider.ContainerControl = this;
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Enabled = false;
            this.toolBarButton1.ImageIndex = 2;
            this.toolBarButton1.Name = "toolBarButton1";
            this.toolBarButton1.ToolTipText = "Run Selected Test(s)";
            // 
            // panelMain
            // 
            this.panelMain.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelMain.Controls.Add(this.panelRight);
            this.panelMain.Controls.Add(this.splitter1);
            this.panelMain.Controls.Add(this.splitter3);
            this.panelMain.Controls.Add(this.panelTaskFlow);
            this.panelMain.Controls.Add(this.panelMinimizedTaskFlow);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 28);
            this.panelMain.Name = "panelMain";
            this.panelMain.Padding = new System.Windows.Forms.Padding(4);
            this.panelMain.Size = new System.Drawing.Size(632, 375);
            this.panelMain.TabIndex = 28;
            // 
            // panelRight
            // 
            this.panelRight.Controls.Add(this.tabControl);
            this.panelRight.Controls.Add(this.button1);
            this.panelRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelRight.Location = new System.Drawing.Point(139, 4);
            this.panelRight.Name = "panelRight";
            this.panelRight.Size = new System.Drawing.Size(485, 363);
            this.panelRight.TabIndex = 30;
            // 
            // splitter1
            // 
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitter1.Location = new System.Drawing.Point(131, 4);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(8, 363);
            this.splitter1.TabIndex = 27;
            this.splitter1.TabStop = false;
            this.splitter1.Visible = false;
            // 
            // splitter3
            // 
            this.splitter3.Location = new System.Drawing.Point(128, 4);
            this.splitter3.Name = "splitter3";
            this.splitter3.Size = new System.Drawing.Size(3, 363);
            this.splitter3.TabIndex = 31;
            this.splitter3.TabStop = false;
            // 
            // panelTaskFlow
            // 
            this.panelTaskFlow.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panelTaskFlow.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelTaskFlow.ContextMenu = this.mnuLargeTaskFlow;
            this.panelTaskFlow.Controls.Add(this.btnTaskFlowSetupEnvironment);
            this.panelTaskFlow.Controls.Add(this.btnTaskFlowRunTests);
            this.panelTaskFlow.Controls.Add(this.btnTaskFlowConnect);
            this.panelTaskFlow.Controls.Add(this.btnTaskFlowConfigTests);
            this.panelTaskFlow.Controls.Add(this.btnTaskFlowSelectTests);
            this.panelTaskFlow.Controls.Add(this.btnMinimizeTaskFlow);
            this.panelTaskFlow.Controls.Add(this.label8);
            this.panelTaskFlow.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelTaskFlow.Location = new System.Drawing.Point(36, 4);
            this.panelTaskFlow.Name = "panelTaskFlow";
            this.panelTaskFlow.Size = new System.Drawing.Size(92, 363);
            this.panelTaskFlow.TabIndex = 29;
            this.panelTaskFlow.Paint += new System.Windows.Forms.PaintEventHandler(this.panelTaskFlow_Paint);
            // 
            // mnuLargeTaskFlow
            // 
            this.mnuLargeTaskFlow.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuMinimizeLargeTaskFlow,
            this.mnuCloseLargeTaskFlow});
            // 
            // mnuMinimizeLargeTaskFlow
            // 
            this.mnuMinimizeLargeTaskFlow.Index = 0;
            this.mnuMinimizeLargeTaskFlow.Text = "Minimize Task Flow";
            this.mnuMinimizeLargeTaskFlow.Click += new System.EventHandler(this.mnuMinimizeLargeTaskFlow_Click);
            // 
            // mnuCloseLargeTaskFlow
            // 
            this.mnuCloseLargeTaskFlow.Index = 1;
            this.mnuCloseLargeTaskFlow.Text = "Close Task Flow";
            this.mnuCloseLargeTaskFlow.Click += new System.EventHandler(this.mnuCloseLargeTaskFlow_Click);
            // 
            // btnTaskFlowSetupEnvironment
            // 
            this.btnTaskFlowSetupEnvironment.Appearance = System.Windows.Forms.Appearance.Button;
            this.btnTaskFlowSetupEnvironment.BackColor = System.Drawing.SystemColors.Control;
            this.btnTaskFlowSetupEnvironment.Checked = true;
            this.btnTaskFlowSetupEnvironment.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnTaskFlowSetupEnvironment.Location = new System.Drawing.Point(7, 24);
            this.btnTaskFlowSetupEnvironment.Name = "btnTaskFlowSetupEnvironment";
            this.btnTaskFlowSetupEnvironment.Size = new System.Drawing.Size(75, 32);
            this.btnTaskFlowSetupEnvironment.TabIndex = 37;
            this.btnTaskFlowSetupEnvironment.TabStop = true;
            this.btnTaskFlowSetupEnvironment.Text = "Set Up";
            this.btnTaskFlowSetupEnvironment.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnTaskFlowSetupEnvironment.UseVisualStyleBackColor = false;
            this.btnTaskFlowSetupEnvironment.Click += new System.EventHandler(this.btnTaskFlowSetupEnvironment_Click);
            this.btnTaskFlowSetupEnvironment.CheckedChanged += new System.EventHandler(this.btnTaskFlowSetupEnvironment_CheckedChanged);
            // 
            // btnTaskFlowRunTests
            // 
            this.btnTaskFlowRunTests.BackColor = System.Drawing.SystemColors.Control;
            this.btnTaskFlowRunTests.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnTaskFlowRunTests.Location = new System.Drawing.Point(7, 288);
            this.btnTaskFlowRunTests.Name = "btnTaskFlowRunTests";
            this.btnTaskFlowRunTests.Size = new System.Drawing.Size(75, 32);
            this.btnTaskFlowRunTests.TabIndex = 36;
            this.btnTaskFlowRunTests.Text = "Run Tests";
            this.btnTaskFlowRunTests.UseVisualStyleBackColor = false;
            this.btnTaskFlowRunTests.Click += new System.EventHandler(this.btnTaskFlowRunTests_Click);
            // 
            // btnTaskFlowConnect
            // 
            this.btnTaskFlowConnect.Appearance = System.Windows.Forms.Appearance.Button;
            this.btnTaskFlowConnect.BackColor = System.Drawing.SystemColors.Control;
            this.btnTaskFlowConnect.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnTaskFlowConnect.Location = new System.Drawing.Point(7, 222);
            this.btnTaskFlowConnect.Name = "btnTaskFlowConnect";
            this.btnTaskFlowConnect.Size = new System.Drawing.Size(75, 32);
            this.btnTaskFlowConnect.TabIndex = 35;
            this.btnTaskFlowConnect.Text = "Connect";
            this.btnTaskFlowConnect.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnTaskFlowConnect.UseVisualStyleBackColor = false;
            this.btnTaskFlowConnect.Click += new System.EventHandler(this.btnTaskFlowConnect_Click);
            // 
            // btnTaskFlowConfigTests
            // 
            this.btnTaskFlowConfigTests.Appearance = System.Windows.Forms.Appearance.Button;
            this.btnTaskFlowConfigTests.BackColor = System.Drawing.SystemColors.Control;
            this.btnTaskFlowConfigTests.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnTaskFlowConfigTests.Location = new System.Drawing.Point(7, 156);
            this.btnTaskFlowConfigTests.Name = "btnTaskFlowConfigTests";
            this.btnTaskFlowConfigTests.Size = new System.Drawing.Size(75, 32);
            this.btnTaskFlowConfigTests.TabIndex = 34;
            this.btnTaskFlowConfigTests.Text = "Configure";
            this.btnTaskFlowConfigTests.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnTaskFlowConfigTests.UseVisualStyleBackColor = false;
            this.btnTaskFlowConfigTests.Click += new System.EventHandler(this.btnTaskFlowConfigTests_Click);
            // 
            // btnTaskFlowSelectTests
            // 
            this.btnTaskFlowSelectTests.Appearance = System.Windows.Forms.Appearance.Button;
            this.btnTaskFlowSelectTests.BackColor = System.Drawing.SystemColors.Control;
            this.btnTaskFlowSelectTests.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnTaskFlowSelectTests.Location = new System.Drawing.Point(7, 90);
            this.btnTaskFlowSelectTests.Name = "btnTaskFlowSelectTests";
            this.btnTaskFlowSelectTests.Size = new System.Drawing.Size(75, 32);
            this.btnTaskFlowSelectTests.TabIndex = 33;
            this.btnTaskFlowSelectTests.Text = "Select Tests";
            this.btnTaskFlowSelectTests.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnTaskFlowSelectTests.UseVisualStyleBackColor = false;
            this.btnTaskFlowSelectTests.Click += new System.EventHandler(this.btnTaskFlowSelectTests_Click);
            this.btnTaskFlowSelectTests.CheckedChanged += new System.EventHandler(this.btnTaskFlowSelectTests_CheckedChanged);
            // 
            // btnMinimizeTaskFlow
            // 
            this.btnMinimizeTaskFlow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMinimizeTaskFlow.BackColor = System.Drawing.SystemColors.Control;
            this.btnMinimizeTaskFlow.Image = ((System.Drawing.Image)(resources.GetObject("btnMinimizeTaskFlow.Image")));
            this.btnMinimizeTaskFlow.Location = new System.Drawing.Point(72, 0);
            this.btnMinimizeTaskFlow.Name = "btnMinimizeTaskFlow";
            this.btnMinimizeTaskFlow.Size = new System.Drawing.Size(16, 16);
            this.btnMinimizeTaskFlow.TabIndex = 21;
            this.btnMinimizeTaskFlow.UseVisualStyleBackColor = false;
            this.btnMinimizeTaskFlow.Click += new System.EventHandler(this.btnMinimizeTaskFlow_Click);
            // 
            // label8
            // 
            this.label8.BackColor = System.Drawing.SystemColors.Control;
            this.label8.Dock = System.Windows.Forms.DockStyle.Top;
            this.label8.Location = new System.Drawing.Point(0, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(88, 16);
            this.label8.TabIndex = 20;
            this.label8.Text = "Task Flow";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelMinimizedTaskFlow
            // 
            this.panelMinimizedTaskFlow.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panelMinimizedTaskFlow.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelMinimizedTaskFlow.ContextMenu = this.mnuTaskFlow;
            this.panelMinimizedTaskFlow.Controls.Add(this.btnShowTaskFlow);
            this.panelMinimizedTaskFlow.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelMinimizedTaskFlow.Location = new System.Drawing.Point(4, 4);
            this.panelMinimizedTaskFlow.Name = "panelMinimizedTaskFlow";
            this.panelMinimizedTaskFlow.Size = new System.Drawing.Size(32, 363);
            this.panelMinimizedTaskFlow.TabIndex = 0;
            this.panelMinimizedTaskFlow.Visible = false;
            // 
            // mnuTaskFlow
            // 
            this.mnuTaskFlow.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuCloseTaskFlowWindow});
            // 
            // mnuCloseTaskFlowWindow
            // 
            this.mnuCloseTaskFlowWindow.Index = 0;
            this.mnuCloseTaskFlowWindow.Text = "Close This Window";
            this.mnuCloseTaskFlowWindow.Click += new System.EventHandler(this.mnuCloseTaskFlowWindow_Click);
            // 
            // btnShowTaskFlow
            // 
            this.btnShowTaskFlow.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.btnShowTaskFlow.Image = ((System.Drawing.Image)(resources.GetObject("btnShowTaskFlow.Image")));
            this.btnShowTaskFlow.Location = new System.Drawing.Point(0, 0);
            this.btnShowTaskFlow.Name = "btnShowTaskFlow";
            this.btnShowTaskFlow.Size = new System.Drawing.Size(24, 72);
            this.btnShowTaskFlow.TabIndex = 0;
            this.btnShowTaskFlow.UseVisualStyleBackColor = false;
            this.btnShowTaskFlow.Click += new System.EventHandler(this.btnShowTaskFlow_Click);
            // 
            // mnuDebug
            // 
            this.mnuDebug.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuShowDebugOutput,
            this.mnuStopBeforeEachStep,
            this.mnuScopePresent,
            this.menuItem13,
            this.mnuReloadAppDefinition,
            this.mnuDebugKeepAppOnTop});
            this.mnuDebug.Popup += new System.EventHandler(this.mnuDebug_Popup);
            // 
            // mnuShowDebugOutput
            // 
            this.mnuShowDebugOutput.Index = 0;
            this.mnuShowDebugOutput.Text = "Show Debug Output...";
            this.mnuShowDebugOutput.Click += new System.EventHandler(this.mnuShowDebugOutput_Click);
            // 
            // mnuStopBeforeEachStep
            // 
            this.mnuStopBeforeEachStep.Index = 1;
            this.mnuStopBeforeEachStep.Text = "Stop Before Each Step";
            this.mnuStopBeforeEachStep.Click += new System.EventHandler(this.mnuStopBeforeEachStep_Click);
            // 
            // mnuScopePresent
            // 
            this.mnuScopePresent.Index = 2;
            this.mnuScopePresent.Text = "Scope Present";
            this.mnuScopePresent.Click += new System.EventHandler(this.mnuScopePresent_Click);
            // 
            // menuItem13
            // 
            this.menuItem13.Index = 3;
            this.menuItem13.Text = "-";
            // 
            // mnuReloadAppDefinition
            // 
            this.mnuReloadAppDefinition.Index = 4;
            this.mnuReloadAppDefinition.Text = "Reload XML Definitions";
            this.mnuReloadAppDefinition.Click += new System.EventHandler(this.mnuReloadAppDefinition_Click);
            // 
            // mnuDebugKeepAppOnTop
            // 
            this.mnuDebugKeepAppOnTop.Index = 5;
            this.mnuDebugKeepAppOnTop.Text = "Keep App On Top";
            this.mnuDebugKeepAppOnTop.Click += new System.EventHandler(this.mnuDebugKeepAppOnTop_Click);
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Parameter";
            this.columnHeader4.Width = 170;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Value";
            this.columnHeader5.Width = 120;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(343, 4);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(90, 23);
            this.button2.TabIndex = 1;
            this.button2.Text = "Modify...";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(8, 6);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(267, 13);
            this.label11.TabIndex = 0;
            this.label11.Text = "Trial Details: (Showing Trial Details the Extreme N= Trials)";
            // 
            // mnuToolsMhtRepair
            // 
            this.mnuToolsMhtRepair.Index = -1;
            this.mnuToolsMhtRepair.Text = "Web Archive Repair Utility...";
            this.mnuToolsMhtRepair.Click += new System.EventHandler(this.mnuToolsMhtRepair_Click);
            // 
            // TestHarness
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(632, 425);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.statusBar1);
            this.Controls.Add(this.toolbarMain);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.MinimumSize = new System.Drawing.Size(640, 459);
            this.Name = "TestHarness";
            this.Text = "Fabrikam Automated Test Engine (UNRELEASED SOFTWARE)";
            this.Load += new System.EventHandler(this.TestHarness_Load);
            this.Closed += new System.EventHandler(this.TestHarness_Closed);
            this.Shown += new System.EventHandler(this.TestHarness_Shown);
            this.Click += new System.EventHandler(this.TestHarness_Click);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TestHarness_MouseDown);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TestHarness_Closing);
            this.Resize += new System.EventHandler(this.TestHarness_Resize);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TestHarness_MouseMove);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.TestHarness_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.statusTestsSelected)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusMain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusConfig)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusRemote)).EndInit();
            this.panelLeftPane.ResumeLayout(false);
            this.panelTestSelection.ResumeLayout(false);
            this.panelTestSelectionTree.ResumeLayout(false);
            this.panelTestDescription.ResumeLayout(false);
            this.panelTestDescription.PerformLayout();
            this.panelTestDetailName.ResumeLayout(false);
            this.panelTestAndAvailability.ResumeLayout(false);
            this.panelTestSelectionRight.ResumeLayout(false);
            this.grpTestSelection.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabTestSelection.ResumeLayout(false);
            this.tabConfigureTest.ResumeLayout(false);
            this.panelConfiguration.ResumeLayout(false);
            this.panelConfigDetails.ResumeLayout(false);
            this.panelConfigDetails.PerformLayout();
            this.panelComplianceLimits.ResumeLayout(false);
            this.panelComplianceLimits.PerformLayout();
            this.panelUserDebugMode.ResumeLayout(false);
            this.panelUserDebugMode.PerformLayout();
            this.tabConnect.ResumeLayout(false);
            this.panelCompletedInstructions.ResumeLayout(false);
            this.panelCompletedInstructionsCheckbox.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tabPageRunTests.ResumeLayout(false);
            this.pnlRunTestsRight.ResumeLayout(false);
            this.pnlRunTestsRightTop.ResumeLayout(false);
            this.grpPermutations.ResumeLayout(false);
            this.grpPermutations.PerformLayout();
            this.pnlRunTestsRightBottom.ResumeLayout(false);
            this.pnlRunTestsRightBottom.PerformLayout();
            this.grpRunUntil.ResumeLayout(false);
            this.grpRunUntil.PerformLayout();
            this.grpStoreMode.ResumeLayout(false);
            this.grpStoreMode.PerformLayout();
            this.grpEvent.ResumeLayout(false);
            this.grpEvent.PerformLayout();
            this.pnlRunTestsLeft.ResumeLayout(false);
            this.tabReport.ResumeLayout(false);
            this.panelResults.ResumeLayout(false);
            this.panelResultsList.ResumeLayout(false);
            this.pnlResultsSkipped.ResumeLayout(false);
            this.pnlResultsSkipped.PerformLayout();
            this.panelResultDetails.ResumeLayout(false);
            this.tabTrialDetails.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.panelTrialSummaryOverview.ResumeLayout(false);
            this.panelTrialSummaryOverview.PerformLayout();
            this.grpExtremeTrialLink.ResumeLayout(false);
            this.grpExtremeTrial.ResumeLayout(false);
            this.grpShowDetails.ResumeLayout(false);
            this.tabHtmlReport.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mErrorProvider)).EndInit();
            this.panelMain.ResumeLayout(false);
            this.panelRight.ResumeLayout(false);
            this.panelTaskFlow.ResumeLayout(false);
            this.panelMinimizedTaskFlow.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

	}
}
