/*
 * Saves and loads application preferences as an XML file named userprefs.xml, in a directory
 * supplied at start-up. Initialize must run first, because it sets the static directory that the
 * path property combines with the file name. It then seeds the keep-on-top flag from the host
 * hardware profile, restores any saved values over it, and writes the file straight back.
 * PersistToFile reads current values from several static settings holders and writes one child
 * element per setting, plus a nested element filled by the IO manager, under a root carrying a
 * file version. RestoreFromFile reads the same elements back, skipping absent ones and gating
 * newer elements on the stored version.
 */
using System;
using System.Xml;
using System.IO;

using Agilent.Velmevio.AppFW.Remote.ContextHelp;
using Agilent.Velmevio.AppFW.Remote;
using AgtAppUtilClass;
using AgtAppUtilClass.Utilities;

namespace ZenriVio
{
	public class UserPrefs
	{
		private const string			mPersistenceFileName		= "userprefs.xml";
		/// <summary>
		/// Written as the root's FileVersion attribute. RestoreFromFile ignores files with a higher
		/// version and reads the version 2, 3 and 4 elements only when the stored version reaches
		/// that number. For example, a version-3 file restores the beep flags and address history
		/// but not StopRunOnTestAbort.
		/// </summary>
		private	const int				CURRENT_FILE_VERSION			= 4;
		private const string			ELEMENT_USERPREFS			= "UserPrefs";
		private const string			FILE_VERSION				= "FileVersion";
		private const string			XML_ELEMENT_SHOW_INFO_DLGS				= "ShowInformationDialogs";
		private const string			XML_ELEMENT_SHOW_WARNING_DLGS			= "ShowWarningDialogs";
		private const string			XML_ELEMENT_SHOW_ERROR_DLGS				= "ShowErrorDialogs";
		private const string			XML_ELEMENT_INVERT_SCREENSHOTS			= "InvertScreenshots";
		private const string			XML_ELEMENT_KEEP_APPLICATION_ON_TOP		= "KeepApplicationOnTop";
		private const string			XML_ELEMENT_SHOW_TOOLTIPS				= "ShowToolTips";
		private const string			XML_ELEMENT_ENABLE_REMOTE_INTERFACE		= "EnableRemoteInterface";
		private const string			XML_ELEMENT_SHOW_REMOTE_HINTS			= "ShowRemoteHints";
		private const string			XML_ELEMENT_REMOTE_EXAMPLE_LANGUAGE		= "RemoteExampleLanguage";
		private const string			XML_ELEMENT_MARGIN_HIGHLIGHTING			= "MarginHighlighting";
		private const string			XML_ELEMENT_MARGIN_WARNING_LEVEL		= "MarginWarningLevel";
		private const string			XML_ELEMENT_MARGIN_CRITICAL_LEVEL		= "MarginCriticalLevel";
		private const string			XML_ELEMENT_SHOW_EXTREME_N_TRIALS		= "ShowWorstNTrials";
		private const string			XML_ELEMENT_TRIAL_ORDERING_SCHEME		= "TrialOrderingScheme";
		private const string			XML_ELEMENT_TEST_RESULT_ORDERING_SCHEME	= "TestResultOrderingScheme";
		private const string			XML_ELEMENT_SHOW_IMAGES_IN_REPORT		= "ShowImagesInReport";
		private const string			XML_ELEMENT_AUTORECOVERY_MODE			= "AutoRecoveryMode";
		private const string			XML_ELEMENT_RESTORE_TEST_SELECTION		= "RestoreTestSelection";
		private const string			XML_ELEMENT_BEEP_ON_PROMPT				= "BeepOnPrompt";
		private const string			XML_ELEMENT_BEEP_ONLY_DURING_RUN		= "BeepOnlyDuringRun";
		private const string			XML_ELEMENT_SICL_ADDRESS_HISTORY		= "SiclAddressHistory";
		private const string			XML_ELEMENT_STOP_RUN_ON_TEST_ABORT		= "StopRunOnTestAbort";

		/// <summary>
		/// Null until Initialize runs; Path.Combine throws ArgumentNullException on a null path, so
		/// PersistToFile and RestoreFromFile throw if called before Initialize.
		/// </summary>
		private static		string			mPath						= null;

		/// <summary>
		/// Every member is static, so instances carry no state.
		/// </summary>
		public UserPrefs()
		{
		}

		private static string PersistencePathFileName
		{
			get { return Path.Combine(mPath, mPersistenceFileName); }
		}

