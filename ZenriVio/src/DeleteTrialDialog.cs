/*
 * Shows raw trial results as rows the user can check for deletion. The caller fills the public
 * fields and RawTrialInfo before showing the dialog. The Load handler builds the columns and rows,
 * the ItemCheck handler enforces the check rules as the user clicks, and OK turns the checked rows
 * into pairs of test ID and zero-based trial number. The handlers share mFilling to tell changes
 * made by code from changes made by the user.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AgtAppUtilClass;
using TestStepLib.Objects;

namespace ZenriVio
{
	/// <summary>
	/// Lists raw trial results (one row each: the common values, then the extra ones) with a
	/// check box per row; the checked rows are the trials to delete. A forced row stays checked,
	/// rows of the prevented tests can't be checked, and unless AllowMultiCheck is set only one
	/// row is checked at a time.
	/// </summary>
	public class DeleteTrialDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInstructions;
		private System.Windows.Forms.ListView lstTrials;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;

		private List<CoreResultInfo> mRawTrialInfo = new List<CoreResultInfo>();
		private bool mFilling;

		public List<string> ColumnHeadings = new List<string>();
		public int NumColumns;
		public bool AllowMultiCheck;
		public int ForceCheckIndex = -1;
		public List<int> PreventCheckTestIDs = new List<int>();
		public string PreventCheckMessage = string.Empty;
		public List<TestIdTrialNumPair> CheckedTestIdTrials = new List<TestIdTrialNumPair>();

		public DeleteTrialDialog()
		{
			InitializeComponent();
		}

		public string Instructions
		{
			get { return lblInstructions.Text; }
			set { lblInstructions.Text = value; }
		}

		public bool AllowMultiSelect
		{
			get { return lstTrials.MultiSelect; }
			set { lstTrials.MultiSelect = value; }
		}

		public List<CoreResultInfo> RawTrialInfo
		{
			get { return mRawTrialInfo; }
			set { mRawTrialInfo = value; }
		}

		private void DeleteTrialDialog_Load(object sender, EventArgs e)
		{
			// mFilling makes lstTrials_ItemCheck ignore the checks that are set while rows are
			// added.
			mFilling = true;
			lstTrials.Columns.Clear();
			// The column count is the larger of NumColumns and the number of headings: NumColumns
			// 3 with two headings gives a third column with no heading.
			int columns = Math.Max(NumColumns, ColumnHeadings.Count);
			for (int i = 0; i < columns; i++)
			{
				lstTrials.Columns.Add(i < ColumnHeadings.Count ? ColumnHeadings[i] : string.Empty, 100, HorizontalAlignment.Left);
			}
			lstTrials.Items.Clear();
			for (int row = 0; row < mRawTrialInfo.Count; row++)
			{
				CoreResultInfo info = mRawTrialInfo[row];
				List<string> values = new List<string>(info.CommonValues);
				values.AddRange(info.ExtraValues);
				// Short rows are padded with blanks and long ones are cut to the column count: two
				// common and three extra values in three columns show only the first three.
				while (values.Count < columns)
				{
					values.Add(string.Empty);
				}
				ListViewItem item = new ListViewItem(values.GetRange(0, Math.Max(columns, 1)).ToArray());
				item.Tag = info;
				// ForceCheckIndex -1 matches no row, so by default no row starts checked.
				item.Checked = row == ForceCheckIndex;
				lstTrials.Items.Add(item);
			}
			mFilling = false;
		}

		private void lstTrials_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (mFilling)
			{
				return;
			}
			// ItemCheck runs before the change takes effect, so setting e.NewValue undoes it; this
			// keeps the forced row checked.
			if (e.Index == ForceCheckIndex && e.NewValue != CheckState.Checked)
			{
				e.NewValue = CheckState.Checked;
				return;
			}
			if (e.NewValue == CheckState.Checked)
			{
				CoreResultInfo info = (CoreResultInfo)lstTrials.Items[e.Index].Tag;
				if (PreventCheckTestIDs != null && PreventCheckTestIDs.Contains(info.TestId))
				{
					e.NewValue = CheckState.Unchecked;
					UserMsg.Tell(PreventCheckMessage, UserMsg.EMsgType.Error);
					return;
				}
				if (!AllowMultiCheck)
				{
					// Unchecking the other rows fires ItemCheck for each one; mFilling stops those
					// calls from applying these rules again.
					mFilling = true;
					foreach (ListViewItem other in lstTrials.Items)
					{
						if (other.Index != e.Index)
						{
							other.Checked = false;
						}
					}
					mFilling = false;
				}
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			CheckedTestIdTrials = new List<TestIdTrialNumPair>();
			foreach (ListViewItem item in lstTrials.Items)
			{
				if (item.Checked)
				{
					CoreResultInfo info = (CoreResultInfo)item.Tag;
					CheckedTestIdTrials.Add(new TestIdTrialNumPair(info.TestId, info.TrialNumZeroBased));
				}
			}
			// With no row checked, a message is shown and the dialog stays open with DialogResult
			// unset.
			if (CheckedTestIdTrials.Count == 0)
			{
				UserMsg.Tell("Please check the trial to delete.", UserMsg.EMsgType.Error);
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
			this.lblInstructions = new System.Windows.Forms.Label();
			this.lstTrials = new System.Windows.Forms.ListView();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblInstructions
			// 
			this.lblInstructions.Location = new System.Drawing.Point(12, 9);
			this.lblInstructions.Name = "lblInstructions";
			this.lblInstructions.Size = new System.Drawing.Size(568, 32);
			// 
			// lstTrials
			// 
			this.lstTrials.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lstTrials.CheckBoxes = true;
			this.lstTrials.FullRowSelect = true;
			this.lstTrials.Location = new System.Drawing.Point(12, 44);
			this.lstTrials.MultiSelect = false;
			this.lstTrials.Name = "lstTrials";
			this.lstTrials.Size = new System.Drawing.Size(568, 200);
			this.lstTrials.TabIndex = 0;
			this.lstTrials.View = System.Windows.Forms.View.Details;
			this.lstTrials.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstTrials_ItemCheck);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(424, 254);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "Delete";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(505, 254);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// DeleteTrialDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(592, 289);
			this.Controls.Add(this.lblInstructions);
			this.Controls.Add(this.lstTrials);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.MinimizeBox = false;
			this.Name = "DeleteTrialDialog";
			this.ShowInTaskbar = false;
			this.Text = "Delete Trial";
			this.Load += new System.EventHandler(this.DeleteTrialDialog_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
