/*
 * Collects the options for running one test repeatedly: forever or a set number of trials, stop on
 * failure, re-run prereqs, and inhibit screen capture. The caller builds it with a Test, shows it,
 * then reads the public fields after it closes. The test name is shown on Load through UpdateUI.
 */
namespace ZenriVio
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using TestStepLib;

	public class frmRunUntil : System.Windows.Forms.Form
	{
		#region Class Members

		private System.Windows.Forms.Label lblTestName;
		private System.Windows.Forms.NumericUpDown ctrlNTrials;
		private System.Windows.Forms.RadioButton radioForever;
		private System.Windows.Forms.RadioButton radioNTimes;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.CheckBox chkStopOnFailure;
		private System.Windows.Forms.CheckBox chkRerunPrereqs;
		private System.Windows.Forms.CheckBox chkInhibitScreenCapture;


		// Parent TestStep
		private TestStepLib.Test mTest;

		/// <summary>
		/// Stays false unless OK is clicked, so callers should check it before trusting the fields
		/// below.
		/// </summary>
		public bool OK;
		public bool RunForever;				// True if running infinitely
		/// <summary>
		/// Starts at 10, matching the spinner's initial value, and is overwritten only when OK is
		/// clicked.
		/// </summary>
		public int  nTrials = 10;			// # of times to run a test
		public bool StopOnFailure;			// True to stop on every failure
		public bool RerunPrereqs;			// True to re-run prereqs each iteration
		public bool InhibitScreenCapture;	// True to not capture screen each failure

		#endregion

		#region Constructors

		public frmRunUntil(TestStepLib.Test test)
		{
			// Windows Forms Designer support
			InitializeComponent();

			mTest = test;
		}

		public void SetTest( TestStepLib.Test test)
		{
			mTest = test;
			UpdateUI();
		}

		/// <summary>
		/// Assumes mTest is non-null, since Header.Name is read directly.
		/// </summary>
		public void UpdateUI( )
		{
			lblTestName.Text = mTest.Header.Name;
		}

		#endregion

		private void frmRunUntil_Load(object sender, System.EventArgs e)
		{
			UpdateUI();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			OK = true;
			// No Minimum or Maximum is set, so NumericUpDown keeps its default range of 0 to 100
			// with no decimals, and the cast loses nothing.
			nTrials = (int) ctrlNTrials.Value;
			StopOnFailure = chkStopOnFailure.Checked;
			RunForever = radioForever.Checked;
			Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Unlike the fields set in btnOK_Click, this field and InhibitScreenCapture follow the
		/// checkbox on every toggle, so they keep the last state even after Cancel.
		/// </summary>
		private void chkRerunPrereqs_CheckedChanged(object sender, System.EventArgs e)
		{
			RerunPrereqs = chkRerunPrereqs.Checked;
		}

		private void chkInhibitScreenCapture_CheckedChanged(object sender, System.EventArgs e)
		{
			InhibitScreenCapture = chkInhibitScreenCapture.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			if ( disposing )
			{
				if ( components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}



		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.AutoScaleMode = AutoScaleMode.Font;
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmRunUntil));
			this.lblTestName = new System.Windows.Forms.Label();
			this.ctrlNTrials = new System.Windows.Forms.NumericUpDown();
			this.radioForever = new System.Windows.Forms.RadioButton();
			this.radioNTimes = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.chkStopOnFailure = new System.Windows.Forms.CheckBox();
			this.chkRerunPrereqs = new System.Windows.Forms.CheckBox();
			this.chkInhibitScreenCapture = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.ctrlNTrials)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblTestName
			// 
			this.lblTestName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblTestName.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblTestName.Location = new System.Drawing.Point(0, 0);
			this.lblTestName.Name = "lblTestName";
			this.lblTestName.Size = new System.Drawing.Size(183, 43);
			this.lblTestName.TabIndex = 0;
			this.lblTestName.Text = "Test: ";
			this.lblTestName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ctrlNTrials
			// 
			this.ctrlNTrials.Location = new System.Drawing.Point(25, 63);
			this.ctrlNTrials.Name = "ctrlNTrials";
			this.ctrlNTrials.Size = new System.Drawing.Size(90, 20);
			this.ctrlNTrials.TabIndex = 1;
			this.ctrlNTrials.Value = new decimal(new int[] {
															   10,
															   0,
															   0,
															   0});
			// 
			// radioForever
			// 
			this.radioForever.Location = new System.Drawing.Point(10, 16);
			this.radioForever.Name = "radioForever";
			this.radioForever.Size = new System.Drawing.Size(104, 19);
			this.radioForever.TabIndex = 2;
			this.radioForever.Text = "Forever";
			// 
			// radioNTimes
			// 
			this.radioNTimes.Location = new System.Drawing.Point(10, 37);
			this.radioNTimes.Name = "radioNTimes";
			this.radioNTimes.Size = new System.Drawing.Size(104, 20);
			this.radioNTimes.TabIndex = 3;
			this.radioNTimes.Text = "# of Trials";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioNTimes);
			this.groupBox1.Controls.Add(this.radioForever);
			this.groupBox1.Controls.Add(this.ctrlNTrials);
			this.groupBox1.Location = new System.Drawing.Point(7, 49);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(163, 89);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Run Until";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(9, 220);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(97, 220);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// chkStopOnFailure
			// 
			this.chkStopOnFailure.Location = new System.Drawing.Point(16, 140);
			this.chkStopOnFailure.Name = "chkStopOnFailure";
			this.chkStopOnFailure.Size = new System.Drawing.Size(104, 19);
			this.chkStopOnFailure.TabIndex = 7;
			this.chkStopOnFailure.Text = "Stop On Failure";
			// 
			// chkRerunPrereqs
			// 
			this.chkRerunPrereqs.Location = new System.Drawing.Point(16, 163);
			this.chkRerunPrereqs.Name = "chkRerunPrereqs";
			this.chkRerunPrereqs.Size = new System.Drawing.Size(168, 19);
			this.chkRerunPrereqs.TabIndex = 8;
			this.chkRerunPrereqs.Text = "Re-run all prereqs each time";
			this.chkRerunPrereqs.CheckedChanged += new System.EventHandler(this.chkRerunPrereqs_CheckedChanged);
			// 
			// chkInhibitScreenCapture
			// 
			this.chkInhibitScreenCapture.Location = new System.Drawing.Point(16, 188);
			this.chkInhibitScreenCapture.Name = "chkInhibitScreenCapture";
			this.chkInhibitScreenCapture.Size = new System.Drawing.Size(168, 19);
			this.chkInhibitScreenCapture.TabIndex = 9;
			this.chkInhibitScreenCapture.Text = "Inhibit Screen Capture";
			this.chkInhibitScreenCapture.CheckedChanged += new System.EventHandler(this.chkInhibitScreenCapture_CheckedChanged);
			// 
			// frmRunUntil
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(183, 245);
			this.Controls.Add(this.chkInhibitScreenCapture);
			this.Controls.Add(this.chkRerunPrereqs);
			this.Controls.Add(this.chkStopOnFailure);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.lblTestName);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmRunUntil";
			this.Text = "Run Test Until";
			this.Load += new System.EventHandler(this.frmRunUntil_Load);
			((System.ComponentModel.ISupportInitialize)(this.ctrlNTrials)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components;
	}
}
