/*
 * Lets the user pick one test limit from a list and enter a name and description for the combined
 * limit. The caller sets TestLimits before showing the dialog and, after OK, reads BaseTestLimit,
 * NewTestLimitName and NewTestLimitDescription. OK closes the dialog only once a limit is selected
 * and the name is not blank.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AgtAppUtilClass;
using TestStepLib.Objects;

namespace ZenriVio
{
	/// <summary>
	/// Combines test limits into one: the user picks the limit whose limits the combined one
	/// takes, and gives it a name and a description.
	/// </summary>
	public class CombineTestLimitsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblBase;
		private System.Windows.Forms.ListBox lstTestLimits;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;

		private List<TestLimit> mTestLimits = new List<TestLimit>();

		public CombineTestLimitsDialog()
		{
			InitializeComponent();
		}

		public List<TestLimit> TestLimits
		{
			get { return mTestLimits; }
			set
			{
				// The list box shows only names, in list order, so a selected index is also an
				// index into mTestLimits.
				mTestLimits = value;
				lstTestLimits.Items.Clear();
				foreach (TestLimit limit in mTestLimits)
				{
					lstTestLimits.Items.Add(limit.Name);
				}
				// When there are limits, the first one is preselected and its name and description
				// fill the boxes as defaults; with none, the boxes keep their text.
				if (mTestLimits.Count > 0)
				{
					lstTestLimits.SelectedIndex = 0;
					txtName.Text = mTestLimits[0].Name;
					txtDescription.Text = mTestLimits[0].Description;
				}
			}
		}

		public TestLimit BaseTestLimit
		{
			get { return lstTestLimits.SelectedIndex < 0 ? null : mTestLimits[lstTestLimits.SelectedIndex]; }
		}

		public string NewTestLimitName
		{
			// The text is trimmed, so a name of only spaces counts as empty and OK rejects it.
			get { return txtName.Text.Trim(); }
		}

		public string NewTestLimitDescription
		{
			get { return txtDescription.Text.Trim(); }
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (BaseTestLimit == null)
			{
				UserMsg.Tell("Please select the limit whose limits the combined limit takes.", UserMsg.EMsgType.Error);
				return;
			}
			if (NewTestLimitName.Length == 0)
			{
				UserMsg.Tell("Please enter a name for the combined limit.", UserMsg.EMsgType.Error);
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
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
			this.lblBase = new System.Windows.Forms.Label();
			this.lstTestLimits = new System.Windows.Forms.ListBox();
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblBase
			// 
			this.lblBase.Location = new System.Drawing.Point(12, 9);
			this.lblBase.Name = "lblBase";
			this.lblBase.Size = new System.Drawing.Size(400, 20);
			this.lblBase.Text = "Take the limits of:";
			// 
			// lstTestLimits
			// 
			this.lstTestLimits.Location = new System.Drawing.Point(12, 32);
			this.lstTestLimits.Name = "lstTestLimits";
			this.lstTestLimits.Size = new System.Drawing.Size(400, 108);
			this.lstTestLimits.TabIndex = 0;
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(12, 152);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(80, 20);
			this.lblName.Text = "Name:";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(96, 150);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(316, 20);
			this.txtName.TabIndex = 1;
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(12, 180);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(80, 20);
			this.lblDescription.Text = "Description:";
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(96, 178);
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.Size = new System.Drawing.Size(316, 20);
			this.txtDescription.TabIndex = 2;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(256, 212);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(337, 212);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// CombineTestLimitsDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(424, 247);
			this.Controls.Add(this.lblBase);
			this.Controls.Add(this.lstTestLimits);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CombineTestLimitsDialog";
			this.ShowInTaskbar = false;
			this.Text = "Combine Test Limits";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
