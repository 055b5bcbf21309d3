/*
 * Shows a borderless, centred start-up window with an application name, an optional image and a
 * progress line. Callers update it through SetAppImage and UpdateAppName. Each of these calls
 * Application.DoEvents, so the change paints even while the caller keeps the UI thread busy
 * loading.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ZenriVio
{
	/// <summary>
	/// Start-up splash: the application's name and image, and a progress line while the
	/// application definition loads.
	/// </summary>
	public class SplashScreen : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox picAppImage;
		private System.Windows.Forms.Label lblAppName;
		private System.Windows.Forms.Label lblProgress;
		private System.ComponentModel.Container components = null;

		public SplashScreen()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Either argument may be null: no name leaves the label empty, no (or a missing) image
		/// leaves the picture empty.
		/// </summary>
		public void SetAppImage(string longName, string imagePath)
		{
			lblAppName.Text = longName ?? string.Empty;
			if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
			{
				// Image.FromFile keeps the file open for as long as the image lives.
				picAppImage.Image = Image.FromFile(imagePath);
			}
			else
			{
				picAppImage.Image = null;
			}
			// Pumps pending messages so the new name and image paint before the caller continues.
			Application.DoEvents();
		}

		public void UpdateAppName(string text)
		{
			// This writes the progress line under the image; the big name label is set only by
			// SetAppImage.
			lblProgress.Text = text;
			Application.DoEvents();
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
			this.picAppImage = new System.Windows.Forms.PictureBox();
			this.lblAppName = new System.Windows.Forms.Label();
			this.lblProgress = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.picAppImage)).BeginInit();
			this.SuspendLayout();
			// 
			// picAppImage
			// 
			this.picAppImage.Location = new System.Drawing.Point(12, 12);
			this.picAppImage.Name = "picAppImage";
			this.picAppImage.Size = new System.Drawing.Size(96, 96);
			this.picAppImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.picAppImage.TabIndex = 0;
			this.picAppImage.TabStop = false;
			// 
			// lblAppName
			// 
			this.lblAppName.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold);
			this.lblAppName.Location = new System.Drawing.Point(120, 24);
			this.lblAppName.Name = "lblAppName";
			this.lblAppName.Size = new System.Drawing.Size(300, 60);
			this.lblAppName.TabIndex = 1;
			// 
			// lblProgress
			// 
			this.lblProgress.Location = new System.Drawing.Point(12, 120);
			this.lblProgress.Name = "lblProgress";
			this.lblProgress.Size = new System.Drawing.Size(408, 20);
			this.lblProgress.TabIndex = 2;
			// 
			// SplashScreen
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(432, 150);
			this.Controls.Add(this.picAppImage);
			this.Controls.Add(this.lblAppName);
			this.Controls.Add(this.lblProgress);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SplashScreen";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SplashScreen";
			((System.ComponentModel.ISupportInitialize)(this.picAppImage)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
