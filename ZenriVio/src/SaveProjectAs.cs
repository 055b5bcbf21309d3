/*
 * Collects a name and a parent folder for saving a project or exporting a report, and closes with
 * OK only once both pass validation. The constructor seeds both boxes from Settings, Action
 * relabels the form for the chosen mode, and callers read GroupName and DirPath back after the
 * dialog returns OK. Only in Project mode does an existing target folder trigger a replace prompt;
 * Cancel closes the dialog through the form's CancelButton.
 */
using System;
using System.IO;
using System.Windows.Forms;
using AgtAppUtilClass;
using TestStepLib;

namespace ZenriVio
{
	/// <summary>
	/// Asks for the name of a project (or of an exported report) and the folder it goes in.
	/// DirPath is the new folder (location\name), GroupName the name.
	/// </summary>
	public class SaveProjectAs : System.Windows.Forms.Form
	{
		public enum ActionType
		{
			Project,
			Report
		}

		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lblLocation;
		private System.Windows.Forms.TextBox txtLocation;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Label lblInstructions;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Defaults to Project, which matches the designer's "Save Project As" and "Project name:"
		/// text, so project callers need not set Action.
		/// </summary>
		private ActionType mAction = ActionType.Project;

		public SaveProjectAs(Settings settings)
		{
			InitializeComponent();
			txtLocation.Text = settings.DefaultDocumentsDir;
			txtName.Text = settings.UserProjectName;
		}

		public ActionType Action
		{
			get { return mAction; }
			set
			{
				mAction = value;
				// Any value other than Report shows the project wording, so setting Action after
				// construction is enough to relabel the title and the name label.
				Text = mAction == ActionType.Report ? "Export Report As" : "Save Project As";
				lblName.Text = mAction == ActionType.Report ? "Report name:" : "Project name:";
			}
		}

		public string AdditionalInstructions
		{
			get { return lblInstructions.Text; }
			set { lblInstructions.Text = value; }
		}

		public string GroupName
		{
			get { return txtName.Text.Trim(); }
			set { txtName.Text = value; }
		}

		public string DirPath
		{
			// Both parts are trimmed, so location " C:\Docs " and name " Amp1 " combine to
			// "C:\Docs\Amp1".
			get { return Path.Combine(txtLocation.Text.Trim(), GroupName); }
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				// The browser opens at the typed location, and cancelling the browser leaves the
				// text unchanged.
				dialog.SelectedPath = txtLocation.Text;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					txtLocation.Text = dialog.SelectedPath;
				}
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// GroupName is already trimmed, so an all-blank name fails here. The invalid-character
			// check rejects path separators, so the name cannot reach into a subfolder.
			if (GroupName.Length == 0 || GroupName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{
				UserMsg.Tell("Please enter a valid name.", UserMsg.EMsgType.Error);
				return;
			}
			if (txtLocation.Text.Trim().Length == 0)
			{
				UserMsg.Tell("Please enter a location.", UserMsg.EMsgType.Error);
				return;
			}
			// Short-circuiting means the replace prompt appears only when the folder exists. Any
			// answer other than OK returns and keeps the dialog open.
			if (mAction == ActionType.Project && Directory.Exists(DirPath) &&
				UserMsg.Ask("The folder already exists:\n" + DirPath + "\n\nReplace the project in it?", "Replace Project?",
					MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button2) != DialogResult.OK)
			{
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
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblLocation = new System.Windows.Forms.Label();
			this.txtLocation = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.lblInstructions = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(12, 12);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(100, 20);
			this.lblName.Text = "Project name:";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(118, 10);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(300, 20);
			this.txtName.TabIndex = 0;
			// 
			// lblLocation
			// 
			this.lblLocation.Location = new System.Drawing.Point(12, 42);
			this.lblLocation.Name = "lblLocation";
			this.lblLocation.Size = new System.Drawing.Size(100, 20);
			this.lblLocation.Text = "Location:";
			// 
			// txtLocation
			// 
			this.txtLocation.Location = new System.Drawing.Point(118, 40);
			this.txtLocation.Name = "txtLocation";
			this.txtLocation.Size = new System.Drawing.Size(300, 20);
			this.txtLocation.TabIndex = 1;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(424, 38);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(75, 23);
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "Browse...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// lblInstructions
			// 
			this.lblInstructions.Location = new System.Drawing.Point(12, 70);
			this.lblInstructions.Name = "lblInstructions";
			this.lblInstructions.Size = new System.Drawing.Size(487, 30);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(343, 106);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "Save";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(424, 106);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// SaveProjectAs
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(511, 141);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblLocation);
			this.Controls.Add(this.txtLocation);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.lblInstructions);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SaveProjectAs";
			this.ShowInTaskbar = false;
			this.Text = "Save Project As";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
