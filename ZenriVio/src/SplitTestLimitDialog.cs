/*
 * Callers fill the dialog through TestInfo and the two InitialSummary properties before showing
 * it, then read the three Result lists after an OK result. TestInfo rebuilds the checkbox list and
 * tags each row with its entry. btnOK_Click walks the rows in list order and rejects a split that
 * leaves nothing unchecked or gives the kept group no name. It then refills the Result lists so
 * that the kept limit, if there is one, comes first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AgtAppUtilClass;

namespace ZenriVio
{
	/// <summary>
	/// Splits a multi-test limit. The checked tests stay together in one limit under the summary
	/// name and description; every unchecked test becomes a limit of its own, named and described
	/// like its test. The results are parallel lists, one entry per new limit, with the test IDs
	/// of each as comma-separated text.
	/// </summary>
	public class SplitTestLimitDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInstructions;
		private System.Windows.Forms.ListView lstTests;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colId;
		private System.Windows.Forms.ColumnHeader colDescription;
		private System.Windows.Forms.Label lblSummaryName;
		private System.Windows.Forms.TextBox txtSummaryName;
		private System.Windows.Forms.Label lblSummaryDescription;
		private System.Windows.Forms.TextBox txtSummaryDescription;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;

		private List<TestNameIdDescr> mTestInfo = new List<TestNameIdDescr>();

		public SplitTestLimitDialog()
		{
			InitializeComponent();
			// The lists are created up front, so readers get empty lists rather than null after
			// Cancel or before OK.
			ResultNames = new List<string>();
			ResultDescriptions = new List<string>();
			ResultTestIDs = new List<string>();
		}

		public string InitialSummaryName
		{
			get { return txtSummaryName.Text; }
			set { txtSummaryName.Text = value; }
		}

		public string InitialSummaryDescription
		{
			get { return txtSummaryDescription.Text; }
			set { txtSummaryDescription.Text = value; }
		}

		public List<TestNameIdDescr> TestInfo
		{
			get { return mTestInfo; }
			set
			{
				// Keeps the caller's list by reference. New rows start unchecked, so by default
				// every test would be split off.
				mTestInfo = value;
				lstTests.Items.Clear();
				foreach (TestNameIdDescr tni in mTestInfo)
				{
					ListViewItem item = new ListViewItem(new string[] { tni.Name, tni.Id.ToString(), tni.Description });
					// The Tag carries the entry back to btnOK_Click, which builds results from the
					// entry itself rather than from the displayed cell text.
					item.Tag = tni;
					lstTests.Items.Add(item);
				}
			}
		}

		public List<string> ResultNames { get; private set; }
		public List<string> ResultDescriptions { get; private set; }
		public List<string> ResultTestIDs { get; private set; }

		private void btnOK_Click(object sender, EventArgs e)
		{
			List<string> keptIds = new List<string>();
			List<TestNameIdDescr> separate = new List<TestNameIdDescr>();
			foreach (ListViewItem item in lstTests.Items)
			{
				TestNameIdDescr tni = (TestNameIdDescr)item.Tag;
				if (item.Checked)
				{
					keptIds.Add(tni.Id.ToString());
				}
				else
				{
					separate.Add(tni);
				}
			}
			// With every test checked, nothing would be split off, so the user is asked to uncheck
			// at least one.
			if (separate.Count == 0)
			{
				UserMsg.Tell("Uncheck at least one test to split it off.", UserMsg.EMsgType.Error);
				return;
			}
			// A name is required only when some test stays in the shared limit. With all tests
			// unchecked, the summary boxes are ignored.
			if (keptIds.Count > 0 && txtSummaryName.Text.Trim().Length == 0)
			{
				UserMsg.Tell("Please enter a name for the limit of the checked tests.", UserMsg.EMsgType.Error);
				return;
			}

			// Validation returns before this point, so a rejected OK leaves any earlier results
			// untouched. Clearing all three lists together keeps them parallel.
			ResultNames.Clear();
			ResultDescriptions.Clear();
			ResultTestIDs.Clear();
			// Example: tests 3, 5 and 8 with 3 and 8 checked give ResultNames [summary name, name
			// of 5] and ResultTestIDs ["3,8", "5"].
			if (keptIds.Count > 0)
			{
				ResultNames.Add(txtSummaryName.Text.Trim());
				ResultDescriptions.Add(txtSummaryDescription.Text.Trim());
				ResultTestIDs.Add(string.Join(",", keptIds.ToArray()));
			}
			foreach (TestNameIdDescr tni in separate)
			{
				ResultNames.Add(tni.Name);
				ResultDescriptions.Add(tni.Description);
				ResultTestIDs.Add(tni.Id.ToString());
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
			this.lblInstructions = new System.Windows.Forms.Label();
			this.lstTests = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colId = new System.Windows.Forms.ColumnHeader();
			this.colDescription = new System.Windows.Forms.ColumnHeader();
			this.lblSummaryName = new System.Windows.Forms.Label();
			this.txtSummaryName = new System.Windows.Forms.TextBox();
			this.lblSummaryDescription = new System.Windows.Forms.Label();
			this.txtSummaryDescription = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblInstructions
			// 
			this.lblInstructions.Location = new System.Drawing.Point(12, 9);
			this.lblInstructions.Name = "lblInstructions";
			this.lblInstructions.Size = new System.Drawing.Size(468, 30);
			this.lblInstructions.Text = "Checked tests keep one shared limit. Each unchecked test gets a limit of its own.";
			// 
			// lstTests
			// 
			this.lstTests.CheckBoxes = true;
			this.lstTests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colName, this.colId, this.colDescription });
			this.lstTests.FullRowSelect = true;
			this.lstTests.Location = new System.Drawing.Point(12, 42);
			this.lstTests.Name = "lstTests";
			this.lstTests.Size = new System.Drawing.Size(468, 160);
			this.lstTests.TabIndex = 0;
			this.lstTests.View = System.Windows.Forms.View.Details;
			this.colName.Text = "Test";
			this.colName.Width = 200;
			this.colId.Text = "ID";
			this.colId.Width = 60;
			this.colDescription.Text = "Description";
			this.colDescription.Width = 200;
			// 
			// lblSummaryName
			// 
			this.lblSummaryName.Location = new System.Drawing.Point(12, 212);
			this.lblSummaryName.Name = "lblSummaryName";
			this.lblSummaryName.Size = new System.Drawing.Size(120, 20);
			this.lblSummaryName.Text = "Shared limit name:";
			// 
			// txtSummaryName
			// 
			this.txtSummaryName.Location = new System.Drawing.Point(140, 210);
			this.txtSummaryName.Name = "txtSummaryName";
			this.txtSummaryName.Size = new System.Drawing.Size(340, 20);
			this.txtSummaryName.TabIndex = 1;
			// 
			// lblSummaryDescription
			// 
			this.lblSummaryDescription.Location = new System.Drawing.Point(12, 240);
			this.lblSummaryDescription.Name = "lblSummaryDescription";
			this.lblSummaryDescription.Size = new System.Drawing.Size(120, 20);
			this.lblSummaryDescription.Text = "Description:";
			// 
			// txtSummaryDescription
			// 
			this.txtSummaryDescription.Location = new System.Drawing.Point(140, 238);
			this.txtSummaryDescription.Name = "txtSummaryDescription";
			this.txtSummaryDescription.Size = new System.Drawing.Size(340, 20);
			this.txtSummaryDescription.TabIndex = 2;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(324, 272);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(405, 272);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// SplitTestLimitDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(492, 307);
			this.Controls.Add(this.lblInstructions);
			this.Controls.Add(this.lstTests);
			this.Controls.Add(this.lblSummaryName);
			this.Controls.Add(this.txtSummaryName);
			this.Controls.Add(this.lblSummaryDescription);
			this.Controls.Add(this.txtSummaryDescription);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplitTestLimitDialog";
			this.ShowInTaskbar = false;
			this.Text = "Split Test Limit";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
