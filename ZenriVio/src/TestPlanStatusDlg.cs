/*
 * Shows a status text in a read-only, scrollable, unwrapped box that grows with the window; its
 * one Close button also answers Enter and Escape.
 */
using System;
using System.Windows.Forms;

namespace ZenriVio
{
	/// <summary>
	/// Shows the test plans' permutation status text.
	/// </summary>
	public class TestPlanStatusDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtStatus;
		private System.Windows.Forms.Button btnClose;
		private System.ComponentModel.Container components = null;

		public TestPlanStatusDlg(string status)
		{
			InitializeComponent();
			txtStatus.Text = status;
			// Puts the caret at the start of the text with nothing selected.
			txtStatus.Select(0, 0);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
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
			this.txtStatus = new System.Windows.Forms.TextBox();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtStatus
			// 
			this.txtStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtStatus.Location = new System.Drawing.Point(12, 12);
			this.txtStatus.Multiline = true;
			this.txtStatus.Name = "txtStatus";
			this.txtStatus.ReadOnly = true;
			this.txtStatus.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtStatus.Size = new System.Drawing.Size(468, 300);
			this.txtStatus.TabIndex = 0;
			this.txtStatus.WordWrap = false;
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnClose.Location = new System.Drawing.Point(405, 322);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			// 
			// TestPlanStatusDlg
			// 
			this.AcceptButton = this.btnClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(492, 355);
			this.Controls.Add(this.txtStatus);
			this.Controls.Add(this.btnClose);
			this.MinimizeBox = false;
			this.Name = "TestPlanStatusDlg";
			this.ShowInTaskbar = false;
			this.Text = "Test Plan Status";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
