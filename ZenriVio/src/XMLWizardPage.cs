using System;
using System.Windows.Forms;
using TestStepLib;
using TestStepLib.Steps;

namespace ZenriVio
{
	/// <summary>
	/// The window of a running test: the test's name, the running step's status and
	/// instructions, and a Stop button. Before each step it breaks into the DebugSteps dialog when
	/// a break is set (by that dialog) or AppDebug.SingleStep is on; "Run to Next Test" there
	/// stops breaking until the next test.
	/// </summary>
	public class XMLWizardPage : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTestName;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.TextBox txtStatus;
		private System.Windows.Forms.Button btnStop;
		private System.ComponentModel.Container components = null;

		private bool mDebugBreak;
		private bool mSkipBreaksThisTest;
		private DebugSteps mDebugSteps;

		/// <summary>
		/// Raised when the user presses Stop.
		/// </summary>
		public event EventHandler StopRequested;

		public XMLWizardPage()
		{
			InitializeComponent();
		}

		public void SetDebugBreak(bool debugBreak)
		{
			mDebugBreak = debugBreak;
		}

		/// <summary>
		/// A new test starts: shows its name and ends a "run to next test".
		/// </summary>
		public void StartTest(Test test)
		{
			mSkipBreaksThisTest = false;
			lblTestName.Text = test.Header.Name;
			lblTitle.Text = string.Empty;
			txtStatus.Text = string.Empty;
			mRefresh();
		}

		/// <summary>
		/// Called before a step runs; with a break set, waits in the debug dialog.
		/// </summary>
		public void BeforeStep(TestStep step)
		{
			if ((!mDebugBreak && !AppDebug.SingleStep) || mSkipBreaksThisTest)
			{
				return;
			}
			if (mDebugSteps == null || mDebugSteps.IsDisposed)
			{
				mDebugSteps = new DebugSteps(this);
			}
			mDebugSteps.SetNextStep(step);
			mDebugSteps.DialogResult = DialogResult.None;
			if (mDebugSteps.ShowDialog(Visible ? this : null) == DialogResult.Abort)
			{
				mSkipBreaksThisTest = true;
			}
		}

		public void Test_StatusChanged(object sender, TestStep.StatusEventArgs e)
		{
			lblTitle.Text = e.title;
			txtStatus.Text = e.status + (string.IsNullOrEmpty(e.instructions) ? string.Empty : Environment.NewLine + e.instructions);
			mRefresh();
		}

		private void mRefresh()
		{
			if (Visible)
			{
				Update();
				Application.DoEvents();
			}
		}

		private void btnStop_Click(object sender, EventArgs e)
		{
			if (StopRequested != null)
			{
				StopRequested(this, EventArgs.Empty);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (mDebugSteps != null)
				{
					mDebugSteps.Dispose();
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblTestName = new System.Windows.Forms.Label();
			this.lblTitle = new System.Windows.Forms.Label();
			this.txtStatus = new System.Windows.Forms.TextBox();
			this.btnStop = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblTestName
			// 
			this.lblTestName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
			this.lblTestName.Location = new System.Drawing.Point(12, 9);
			this.lblTestName.Name = "lblTestName";
			this.lblTestName.Size = new System.Drawing.Size(440, 22);
			// 
			// lblTitle
			// 
			this.lblTitle.Location = new System.Drawing.Point(12, 36);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(440, 20);
			// 
			// txtStatus
			// 
			this.txtStatus.Location = new System.Drawing.Point(12, 60);
			this.txtStatus.Multiline = true;
			this.txtStatus.Name = "txtStatus";
			this.txtStatus.ReadOnly = true;
			this.txtStatus.Size = new System.Drawing.Size(440, 80);
			this.txtStatus.TabIndex = 1;
			// 
			// btnStop
			// 
			this.btnStop.Location = new System.Drawing.Point(377, 150);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(75, 23);
			this.btnStop.TabIndex = 0;
			this.btnStop.Text = "&Stop";
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// XMLWizardPage
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(464, 185);
			this.ControlBox = false;
			this.Controls.Add(this.lblTestName);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.txtStatus);
			this.Controls.Add(this.btnStop);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "XMLWizardPage";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Running Tests";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
