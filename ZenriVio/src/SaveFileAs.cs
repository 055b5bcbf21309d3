/*
 * Collects a folder and a file name for saving, with the folder prefilled from the settings'
 * default documents folder. FileName and FullPath add the required extension when the typed name
 * lacks it, ignoring case. Save checks the typed name and the folder, asks before overwriting an
 * existing file, and only then closes with OK. The folder is not created or checked for existence
 * here.
 */
using System;
using System.IO;
using System.Windows.Forms;
using AgtAppUtilClass;
using TestStepLib;

namespace ZenriVio
{
	/// <summary>
	/// Asks for a folder and a file name to save to. The file name gets the required extension
	/// when it lacks it; an existing file is overwritten only when the user agrees. The folder
	/// need not exist yet (the caller creates it).
	/// </summary>
	public class SaveFileAs : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblDir;
		private System.Windows.Forms.TextBox txtDir;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Label lblFileName;
		private System.Windows.Forms.TextBox txtFileName;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;

		private string mRequiredExtension = string.Empty;

		public SaveFileAs(Settings settings)
		{
			InitializeComponent();
			txtDir.Text = settings.DefaultDocumentsDir;
		}

		public string RequiredExtension
		{
			get { return mRequiredExtension; }
			set
			{
				// Null becomes empty so mWithExtension can read Length; an empty extension adds
				// nothing.
				mRequiredExtension = value ?? string.Empty;
				lblFileName.Text = "File name (" + mRequiredExtension + "):";
			}
		}

		public string FileDir
		{
			get { return txtDir.Text.Trim(); }
			set { txtDir.Text = value; }
		}

		public string FileName
		{
			get { return mWithExtension(txtFileName.Text.Trim()); }
			set { txtFileName.Text = value; }
		}

		public string FullPath
		{
			get { return Path.Combine(FileDir, FileName); }
		}

		private string mWithExtension(string name)
		{
			// For example, with ".lim" required, "Set1" becomes "Set1.lim", while "Set1.LIM" stays
			// as typed.
			if (mRequiredExtension.Length > 0 && !name.EndsWith(mRequiredExtension, StringComparison.OrdinalIgnoreCase))
			{
				name += mRequiredExtension;
			}
			return name;
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.SelectedPath = FileDir;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					FileDir = dialog.SelectedPath;
				}
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			string name = txtFileName.Text.Trim();
			// The raw text is checked before the extension is added, so an empty name cannot pass
			// as just the extension.
			if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{
				UserMsg.Tell("Please enter a valid file name.", UserMsg.EMsgType.Error);
				return;
			}
			if (FileDir.Length == 0)
			{
				UserMsg.Tell("Please enter a folder.", UserMsg.EMsgType.Error);
				return;
			}
			// FullPath carries the extension, so the existence check looks at the file that will
			// actually be written; Cancel on the question leaves the dialog open.
			if (File.Exists(FullPath) &&
				UserMsg.Ask("The file already exists:\n" + FullPath + "\n\nOverwrite it?", "Overwrite File?",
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
			this.lblDir = new System.Windows.Forms.Label();
			this.txtDir = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.lblFileName = new System.Windows.Forms.Label();
			this.txtFileName = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblDir
			// 
			this.lblDir.Location = new System.Drawing.Point(12, 12);
			this.lblDir.Name = "lblDir";
			this.lblDir.Size = new System.Drawing.Size(100, 20);
			this.lblDir.Text = "Folder:";
			// 
			// txtDir
			// 
			this.txtDir.Location = new System.Drawing.Point(118, 10);
			this.txtDir.Name = "txtDir";
			this.txtDir.Size = new System.Drawing.Size(300, 20);
			this.txtDir.TabIndex = 0;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(424, 8);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(75, 23);
			this.btnBrowse.TabIndex = 1;
			this.btnBrowse.Text = "Browse...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// lblFileName
			// 
			this.lblFileName.Location = new System.Drawing.Point(12, 42);
			this.lblFileName.Name = "lblFileName";
			this.lblFileName.Size = new System.Drawing.Size(100, 20);
			this.lblFileName.Text = "File name:";
			// 
			// txtFileName
			// 
			this.txtFileName.Location = new System.Drawing.Point(118, 40);
			this.txtFileName.Name = "txtFileName";
			this.txtFileName.Size = new System.Drawing.Size(300, 20);
			this.txtFileName.TabIndex = 2;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(343, 74);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "Save";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(424, 74);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// SaveFileAs
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(511, 109);
			this.Controls.Add(this.lblDir);
			this.Controls.Add(this.txtDir);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.lblFileName);
			this.Controls.Add(this.txtFileName);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SaveFileAs";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Save As";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
