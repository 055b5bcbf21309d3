using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ZenriVio
{
	/// <summary>
	/// Keeps a form's position, size and state in the registry (HKCU\Software\&lt;key&gt;\WindowPos):
	/// restored when the form loads, saved when it closes. With no saved position and UseDefault
	/// set, the form opens at DefaultX, DefaultY.
	/// </summary>
	public class RestoreWindowPos
	{
		private readonly Form mForm;
		private readonly string mKeyName;

		public int DefaultX;
		public int DefaultY;
		public bool UseDefault;

		public RestoreWindowPos(Form form, string key)
		{
			mForm = form;
			mKeyName = "Software\\" + key + "\\WindowPos";
			mForm.Load += new EventHandler(mForm_Load);
			mForm.FormClosing += new FormClosingEventHandler(mForm_FormClosing);
		}

		private void mForm_Load(object sender, EventArgs e)
		{
			Rectangle bounds = Rectangle.Empty;
			FormWindowState state = FormWindowState.Normal;
			try
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(mKeyName))
				{
					if (key != null)
					{
						bounds = new Rectangle((int)key.GetValue("X", 0), (int)key.GetValue("Y", 0),
							(int)key.GetValue("Width", mForm.Width), (int)key.GetValue("Height", mForm.Height));
						state = (FormWindowState)Enum.Parse(typeof(FormWindowState), (string)key.GetValue("State", "Normal"));
					}
				}
			}
			catch (Exception)
			{
				bounds = Rectangle.Empty;
			}

			// A saved position counts only while it is still on a screen.
			if (bounds != Rectangle.Empty && Screen.FromRectangle(bounds).WorkingArea.IntersectsWith(bounds))
			{
				mForm.StartPosition = FormStartPosition.Manual;
				mForm.Bounds = bounds;
				mForm.WindowState = state == FormWindowState.Minimized ? FormWindowState.Normal : state;
			}
			else if (UseDefault)
			{
				mForm.StartPosition = FormStartPosition.Manual;
				mForm.Location = new Point(DefaultX, DefaultY);
			}
		}

		private void mForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (e.Cancel)
			{
				return;
			}
			try
			{
				Rectangle bounds = mForm.WindowState == FormWindowState.Normal ? mForm.Bounds : mForm.RestoreBounds;
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(mKeyName))
				{
					key.SetValue("X", bounds.X);
					key.SetValue("Y", bounds.Y);
					key.SetValue("Width", bounds.Width);
					key.SetValue("Height", bounds.Height);
					key.SetValue("State", mForm.WindowState.ToString());
				}
			}
			catch (Exception)
			{
				// The position is a convenience; a registry that can't be written loses nothing else.
			}
		}
	}
}