		public static void Initialize(string path)
		{
			mPath = path;
			// Set before restoring so that a saved value replaces this hardware-based default,
			// while a first run with no file keeps it.
			Utils.KeepApplicationOnTop = Utils.HostHardwareProfile.SupportsLocalHost;
			RestoreFromFile();
			// Writing immediately after restoring leaves a file at the current version holding the
			// live values, including defaults for elements an older file lacked. Write errors are
			// not caught here and propagate out of Initialize.
			PersistToFile();
		}

		/// <summary>
		/// Stores the user preferences.
		/// </summary>
		public static void PersistToFile()
		{
			// Starts null so the finally block can tell whether the writer was ever created.
			XmlTextWriter xml=null;

			try
			{
				// Creating the writer truncates any existing file; the content is written as
				// UTF-16 via Encoding.Unicode.
				xml = new XmlTextWriter(PersistencePathFileName, System.Text.Encoding.Unicode);

				xml.Formatting = Formatting.Indented;

				xml.WriteStartDocument();

				xml.WriteStartElement(ELEMENT_USERPREFS);
				// RestoreFromFile reads this attribute before any setting, so it must stay on the
				// root element.
				xml.WriteStartAttribute("", FILE_VERSION, "");
				xml.WriteString(CURRENT_FILE_VERSION.ToString());
				xml.WriteEndAttribute();
				{
					// General settings

					FileUtils.WriteXmlElement(xml, XML_ELEMENT_SHOW_INFO_DLGS, UserMsg.ShowInformationDialogs.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_SHOW_WARNING_DLGS, UserMsg.ShowWarningDialogs.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_SHOW_ERROR_DLGS, UserMsg.ShowErrorDialogs.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_INVERT_SCREENSHOTS, Utils.InvertScreenShots.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_MARGIN_HIGHLIGHTING, TestStepLib.Settings.GetInstance().MarginHighlightingEnabled.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_MARGIN_WARNING_LEVEL, TestStepLib.Settings.GetInstance().MarginWarningLevel.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_MARGIN_CRITICAL_LEVEL, TestStepLib.Settings.GetInstance().MarginCriticalLevel.ToString());
					// Stored as text rather than as the bool. Restore compares it
					// case-insensitively with "chronological", so "TestTab" or any other text
					// reads back as false.
					string string_resultOrdering = TestStepLib.ComplianceReporter.ListResultsChronologically ? "Chronological" : "TestTab";
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_TEST_RESULT_ORDERING_SCHEME, string_resultOrdering);
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_SHOW_EXTREME_N_TRIALS, TestStepLib.ComplianceReporter.ViewFilterExtremeNTrials.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_TRIAL_ORDERING_SCHEME, TestStepLib.ComplianceReporter.TrialOrderingScheme.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_SHOW_IMAGES_IN_REPORT, TestStepLib.ComplianceReporter.ViewFilterShowImages.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_AUTORECOVERY_MODE, TestStepLib.Settings.GetInstance().AutoRecoveryDataMode.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_RESTORE_TEST_SELECTION, ProjectManager.Instance.RestoreSavedTestSelection.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_KEEP_APPLICATION_ON_TOP, Utils.KeepApplicationOnTop.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_SHOW_TOOLTIPS, ContextHelpMgr.I.ShowToolTips.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_ENABLE_REMOTE_INTERFACE, Remote.RemoteMgr.I.EnableRemoteInterface.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_SHOW_REMOTE_HINTS, ContextHelpMgr.I.ShowRemoteInterfaceHints.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_REMOTE_EXAMPLE_LANGUAGE, ContextHelpMgr.I.ActiveRemoteLanguage.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_BEEP_ON_PROMPT, UserMsg.I.BeepOnUserPrompt.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_BEEP_ONLY_DURING_RUN, UserMsg.I.BeepOnlyDuringRun.ToString());
					FileUtils.WriteXmlElement(xml, XML_ELEMENT_STOP_RUN_ON_TEST_ABORT, TestStepLib.Objects.RunMgr.I.StopRunOnTestAbort.ToString());
					// The IO manager writes its own children inside this element, and restore
					// hands the element back to it by the same tag name.
					xml.WriteStartElement( XML_ELEMENT_SICL_ADDRESS_HISTORY );
					TestStepLib.IOManager.I.PersistToUserPrefsXml( xml );
					xml.WriteEndElement();
				}

				xml.WriteEndElement();

