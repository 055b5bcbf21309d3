/*
 * Two modal dialogs for a test run. ExistingResults takes a compliance reporter and an image list.
 * It receives key lists of tests and prerequisites that already have results, looks each key up on
 * load to build the rows, and when Continue is pressed it turns its controls into the public
 * RunAgain and Overwrite flags. DebugSteps wraps a wizard page: its buttons and keys set the
 * page's debug-break flag and hide the form. SetNextStep shows the previous and next step with the
 * time since the last single step. A watch list shows "_cfg_" settings and symbol values, coloured
 * against a static snapshot that every instance shares and replaces.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TestStepLib;
using Agilent.Velmevio.AppFW.Remote;
using Agilent.Velmevio.AppFW.Remote.ContextHelp;


namespace ZenriVio {
	public class ExistingResults : System.Windows.Forms.Form {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListView lstExistingResults;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Button btnCancelTest;
		private System.Windows.Forms.RadioButton radioReplaceExisting;
		private System.Windows.Forms.RadioButton radioAppend;
		private System.Windows.Forms.Button btnContinue;
		private System.Windows.Forms.CheckBox chkRunTestsAgain;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.RadioButton radioAppendPrereqs;
		private System.Windows.Forms.RadioButton radioReplacePrereqs;
		private System.Windows.Forms.CheckBox chkRunPrereqsAgain;
		private System.Windows.Forms.ListView lstExistingResultsPrereqs;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;

		/// <summary>
		/// Turns each integer key in the two lists into its ReportedTest when the rows are built.
		/// </summary>
		private TestStepLib.ComplianceReporter mComplianceReporter;
        /// <summary>
        /// Keys of the selected tests; each one becomes one row in the visible tests list.
        /// </summary>
        private System.Collections.Generic.List<int> mResultsList;
        /// <summary>
        /// Prerequisite keys; their rows go into the list inside groupBox1, which the designer
        /// creates hidden.
        /// </summary>
        private System.Collections.Generic.List<int> mPrereqResultsList;
		/// <summary>
		/// Replaced through the out parameter in mAddToolTips, so this initial instance is not the
		/// one in use.
		/// </summary>
		private System.Windows.Forms.ToolTip mToolTip = new ToolTip();
		/// <summary>
		/// Both flags start true and only Continue writes them. Cancel leaves them at their
		/// defaults, so the dialog result, not these flags, tells whether to run.
		/// </summary>
		public bool RunAgain = true;
		public bool Overwrite = true;

		public ExistingResults(TestStepLib.ComplianceReporter cr, System.Windows.Forms.ImageList Images) {
			InitializeComponent();
			this.mComplianceReporter = cr;
			// The image list is attached only to the tests list, not to the prerequisites list.
			this.lstExistingResults.SmallImageList = Images;
			// Runs after InitializeComponent because it attaches help and tool tips to controls
			// that must already exist.
			this.mAddToolTips();
		}

        /// <summary>
        /// Only the list references are stored and rows are built from them at load, so items added
        /// to these lists before then still show.
        /// </summary>
        public void SetResultsList(System.Collections.Generic.List<int> TestList, System.Collections.Generic.List<int> PrereqList) {
			this.mResultsList = TestList;
			this.mPrereqResultsList = PrereqList;
		}
	

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExistingResults));
			this.label2 = new System.Windows.Forms.Label();
			this.lstExistingResults = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.btnCancelTest = new System.Windows.Forms.Button();
			this.chkRunTestsAgain = new System.Windows.Forms.CheckBox();
			this.radioReplaceExisting = new System.Windows.Forms.RadioButton();
			this.radioAppend = new System.Windows.Forms.RadioButton();
			this.btnContinue = new System.Windows.Forms.Button();
			this.radioAppendPrereqs = new System.Windows.Forms.RadioButton();
			this.radioReplacePrereqs = new System.Windows.Forms.RadioButton();
			this.chkRunPrereqsAgain = new System.Windows.Forms.CheckBox();
			this.lstExistingResultsPrereqs = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(12, 4);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(284, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "Test Results already exist for the following tests:";
			// 
			// lstExistingResults
			// 
			this.lstExistingResults.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								 this.columnHeader1});
			this.lstExistingResults.Location = new System.Drawing.Point(4, 20);
			this.lstExistingResults.MultiSelect = false;
			this.lstExistingResults.Name = "lstExistingResults";
			this.lstExistingResults.Size = new System.Drawing.Size(504, 96);
			this.lstExistingResults.TabIndex = 4;
			this.lstExistingResults.UseCompatibleStateImageBehavior = false;
			this.lstExistingResults.View = System.Windows.Forms.View.Details;
            this.columnHeader1.Text = "Test Name";
            this.columnHeader1.Width = 500;
			// 
			// btnCancelTest
			// 
			this.btnCancelTest.Location = new System.Drawing.Point(4, 220);
			this.btnCancelTest.Name = "btnCancelTest";
			this.btnCancelTest.Size = new System.Drawing.Size(64, 23);
			this.btnCancelTest.TabIndex = 5;
			this.btnCancelTest.Text = "&Cancel";
			this.btnCancelTest.Click += new System.EventHandler(this.btnCancelTest_Click);
			// 
			// chkRunTestsAgain
			// 
			this.chkRunTestsAgain.Checked = true;
			this.chkRunTestsAgain.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkRunTestsAgain.Location = new System.Drawing.Point(8, 120);
			this.chkRunTestsAgain.Name = "chkRunTestsAgain";
			this.chkRunTestsAgain.Size = new System.Drawing.Size(192, 24);
			this.chkRunTestsAgain.TabIndex = 6;
			this.chkRunTestsAgain.Text = "Run These Tests Again";
            this.chkRunTestsAgain.Visible = false;
			this.chkRunTestsAgain.CheckedChanged += new System.EventHandler(this.chkRunTestsAgain_CheckedChanged);
			// 
            // radioReplaceExisting
            // 
            this.radioReplaceExisting.Enabled = false;
			this.radioReplaceExisting.Location = new System.Drawing.Point(24, 140);
			this.radioReplaceExisting.Name = "radioReplaceExisting";
			this.radioReplaceExisting.Size = new System.Drawing.Size(168, 24);
			this.radioReplaceExisting.TabIndex = 7;
			this.radioReplaceExisting.Text = "&Replace the Existing Results";
			// 
			// radioAppend
			// 
			this.radioAppend.Checked = true;
            this.radioAppend.Enabled = false;
			this.radioAppend.Location = new System.Drawing.Point(24, 164);
			this.radioAppend.Name = "radioAppend";
			this.radioAppend.Size = new System.Drawing.Size(164, 20);
			this.radioAppend.TabIndex = 8;
			this.radioAppend.TabStop = true;
			this.radioAppend.Text = "&Append New \"Trial\" Results";
			// 
			// btnContinue
			// 
			this.btnContinue.Location = new System.Drawing.Point(440, 220);
			this.btnContinue.Name = "btnContinue";
			this.btnContinue.Size = new System.Drawing.Size(75, 23);
			this.btnContinue.TabIndex = 9;
			this.btnContinue.Text = "C&ontinue";
			this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
			// 
            // radioAppendPrereqs
            // 
            this.radioAppendPrereqs.Checked = true;
            this.radioAppendPrereqs.Enabled = false;
			this.radioAppendPrereqs.Location = new System.Drawing.Point(24, 164);
			this.radioAppendPrereqs.Name = "radioAppendPrereqs";
			this.radioAppendPrereqs.Size = new System.Drawing.Size(168, 24);
			this.radioAppendPrereqs.TabIndex = 13;
			this.radioAppendPrereqs.TabStop = true;
			this.radioAppendPrereqs.Text = "Append new \"Trial\" Results";
			// 
			// radioReplacePrereqs
			// 
            this.radioReplacePrereqs.Enabled = false;
			this.radioReplacePrereqs.Location = new System.Drawing.Point(24, 144);
			this.radioReplacePrereqs.Name = "radioReplacePrereqs";
			this.radioReplacePrereqs.Size = new System.Drawing.Size(168, 24);
			this.radioReplacePrereqs.TabIndex = 12;
			this.radioReplacePrereqs.Text = "Replace the Existing Results";
			// 
			// chkRunPrereqsAgain
			// 
			this.chkRunPrereqsAgain.Checked = true;
			this.chkRunPrereqsAgain.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkRunPrereqsAgain.Location = new System.Drawing.Point(8, 120);
			this.chkRunPrereqsAgain.Name = "chkRunPrereqsAgain";
			this.chkRunPrereqsAgain.Size = new System.Drawing.Size(188, 24);
			this.chkRunPrereqsAgain.TabIndex = 11;
			this.chkRunPrereqsAgain.Text = "Run These Tests Again";
			// 
			// lstExistingResultsPrereqs
			// 
			this.lstExistingResultsPrereqs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																										 this.columnHeader2});
			this.lstExistingResultsPrereqs.Location = new System.Drawing.Point(4, 20);
			this.lstExistingResultsPrereqs.MultiSelect = false;
			this.lstExistingResultsPrereqs.Name = "lstExistingResultsPrereqs";
			this.lstExistingResultsPrereqs.Size = new System.Drawing.Size(500, 96);
			this.lstExistingResultsPrereqs.TabIndex = 10;
			this.lstExistingResultsPrereqs.UseCompatibleStateImageBehavior = false;
			this.lstExistingResultsPrereqs.View = System.Windows.Forms.View.Details;
            this.columnHeader2.Text = "Test Name";
			this.columnHeader2.Width = 494;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.lstExistingResultsPrereqs);
			this.groupBox1.Controls.Add(this.chkRunPrereqsAgain);
			this.groupBox1.Controls.Add(this.radioReplacePrereqs);
			this.groupBox1.Controls.Add(this.radioAppendPrereqs);
			this.groupBox1.Location = new System.Drawing.Point(4, 24);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(512, 188);
			this.groupBox1.TabIndex = 14;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Existing Results for Prerequisites";
            this.groupBox1.Visible = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.chkRunTestsAgain);
			this.groupBox2.Controls.Add(this.lstExistingResults);
			this.groupBox2.Controls.Add(this.radioReplaceExisting);
			this.groupBox2.Controls.Add(this.radioAppend);
			this.groupBox2.Location = new System.Drawing.Point(4, 24);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(512, 188);
			this.groupBox2.TabIndex = 15;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Existing Results for Selected Tests";
			// 
			// ExistingResults
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(518, 247);
			this.Controls.Add(this.btnContinue);
			this.Controls.Add(this.btnCancelTest);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ExistingResults";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Existing Results for Selected Tests";
			this.Load += new System.EventHandler(this.ExistingResults_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void label1_Click(object sender, System.EventArgs e) {
		
		}

		private void mUpdateControls() {
			// Unchecking Run Again disables Continue and both choices, leaving Cancel as the only
			// way out.
			btnContinue.Enabled = radioReplaceExisting.Enabled = radioAppend.Enabled = chkRunTestsAgain.Checked;
		}

		/// <summary>
		/// SetResultsList must be called before the form loads, or the lists are null and building
		/// the rows throws.
		/// </summary>
		private void ExistingResults_Load(object sender, System.EventArgs e) {
			// Keeps the dialog above other windows while the run waits on the user's answer.
			TopMost = true;
			mUpdateResultsList();
			// The designer creates both radio buttons disabled and the Run Again box checked and
			// hidden, so this call is what enables them at load.
			mUpdateControls();

			// Bounds are relative to the form because the button sits directly on it, so the
			// form's PointToScreen is the right conversion; bounds (440, 220, 75, 23) put the
			// cursor at (477, 231).
			Rectangle pos = btnContinue.Bounds;
			Point centerOfButton = PointToScreen(new Point((pos.Left+pos.Right)/2,(pos.Top+pos.Bottom)/2));
			Cursor.Position = centerOfButton;

		}

		private void mAddToolTips() {
			ContextHelpMgr.I.RegisterControlToolTip(this, out mToolTip);
			// One hint object serves both radio buttons, so both report the same remote property.
			RemoteHint hint = RemoteHintFactory.MakeSimpleSingleProperty(ContextHelpMgr.I.RemoteAteType,"ExistingResultsAction", "action");
			ContextHelpMgr.I.SetControlContextHelp(this, radioReplaceExisting, "Replace existing results for the tests listed above with the new run.", hint);
			ContextHelpMgr.I.SetControlContextHelp(this, radioAppend, "Append existing results for the tests listed above with the new run.", hint);
			ContextHelpMgr.I.SetControlToolTipText(this, btnCancelTest, "Cancel...don't run.");
			ContextHelpMgr.I.SetControlToolTipText(this, btnContinue, "Start the run.");
	
		}

		private void btnDelete_Click(object sender, System.EventArgs e) {
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnKeep_Click(object sender, System.EventArgs e) {
			this.DialogResult = DialogResult.No;
			this.Close();
		}

		private void mUpdateResultsList() {
			// Arrays are sized from the key lists, so every key must resolve to a reported test.
			ListViewItem [] items  = new ListViewItem[this.mResultsList.Count];
			ListViewItem [] pitems = new ListViewItem[this.mPrereqResultsList.Count];
			
			// Indexes the array in key order, so row order matches the order of mResultsList.
			int index = 0;
			foreach(int rt_key in mResultsList)	{
				ReportedTest rt = this.mComplianceReporter.GetReportedTest(rt_key);
				// Only the first entry shows because the list has a single column.
				string [] names = {
					rt.TestDescription.TestName,
					rt.TestDescription.ShortTestDescriptor,
					rt.TrialSummary.SummaryActualValue};
				// A passing summary picks the PASS image and anything else picks FAIL, indexing
				// the image list handed to the constructor.
				int nImageIndex = TestImages.GetTestStateImage(rt.TrialSummary.Pass ? Test.TestState.PASS : Test.TestState.FAIL);
				ListViewItem item = new ListViewItem(names, nImageIndex);
				item.UseItemStyleForSubItems = true;
				// The list has CheckBoxes left off, so no box is drawn; Checked only records the
				// pass state on the row.
				item.Checked = rt.TrialSummary.Pass;
				item.ImageIndex = nImageIndex;
				// The row carries its ReportedTest, so code holding a row can reach the full
				// result without the key.
				item.Tag = rt;
				items[index] = item;
				index++;
			}

			// Reset so the prerequisite array is filled from slot 0 in the order of
			// mPrereqResultsList.
			index = 0;
			foreach(int rt_key in mPrereqResultsList) {
				ReportedTest rt = this.mComplianceReporter.GetReportedTest(rt_key);
                // Requires a stored trial result with at least one compliance item; its first item
                // gives the value and the pass state.
                ReportedTestTrialComplianceItem crt = rt.ReportedTestTrials.GetExtremeStoredTrialResult().ReportedTestTrialComplianceItems[0];

			    string [] pnames = {
									   rt.TestDescription.TestName,
									   rt.TestDescription.ShortTestDescriptor,
									   crt.ActualValue};
				int nImageIndex = TestImages.GetTestStateImage(crt.Passed ? Test.TestState.PASS : Test.TestState.FAIL);
				ListViewItem pitem = new ListViewItem(pnames, nImageIndex);
				pitem.UseItemStyleForSubItems = true;
				pitem.Checked = crt.Passed;
				pitem.ImageIndex = nImageIndex;
				pitem.Tag = rt;
				pitems[index] = pitem;
				index++;
			}

			// Clearing first means a second load replaces the rows instead of adding them again.
			if(lstExistingResults != null && lstExistingResults.Items != null) {
				lstExistingResults.Items.Clear();
				if(items.Length > 0)
					lstExistingResults.Items.AddRange(items);
			}
			lstExistingResults.FullRowSelect = true;
			if(lstExistingResultsPrereqs != null && lstExistingResultsPrereqs.Items != null) {
				lstExistingResultsPrereqs.Items.Clear();
				if(pitems.Length > 0)
					lstExistingResultsPrereqs.Items.AddRange(pitems);
			}
			lstExistingResultsPrereqs.FullRowSelect = true;
			// Forces an immediate repaint of the tests list only; the prerequisite list repaints
			// in the normal way.
			lstExistingResults.Update();		
		}

		/// <summary>
		/// Setting Cancel closes the modal dialog and leaves RunAgain and Overwrite as they were.
		/// </summary>
		private void btnCancelTest_Click(object sender, System.EventArgs e) {
			this.DialogResult = DialogResult.Cancel;
		}

		private void btnContinue_Click(object sender, System.EventArgs e) {
			// The check box is hidden and starts checked, so this reads true unless code unchecks
			// it.
			this.RunAgain = this.chkRunTestsAgain.Checked;

			// Overwrite is true only when Replace is picked; Append is the default. The
			// prerequisite controls are not read.
			this.Overwrite = this.radioReplaceExisting.Checked;
			// Setting DialogResult closes the modal dialog, so no Close call is needed.
			this.DialogResult = DialogResult.OK;
		}

		private void chkRunTestsAgain_CheckedChanged(object sender, System.EventArgs e) {
			this.mUpdateControls();
		}


	}	// end of ExistingResults

	public class DebugSteps : System.Windows.Forms.Form {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnSingleStep;
		private System.Windows.Forms.Button btnContinue;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.TextBox txtLastStep;
		private System.Windows.Forms.TextBox txtNextStep;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnContinueThisTest;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblExecutionTime;
		/// <summary>
		/// Holds the step given to the previous SetNextStep call; it is null until the first call.
		/// </summary>
		private TestStepLib.Steps.TestStep	mLastStep;
		private TestStepLib.Steps.TestStep	mNextStep;
		/// <summary>
		/// Shared by all instances and set only by StepSingle. Before any single step it holds
		/// DateTime's default, so the first elapsed time shown is very large.
		/// </summary>
		private static DateTime sLastTime; 
		/// <summary>
		/// Receives the break flag from Stop, Continue and single stepping.
		/// </summary>
		private XMLWizardPage				mPage;
		private System.Windows.Forms.ListView lvWatch;
		/// <summary>
		/// Static, so the snapshot outlives this dialog and new instances colour rows against what
		/// an earlier one last showed.
		/// </summary>
		private static WatchItem[]			mLastWatches;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colValue;

		/// <summary>
		/// Snapshot entry for one watch row, holding the name and value text as shown in the list.
		/// </summary>
		public class WatchItem {
			public string	Name;
			public string	Value;
		}

		public DebugSteps(XMLWizardPage pg) {
			this.mPage = pg;
			InitializeComponent();
			// The watch list is filled at construction, so opening a new dialog both compares
			// against the shared snapshot and replaces it.
			this.DisplayVariables();
		}

		public void SetNextStep(TestStepLib.Steps.TestStep s) {
			// Time since the last single step. With the "#####.0" format, 12.34 s shows as "12.3"
			// and 0.04 s as ".0".
			TimeSpan timediff = DateTime.Now.Subtract(sLastTime);
			this.lblExecutionTime.Text = timediff.TotalSeconds.ToString("#####.0");
			this.mNextStep = s;

			// A null step leaves its box showing the old text. Because mLastStep then becomes
			// null, the next call also leaves the Last Step box unchanged.
			if(this.mLastStep != null)
				this.txtLastStep.Text = this.mLastStep.ToString();
			if(this.mNextStep != null) 
				this.txtNextStep.Text = this.mNextStep.ToString();
			
			// Updated after the text boxes are filled, so the Last Step box shows the step passed
			// on the previous call.
			this.mLastStep = s;
		}
	
		private void DisplayVariables()
		{
			// Cleared first so each refresh rebuilds the rows rather than appending to them.
			this.lvWatch.Items.Clear();

			int LastVar, FirstVar, I;
			LastVar = Settings.GetInstance().GetSettings().GetUpperBound(0);
			FirstVar =  Settings.GetInstance().GetSettings().GetLowerBound(0); 
			for(I= FirstVar; I<= LastVar; I++){
				string name;
				Setting aSetting = (Setting)Settings.GetInstance().GetSettings().GetValue(I);
				// Only settings prefixed "_cfg_" are watched, shown without the five-character
				// prefix, so "_cfg_Rate" appears as "Rate".
				if (aSetting.Name.StartsWith("_cfg_", StringComparison.Ordinal)) {
					name = aSetting.Name.Substring(5,aSetting.Name.Length-5);
					AddWatchItem(name, aSetting.Value);
				}
			}

			// Symbols are added after the settings, so configuration rows always come first in the
			// list.
			LastVar = Evaluator.SymbolTable.AllSymbols.GetUpperBound(0);
			FirstVar = Evaluator.SymbolTable.AllSymbols.GetLowerBound(0);
			for(I = FirstVar; I <= LastVar; I++)
			{
				// Every symbol must be a DoubleVal, or this cast throws InvalidCastException.
				MathExpr.SymbolTable.DoubleVal aVar = Evaluator.SymbolTable.AllSymbols[I];
				// Values are compared as text, so a change only in formatting would also colour
				// the row red.
				this.AddWatchItem(aVar.Name, Convert.ToString(aVar.Value));
			}

			// record the current items for comparison next time:
			if(lvWatch.Items.Count > 0)
			{
				// The snapshot is only replaced when rows exist; an empty list keeps the previous
				// snapshot.
				mLastWatches = new WatchItem[lvWatch.Items.Count];
				// The snapshot copies the displayed text, so the next comparison uses exactly what
				// the user saw.
				for(I = 0; I < lvWatch.Items.Count; I++)
				{
					ListViewItem item = lvWatch.Items[I];
					mLastWatches[I] = new WatchItem();
					mLastWatches[I].Name = item.Text;
					// Sub-item 1 is always present because AddWatchItem gives every row exactly
					// two texts.
					mLastWatches[I].Value = item.SubItems[1].Text;
				}
			}

		}

		/// <summary>
		/// Colours are decided against the old snapshot, which DisplayVariables replaces only after
		/// all rows are added.
		/// </summary>
		private void AddWatchItem(string Name, string Val)
		{
			string [] subitems = new string[2];
			ListViewItem lvItem;
			subitems[0] = Name;
			subitems[1] = Val;
			lvItem = new ListViewItem(subitems);
			
			// determine if item is new or has changed:
			lvItem.ForeColor = System.Drawing.Color.Black;
			// Green means the name is absent from the snapshot (every row is green when there is
			// no snapshot yet), red means the name exists with different value text, black means
			// unchanged.
			if(this.IsWatchItemNew(Name))
				lvItem.ForeColor = Color.Green;
			else if(this.IsWatchItemChanged(Name, Val))
				lvItem.ForeColor = Color.Red;
			
			lvWatch.Items.Add(lvItem);
		}

		/// <summary>
		/// A linear search by exact name; the == comparison is ordinal and case-sensitive, so
		/// "rate" does not match "Rate".
		/// </summary>
		private bool IsWatchItemNew(string Name)
		{
			if(DebugSteps.mLastWatches == null)
				return true;
			for(int I = DebugSteps.mLastWatches.GetLowerBound(0); I <= DebugSteps.mLastWatches.GetUpperBound(0); I++ )
			{
				if(DebugSteps.mLastWatches[I].Name == Name)
					return false;
			}
			return true;
		}

		/// <summary>
		/// True when any snapshot entry has the same name and different text. With a snapshot of
		/// Rate=1, a new Rate=2 returns true and the row turns red; a name missing from the
		/// snapshot returns false.
		/// </summary>
		private bool IsWatchItemChanged(string Name, string Val)
		{
			if(DebugSteps.mLastWatches == null)
				return false;			// no past items, so definately not changed
			for(int I = DebugSteps.mLastWatches.GetLowerBound(0); I <= DebugSteps.mLastWatches.GetUpperBound(0); I++ )
			{
				if(DebugSteps.mLastWatches[I].Name == Name && DebugSteps.mLastWatches[I].Value != Val)
					return true;
			}
			return false;
		}

		private void StepSingle() {
			// The timestamp is taken before the break is requested, so the time shown by the next
			// SetNextStep covers the step that runs.
			DebugSteps.sLastTime = DateTime.Now;
			// Stop sets the same flag. Stepping differs only by resetting the timer and refreshing
			// the watch rows.
			mPage.SetDebugBreak(true);
			this.Hide();
			// Refreshing after the step rebuilds the watch rows and takes a new snapshot, so the
			// following refresh colours changes relative to this point.
			this.DisplayVariables();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DebugSteps));
			this.btnSingleStep = new System.Windows.Forms.Button();
			this.btnContinue = new System.Windows.Forms.Button();
			this.btnStop = new System.Windows.Forms.Button();
			this.txtLastStep = new System.Windows.Forms.TextBox();
			this.txtNextStep = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btnContinueThisTest = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.lblExecutionTime = new System.Windows.Forms.Label();
			this.lvWatch = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colValue = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// btnSingleStep
			// 
			this.btnSingleStep.Location = new System.Drawing.Point(90, 8);
			this.btnSingleStep.Name = "btnSingleStep";
			this.btnSingleStep.Size = new System.Drawing.Size(100, 23);
			this.btnSingleStep.TabIndex = 1;
			this.btnSingleStep.Text = "Single Step (F10)";
			this.btnSingleStep.Click += new System.EventHandler(this.btnSingleStep_Click);
			// 
			// btnContinue
			// 
			this.btnContinue.Location = new System.Drawing.Point(312, 8);
			this.btnContinue.Name = "btnContinue";
			this.btnContinue.TabIndex = 3;
			this.btnContinue.Text = "Continue";
			this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
			// 
			// btnStop
			// 
			this.btnStop.Location = new System.Drawing.Point(8, 8);
			this.btnStop.Name = "btnStop";
			this.btnStop.TabIndex = 0;
			this.btnStop.Text = "Stop";
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// txtLastStep
			// 
			this.txtLastStep.AcceptsReturn = true;
			this.txtLastStep.Location = new System.Drawing.Point(20, 76);
			this.txtLastStep.Multiline = true;
			this.txtLastStep.Name = "txtLastStep";
			this.txtLastStep.Size = new System.Drawing.Size(180, 104);
			this.txtLastStep.TabIndex = 4;
			this.txtLastStep.Text = "txtLastStep";
			// 
			// txtNextStep
			// 
			this.txtNextStep.AcceptsReturn = true;
			this.txtNextStep.Location = new System.Drawing.Point(212, 76);
			this.txtNextStep.Multiline = true;
			this.txtNextStep.Name = "txtNextStep";
			this.txtNextStep.Size = new System.Drawing.Size(180, 104);
			this.txtNextStep.TabIndex = 5;
			this.txtNextStep.Text = "txtLastStep";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 52);
			this.label1.Name = "label1";
			this.label1.TabIndex = 7;
			this.label1.Text = "Last Step";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(212, 52);
			this.label2.Name = "label2";
			this.label2.TabIndex = 8;
			this.label2.Text = "Next Step";
			// 
			// btnContinueThisTest
			// 
			this.btnContinueThisTest.Location = new System.Drawing.Point(197, 8);
			this.btnContinueThisTest.Name = "btnContinueThisTest";
			this.btnContinueThisTest.Size = new System.Drawing.Size(108, 23);
			this.btnContinueThisTest.TabIndex = 2;
			this.btnContinueThisTest.Text = "Run to Next Test";
			this.btnContinueThisTest.Click += new System.EventHandler(this.btnContinueThisTest_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(20, 184);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(88, 20);
			this.label3.TabIndex = 9;
			this.label3.Text = "Execution Time:";
			// 
			// lblExecutionTime
			// 
			this.lblExecutionTime.Location = new System.Drawing.Point(112, 184);
			this.lblExecutionTime.Name = "lblExecutionTime";
			this.lblExecutionTime.Size = new System.Drawing.Size(88, 20);
			this.lblExecutionTime.TabIndex = 10;
			// 
			// lvWatch
			// 
			this.lvWatch.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.colName,
																					  this.colValue});
			this.lvWatch.FullRowSelect = true;
			this.lvWatch.GridLines = true;
			this.lvWatch.Location = new System.Drawing.Point(16, 212);
			this.lvWatch.Name = "lvWatch";
			this.lvWatch.Size = new System.Drawing.Size(372, 168);
			this.lvWatch.TabIndex = 6;
			this.lvWatch.View = System.Windows.Forms.View.Details;
			this.lvWatch.SizeChanged += new System.EventHandler(this.lvWatch_OnSizeChanged);
			// 
			// colName
			// 
			this.colName.Text = "Name";
			this.colName.Width = 153;
			// 
			// colValue
			// 
			this.colValue.Text = "Value";
			this.colValue.Width = 213;
			// 
			// DebugSteps
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(400, 385);
			this.Controls.Add(this.lvWatch);
			this.Controls.Add(this.lblExecutionTime);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btnContinueThisTest);
			this.Controls.Add(this.txtNextStep);
			this.Controls.Add(this.txtLastStep);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.btnContinue);
			this.Controls.Add(this.btnSingleStep);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DebugSteps";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "DebugSteps";
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnDebugKeyPressed);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnKeyUp);
			this.ResumeLayout(false);

		}
		#endregion

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void btnStop_Click(object sender, System.EventArgs e) {
			// Breaks like a single step but neither resets the timer nor refreshes the watches, so
			// the snapshot stays as it was.
			mPage.SetDebugBreak(true);
			this.Hide();
		}

		private void btnSingleStep_Click(object sender, System.EventArgs e) {
			this.StepSingle();
		}

		private void btnContinue_Click(object sender, System.EventArgs e) {
			// Clearing the break lets the page run on without stopping at the next step.
			mPage.SetDebugBreak(false);
			this.Hide();
		}

		private void btnContinueThisTest_Click(object sender, System.EventArgs e) {
			// Abort tells the caller to run to the next test; Stop and Continue leave DialogResult
			// unchanged and only set the break flag.
			this.DialogResult = DialogResult.Abort;
			this.Hide();
		}

		private void OnKeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
			// Handled on key up, so holding F10 down steps once per release, not once per repeat.
			if(e.KeyCode == System.Windows.Forms.Keys.F10)
				StepSingle();
		}

		private void OnDebugKeyPressed(object sender, System.Windows.Forms.KeyPressEventArgs e) {
			// Only uppercase 'A' matches; a lowercase 'a' does nothing.
			if(e.KeyChar == 'A')
				StepSingle();
		}

		private void lvWatch_OnSizeChanged(object sender, System.EventArgs e) {
			int defaultWidth = 100;
			// The name column is fixed at 100 and the value column takes the rest, so a client
			// width of 368 gives the value 268.
			lvWatch.Columns[0].Width = defaultWidth;
			lvWatch.Columns[1].Width = lvWatch.ClientRectangle.Width - defaultWidth;
		}

	}	// end of DebugSteps
}
