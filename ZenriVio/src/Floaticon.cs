using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenriVio
{
	/// <summary>
	/// A small borderless window that floats above everything and belongs to one form: it shows
	/// that form's icon, and a click on it brings the form back to the front. Because it is owned
	/// by the form, it closes with it.
	/// </summary>
	public class Floaticon : System.Windows.Forms.Form
	{
		private readonly Form mOwner;
		private System.Windows.Forms.PictureBox picIcon;
		private System.ComponentModel.Container components = null;

		public Floaticon(Form owner)
		{
			InitializeComponent();
			mOwner = owner;
			this.Owner = owner;
			if (owner.Icon != null)
			{
				picIcon.Image = owner.Icon.ToBitmap();
			}
		}

		private void picIcon_Click(object sender, EventArgs e)
		{
			if (mOwner.WindowState == FormWindowState.Minimized)
			{
				mOwner.WindowState = FormWindowState.Normal;
			}
			mOwner.BringToFront();
			mOwner.Activate();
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
			this.picIcon = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// picIcon
			// 
			this.picIcon.Dock = System.Windows.Forms.DockStyle.Fill;
			this.picIcon.Name = "picIcon";
			this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.picIcon.TabIndex = 0;
			this.picIcon.TabStop = false;
			this.picIcon.Click += new System.EventHandler(this.picIcon_Click);
			// 
			// Floaticon
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(40, 40);
			this.Controls.Add(this.picIcon);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "Floaticon";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
