/*
 * Keeps up to eight recent file paths in HKCU under the given key plus "\MRU" and shows them as
 * numbered sub-items of a menu item. Initialize loads the list and hooks the menu's Popup event.
 * Add and Remove change the list, write it back and rebuild the menu, so they need Initialize to
 * have set the key and menu first. Clicking an item opens its file through the owner, or drops it
 * if the file is gone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ZenriVio
{
	/// <summary>
	/// Recently used projects: a list under a registry key (HKCU), shown as sub-items of a menu
	/// item; picking one calls the owner's OpenMRUFile.
	/// </summary>
	public class MRUManager
	{
		/// <summary>
		/// The list is stored in the registry values File0 to File7.
		/// </summary>
		private const int MAX_ENTRIES = 8;
		private const string VALUE_NAME = "File";

		private IMRUClient mOwner;
		private MenuItem mRecentMenu;
		private string mRegistryKey;
		private readonly List<string> mFiles = new List<string>();

		/// <summary>
		/// The folder of the last opened or saved file; the open dialog starts there.
		/// </summary>
		public string CurrentDir;

		public void Initialize(IMRUClient owner, MenuItem recentMenu, string registryKey)
		{
			mOwner = owner;
			mRecentMenu = recentMenu;
			mRegistryKey = registryKey + "\\MRU";
			mFiles.Clear();
			try
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(mRegistryKey))
				{
					if (key != null)
					{
						// Empty or non-string values are skipped, so gaps close up when the list
						// is read.
						for (int i = 0; i < MAX_ENTRIES; i++)
						{
							string file = key.GetValue(VALUE_NAME + i) as string;
							if (!string.IsNullOrEmpty(file))
							{
								mFiles.Add(file);
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			mRecentMenu.Popup += new EventHandler(mRecentMenu_Popup);
			mUpdateMenu();
		}

		/// <summary>
		/// Puts a file at the top of the list.
		/// </summary>
		public void Add(string file)
		{
			// Removing any case-insensitive match first moves a re-added file to the top instead
			// of duplicating it: [a, b, c] plus "B" becomes [B, a, c].
			mFiles.RemoveAll(f => string.Equals(f, file, StringComparison.OrdinalIgnoreCase));
			mFiles.Insert(0, file);
			if (mFiles.Count > MAX_ENTRIES)
			{
				mFiles.RemoveRange(MAX_ENTRIES, mFiles.Count - MAX_ENTRIES);
			}
			CurrentDir = Path.GetDirectoryName(file);
			mSave();
			mUpdateMenu();
		}

		public void Remove(string file)
		{
			mFiles.RemoveAll(f => string.Equals(f, file, StringComparison.OrdinalIgnoreCase));
			mSave();
			mUpdateMenu();
		}

		private void mSave()
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(mRegistryKey))
				{
					for (int i = 0; i < MAX_ENTRIES; i++)
					{
						// Unused slots get an empty string so older, longer lists leave no stale
						// entries; Initialize skips these.
						key.SetValue(VALUE_NAME + i, i < mFiles.Count ? mFiles[i] : string.Empty);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void mRecentMenu_Popup(object sender, EventArgs e)
		{
			mUpdateMenu();
		}

		private void mUpdateMenu()
		{
			mRecentMenu.MenuItems.Clear();
			for (int i = 0; i < mFiles.Count; i++)
			{
				// The "&" makes the item's number its access key; Tag keeps the path for the click
				// handler.
				MenuItem item = new MenuItem("&" + (i + 1) + " " + mFiles[i]);
				item.Tag = mFiles[i];
				item.Click += new EventHandler(mItem_Click);
				mRecentMenu.MenuItems.Add(item);
			}
			mRecentMenu.Enabled = mFiles.Count > 0;
		}

		private void mItem_Click(object sender, EventArgs e)
		{
			string file = (string)((MenuItem)sender).Tag;
			if (!File.Exists(file))
			{
				Remove(file);
				return;
			}
			mOwner.OpenMRUFile(file);
		}
	}
}
