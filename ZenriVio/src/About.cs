/*
 * Fills a fixed-size dialog with the application's long name and its version, adds a "(BETA) "
 * prefix for beta builds, shows the version of the assembly that holds this form, and puts the
 * name in the title bar.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace ZenriVio
{
	/// <summary>
	/// The About box: the application's name and version, and the framework's version.
	/// </summary>
	public class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblAppName;
		private System.Windows.Forms.Label lblAppVersion;
		private System.Windows.Forms.Label lblFrameworkVersion;
		/// <summary>
		/// btnOK is both the accept and the cancel button, so Enter and Esc both close the box with
		/// OK.
		/// </summary>
		private System.Windows.Forms.Button btnOK;
		private System.ComponentModel.Container components = null;

		public About(AppInfo appInfo)
		{
			InitializeComponent();
			lblAppName.Text = appInfo.LongAppName;
			lblAppVersion.Text = (appInfo.BetaVersion ? "(BETA) " : string.Empty) + "Version " + appInfo.InternalAppVersionString;
			lblFrameworkVersion.Text = "Framework version " + Assembly.GetExecutingAssembly().GetName().Version;
			Text = "About " + appInfo.LongAppName;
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
			this.lblAppName = new System.Windows.Forms.Label();
			this.lblAppVersion = new System.Windows.Forms.Label();
			this.lblFrameworkVersion = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblAppName
			// 
			this.lblAppName.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.lblAppName.Location = new System.Drawing.Point(12, 12);
			this.lblAppName.Name = "lblAppName";
			this.lblAppName.Size = new System.Drawing.Size(360, 24);
			// 
			// lblAppVersion
			// 
			this.lblAppVersion.Location = new System.Drawing.Point(12, 42);
			this.lblAppVersion.Name = "lblAppVersion";
			this.lblAppVersion.Size = new System.Drawing.Size(360, 20);
			// 
			// lblFrameworkVersion
			// 
			this.lblFrameworkVersion.Location = new System.Drawing.Point(12, 64);
			this.lblFrameworkVersion.Name = "lblFrameworkVersion";
			this.lblFrameworkVersion.Size = new System.Drawing.Size(360, 20);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(297, 96);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			// 
			// About
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(384, 131);
			this.Controls.Add(this.lblAppName);
			this.Controls.Add(this.lblAppVersion);
			this.Controls.Add(this.lblFrameworkVersion);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