				xml.WriteEndDocument();
			}
			finally
			{
				// Closing in finally releases the file handle even when a getter or a write throws
				// part-way; the exception still propagates.
				if (xml != null)
				{
					xml.Close();
				}
			}
		}

		/// <summary>
		/// Restores the user preferences.
		/// </summary>
		public static void RestoreFromFile()
		{
			// With no file, every setting keeps its current value and no warning is shown.
			if (!File.Exists(PersistencePathFileName))
			{
				return;
			}

			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, no external DTDs or entities are fetched while loading.
			xmlDoc.XmlResolver = null;
			xmlDoc.PreserveWhitespace = true;
			try
			{
				xmlDoc.Load(PersistencePathFileName);

				// get file version
				XmlAttributeCollection attributes = xmlDoc.GetElementsByTagName(ELEMENT_USERPREFS).Item(0).Attributes;

				// A missing root element or attribute causes a NullReferenceException here, which
				// the catch below turns into the warning.
				string string_version = attributes.GetNamedItem(FILE_VERSION).Value;

				int version = int.Parse(string_version);
				// A file from a newer version is skipped silently, so every setting keeps its
				// current value.
				if (version > CURRENT_FILE_VERSION)
				{
					return;
				}

				// Each setting is applied only if its element is present. A parse failure jumps to
				// the catch, so settings applied before it stay and later ones are not restored;
				// for example, "yes" in ShowWarningDialogs makes bool.Parse throw after
				// ShowInformationDialogs was already set.
				if (mElementExists(xmlDoc, XML_ELEMENT_SHOW_INFO_DLGS))
				{
					UserMsg.ShowInformationDialogs = bool.Parse(mReadElement(xmlDoc, XML_ELEMENT_SHOW_INFO_DLGS));
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_SHOW_WARNING_DLGS))
				{
					UserMsg.ShowWarningDialogs = bool.Parse(mReadElement(xmlDoc, XML_ELEMENT_SHOW_WARNING_DLGS));
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_SHOW_ERROR_DLGS))
				{
					UserMsg.ShowErrorDialogs = bool.Parse(mReadElement(xmlDoc, XML_ELEMENT_SHOW_ERROR_DLGS));
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_INVERT_SCREENSHOTS))
				{
					Utils.InvertScreenShots = bool.Parse(mReadElement(xmlDoc, XML_ELEMENT_INVERT_SCREENSHOTS));
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_KEEP_APPLICATION_ON_TOP))
				{
					Utils.KeepApplicationOnTop = bool.Parse(mReadElement(xmlDoc, XML_ELEMENT_KEEP_APPLICATION_ON_TOP));
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_SHOW_TOOLTIPS))
				{
					ContextHelpMgr.I.ShowToolTips = bool.Parse(mReadElement(xmlDoc, XML_ELEMENT_SHOW_TOOLTIPS));
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_ENABLE_REMOTE_INTERFACE))
				{
					Remote.RemoteMgr.I.EnableRemoteInterface = bool.Parse(mReadElement(xmlDoc, XML_ELEMENT_ENABLE_REMOTE_INTERFACE));
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_SHOW_REMOTE_HINTS))
				{
					ContextHelpMgr.I.ShowRemoteInterfaceHints =	bool.Parse(mReadElement(xmlDoc, XML_ELEMENT_SHOW_REMOTE_HINTS));
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_REMOTE_EXAMPLE_LANGUAGE))
				{
				    // Enum.Parse is told to ignore case, so the name written by ToString matches
				    // however its case is stored.
				    ContextHelpMgr.I.ActiveRemoteLanguage =	(ContextHelpMgr.RemoteLanguage)Enum.Parse(typeof(ContextHelpMgr.RemoteLanguage), mReadElement(xmlDoc, XML_ELEMENT_REMOTE_EXAMPLE_LANGUAGE), true);
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_MARGIN_HIGHLIGHTING))
				{
					TestStepLib.Settings.GetInstance().MarginHighlightingEnabled = bool.Parse(mReadElement(xmlDoc, XML_ELEMENT_MARGIN_HIGHLIGHTING));
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_MARGIN_WARNING_LEVEL))
				{
					// Both ToString on save and decimal.Parse here use the current culture, so the
					// decimal separator in the file must match the culture active when reading.
					TestStepLib.Settings.GetInstance().MarginWarningLevel = decimal.Parse(mReadElement(xmlDoc, XML_ELEMENT_MARGIN_WARNING_LEVEL));
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_MARGIN_CRITICAL_LEVEL))
				{
					TestStepLib.Settings.GetInstance().MarginCriticalLevel = decimal.Parse(mReadElement(xmlDoc, XML_ELEMENT_MARGIN_CRITICAL_LEVEL));
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_TEST_RESULT_ORDERING_SCHEME))
				{
					string string_value = mReadElement(xmlDoc, XML_ELEMENT_TEST_RESULT_ORDERING_SCHEME);
					// Any value other than "chronological", in any case, selects the
					// non-chronological ordering.
					TestStepLib.ComplianceReporter.ListResultsChronologically = string.Compare(string_value, "chronological", true) == 0;
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_SHOW_EXTREME_N_TRIALS))
				{
					// A non-integer value throws and ends the restore via the catch.
					TestStepLib.ComplianceReporter.ViewFilterExtremeNTrials = int.Parse(mReadElement(xmlDoc, XML_ELEMENT_SHOW_EXTREME_N_TRIALS));
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_TRIAL_ORDERING_SCHEME))
				{
					TestStepLib.ComplianceReporter.TrialOrderingScheme = (TestStepLib.ReportedTestTrialContainer.ResultSortingScheme)Enum.Parse(typeof(TestStepLib.ReportedTestTrialContainer.ResultSortingScheme), mReadElement(xmlDoc, XML_ELEMENT_TRIAL_ORDERING_SCHEME), true);
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_SHOW_IMAGES_IN_REPORT))
				{
					TestStepLib.ComplianceReporter.ViewFilterShowImages = bool.Parse(mReadElement(xmlDoc, XML_ELEMENT_SHOW_IMAGES_IN_REPORT));
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_AUTORECOVERY_MODE))
				{
					TestStepLib.Settings.GetInstance().AutoRecoveryDataMode = (AutoRecoveryType)Enum.Parse(typeof(AutoRecoveryType), mReadElement(xmlDoc, XML_ELEMENT_AUTORECOVERY_MODE), true);
				}

				if (mElementExists(xmlDoc, XML_ELEMENT_RESTORE_TEST_SELECTION))
				{
					ProjectManager.Instance.RestoreSavedTestSelection = bool.Parse(mReadElement(xmlDoc, XML_ELEMENT_RESTORE_TEST_SELECTION));
				}
				
				// The beep settings are only read from files written at version 2 or later.
				if (version >= 2)
				{					
					if (mElementExists(xmlDoc, XML_ELEMENT_BEEP_ON_PROMPT))
					{
						UserMsg.I.BeepOnUserPrompt = bool.Parse(mReadElement(xmlDoc, XML_ELEMENT_BEEP_ON_PROMPT));
					}

					if (mElementExists(xmlDoc, XML_ELEMENT_BEEP_ONLY_DURING_RUN))
					{
						UserMsg.I.BeepOnlyDuringRun = bool.Parse(mReadElement(xmlDoc, XML_ELEMENT_BEEP_ONLY_DURING_RUN));
					}
				}

				if (version >= 3)
				{
					if (mElementExists(xmlDoc, XML_ELEMENT_SICL_ADDRESS_HISTORY))
					{
						// The first element with this tag is passed to the IO manager, which reads
						// its own children from it.
						System.Xml.XmlElement el = xmlDoc.GetElementsByTagName( XML_ELEMENT_SICL_ADDRESS_HISTORY )[ 0 ] as System.Xml.XmlElement;
						TestStepLib.IOManager.I.LoadFromUserPrefsXml( el );
					}
					if ( version >= 4 )
					{
						// Read without an existence check, so a version-4 file lacking this
						// element throws in mReadElement and ends in the catch with the warning.
						TestStepLib.Objects.RunMgr.I.StopRunOnTestAbort = bool.Parse( mReadElement( xmlDoc, XML_ELEMENT_STOP_RUN_ON_TEST_ABORT ) );
					}
				}
			}
			catch
			{
				// Catches any exception from loading or parsing, shows one warning, and returns;
				// settings already applied before the failure remain in effect.
				UserMsg.Tell("There was a problem restoring the previous session's user preferences.\r\n\r\nPlease review them under the 'View' menu.", UserMsg.EMsgType.Warning);
			}
		}

		/// <summary>
		/// Returns the text of the first element with this tag anywhere in the document. Item(0) is
		/// null when none exists, which throws, so callers check mElementExists first.
		/// </summary>
		private static string mReadElement(XmlDocument xmlDoc, string elementName)
		{
			return xmlDoc.GetElementsByTagName(elementName).Item(0).InnerText;
		}

		private static bool mElementExists(XmlDocument xmlDoc, string elementName)
		{
			// Matches elements of that name at any depth, not just direct children of the root.
			bool elementExists = (xmlDoc.GetElementsByTagName(elementName).Count > 0);

			return elementExists;
		}
	}
}
