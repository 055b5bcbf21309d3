namespace Agilent.Velmevio.AppFW.Basics
{
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using System;
using System.IO;

#region AteType Definition
	/// <summary>
	///  Contains all the type definitions that are shared between
	///  different versions of test executive.
	/// </summary>
public class AteType
{
	#region Public Struct definitions

		/// <summary>
		/// This pairs a published name with a delegate so a plugin method can be exposed under a
		/// name other than its own.
		/// </summary>
		public struct PluginMethodInfo
		{
			public readonly string PublishedName;
			public readonly Delegate Method;

			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="publishedName"> Public facing name</param>
			/// <param name="method"> Delegate method name</param>
			public PluginMethodInfo(string publishedName, Delegate method)
			{
				PublishedName = publishedName;
				Method = method;
			}
		}

		/// <summary>
		/// This pairs a published name with the object (or Type, for statics) and the property to
		/// set on it from the settings file.
		/// </summary>
		public struct PluginPropertyInfo
		{
			public readonly string PublishedName;
			public readonly object Owner;
			public readonly PropertyInfo Property;

			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="publishedName">Public facing name</param>
			/// <param name="owner">Object or type that owns this property. Static methods should pass a Type.</param>
			/// <param name="actualName">Actual name of property as a string.</param>
			public PluginPropertyInfo(string publishedName, object owner, string actualName)
			{
				PublishedName = publishedName;
				Owner = owner;
				// This compares against the runtime class of a Type object, so passing
				// typeof(SomeClass) as owner takes the static branch. A null owner throws here.
				if (owner.GetType() == new object().GetType().GetType())	// If we are dealing with type Type
				{
					Type s = (Type) owner;
					// The property is looked up on the given Type itself rather than on the class
					// of the Type object. With the default binding this finds public static as
					// well as public instance properties.
					Property = s.GetProperty(actualName);
				}
				else
				{
					// If no public property has that name, Property stays null. The lookup helpers
					// then skip this registration, so its name is reported as not existing.
					Property = owner.GetType().GetProperty(actualName);
				}
			}
		}

#endregion
} // Public class AteType
#endregion

#region AteDelegate Definition
/// <summary>
/// Contains all the shared delegated definitions. Note that AteType is for simple
/// data types while AteDelegate is for method delegation. These types are public because
/// clients need to pass type safe delegates in order to register certain classes. Private delegate
/// types are not usable by clients.
/// </summary>
public class AteDelegate
{
	#region Public Method types

	public delegate bool BoolString(string s);
	public delegate bool BoolStringBool(string s, bool b);
	public delegate bool Bool2StringsBool(string s1, string s2, bool b);
	public delegate bool BoolVoid();
	
	public delegate DialogResult DialogResultForm(Form f);
	
	public delegate double DoubleString(string s);
	
	public delegate FileStream FileStreamString(string s);
	
	public delegate int[] IntArrayInt(int i);
	public delegate int[] IntArrayVoid();
	public delegate int IntVoid();
	
	public delegate long LongVoid();
	
	public delegate object ObjectObjectMethodInfoObjectArray(object o, MethodInfo mi, object[] oa);
	public delegate object ObjectObjectPropertyInfo(object o, PropertyInfo pi);
	public delegate object[] ObjectArrayString(string s);
	public delegate object[] ObjectArray2Strings(string s1, string s2);
	
	public delegate string StringString(string s);
	public delegate string StringVoid();
	public delegate string[] StringArrayVoid();
	
	public delegate void Void2Strings(string s1, string s2);
	public delegate void VoidBool(bool b);
	public delegate void VoidBoolBool(bool b1, bool b2);
	public delegate void VoidInt(int i);
	public delegate void VoidIntString(int i, string s);
	public delegate void VoidIntArray(int[] ia);
	public delegate void VoidIntList(List<int> il);
	public delegate void VoidLong(long l);
	public delegate void VoidPropertyInfoObjectObject(PropertyInfo pi, object o1, object o2);
	public delegate void VoidString(string s);
	public delegate void VoidVoid();
	
#endregion
} // Public class AteDelegate
#endregion

#region PublicAteConstants Definition
public class PublicAteConstants
{
		public enum RTFrameVersion
		{
			Legacy, TRex
		}
	private const double KILO = 1000.0;
	private const double MEGA = 1000000.0;
	/// <summary>
	/// The limit is 32 × 1,000,000 = 32,000,000.
	/// </summary>
	public readonly static double MaxMemForFunctions = 32.0 * MEGA;
}
#endregion

#region AteConstants Definition
public class AteConstants : PublicAteConstants
{
	public readonly static string STR_ACCEPTS_USER_DEFINED_TEXT = "(Accepts user-defined text)";
	public readonly static string STR_DOESNT_ACCEPT_USER_DEFINED_TEXT = "This configuration item does not accept user-defined values.";
	// Names of the run repetitions and of the run event that RunMgr offers.
	public readonly static string RUN_UNTIL_ONCE = "Once";
	public readonly static string RUN_UNTIL_N_TIMES = "N Times";
	public readonly static string RUN_UNTIL_MANUAL_STOP = "Manual Stop";
	public readonly static string RUN_UNTIL_FAIL = "Fail";
}
#endregion

#region InternalSettingsMgr Definition
/// <summary>
/// Handles loading internal settings.
/// </summary>
public class InternalSettingsMgr : IInternalSettings
{
	private readonly string BAD_TYPE = "Bad input parameter: '{0}' cannot be converted to type '{1}'";
	private readonly string COMMENT = "#";
	private readonly string CONFIG_FILE_NAME = "config.txt";
	private readonly string ERROR_CAPTION = "Error in config.txt";
	private readonly string ERROR_PREFIX = "Error processing internal setting: ";
	private readonly string ERROR_SUFFIX = "\r\n\r\nIgnoring this setting.";
	private readonly List<NameValuePair> mActiveSettings = new List<NameValuePair>();
	/// <summary>
	/// This list is static and shared by every instance. Registrations made through AddProperty
	/// stay for the life of the process, and duplicates are kept, so the first match by published
	/// name wins.
	/// </summary>
	private static readonly List<AteType.PluginPropertyInfo> mAppProperties = new List<AteType.PluginPropertyInfo>();

	/// <summary>
	/// This is the single shared instance returned by I.
	/// </summary>
	private static readonly InternalSettingsMgr sInstance = new InternalSettingsMgr();

	#region Public Properties

	public static InternalSettingsMgr I
	{
		get { return sInstance; }
	}

	public List<NameValuePair> ActiveSettings
	{
		get { return mActiveSettings; }
	}

	public void AddProperty(string publishedName, Object owner, string actualName)
	{
		mAppProperties.Add(new AteType.PluginPropertyInfo(publishedName, owner, actualName));
	}

#endregion
	
	public struct NameValuePair
	{
		private readonly string mName;
		private readonly string mValue;

		internal NameValuePair(string name, string value)
		{
			mName = name;
			mValue = value;
		}

		#region Public Properties

		public string Name
		{
			get { return mName; }
		}

		public string Value
		{
			get { return mValue; }
		}

#endregion
		
	}

	#region Private Methods


	private void mReportPropertySetError(string ownerName, string errorMessage)
	{
	  string message = ERROR_PREFIX + "(" + ownerName + ")\r\n" + errorMessage + ERROR_SUFFIX;
	  // This is a modal box. Each bad line blocks until dismissed, and processing continues with
	  // the next line.
	  MessageBox.Show(message, ERROR_CAPTION);
	}

	private void mReportPropertyDoesNotExist(string ownerName, NameValuePair NameValuePair)
	{
		mReportPropertySetError(ownerName, "Property '" + NameValuePair.Name + "' does not exist. \r\nNote: Property names are case sensitive.");
	}

	/// <summary>
	/// An absent file yields an empty list, so no dialogs appear.
	/// </summary>
	private List<NameValuePair> mParseInternalSettings(string assemblyPath)
	{
		List<NameValuePair> nameValuePairs = new List<NameValuePair>();
		string fileName = Path.Combine(assemblyPath, CONFIG_FILE_NAME);

		if (!File.Exists(fileName)) return nameValuePairs;

		using (StreamReader reader = new StreamReader(fileName))
		{
			while (!reader.EndOfStream)
			{
				string line = reader.ReadLine();

				// Tabs become spaces and the line is split on single spaces. "Name  5" with two
				// spaces gives an empty second token, and that line is skipped. Anything after the
				// second token is ignored, and leading whitespace gives an empty name, so the line
				// is dropped.
				string cleanedLine = line.Replace('\t', ' ');
				string[] pair = cleanedLine.Split(' ');

				string name = pair[0].Trim();

				// Split always returns at least one element, so pair[0] is safe before the length
				// check. A line whose first token starts with "#" is a comment.
				if (name.Length <= 0 || name.StartsWith(COMMENT)) continue;

				if (pair.Length < 2) continue;

				string value = pair[1].Trim();

				// A value that starts with "#" drops the whole line, so a name with only a
				// trailing comment is ignored.
				if (value.Length <= 0 || value.StartsWith(COMMENT)) continue;

				nameValuePairs.Add(new NameValuePair(name, value));
			}
		}

		return nameValuePairs;
	}

	private bool mIsFwProperty(string command)
	{
		// This matches public properties of this class by exact, case-sensitive name. That is why
		// the not-exist message mentions case.
		foreach (PropertyInfo pi in GetType().GetProperties())
		{
			if (pi.Name == command) return true;
		}
		return false;
	}

	private static bool mIsAppProperty(string command)
	{
		foreach (AteType.PluginPropertyInfo pi in mAppProperties)
		{
			// Registrations whose property was not found are skipped, so they never match and
			// never reach SetValue.
			if (pi.Property == null) continue;
			if (pi.PublishedName == command) return true;
		}
		return false;
	}

	private static object mGetAppPropertyOwner(string command)
	{
		foreach (AteType.PluginPropertyInfo pi in mAppProperties)
		{
			if (pi.Property == null) continue;
			if (pi.PublishedName == command) return pi.Owner;
		}
		return null;
	}

	private PropertyInfo mGetFwPropertyInfo(string command)
	{
		foreach (PropertyInfo pi in GetType().GetProperties())
		{
			if (pi.Name == command) return pi;
		}
		return null;
	}

	private static PropertyInfo mGetAppPropertyInfo(string command)
	{
		foreach (AteType.PluginPropertyInfo pi in mAppProperties)
		{
			if (pi.Property == null) continue;
			if (pi.PublishedName == command) return pi.Property;
		}
		return null;
	}

	/// <summary>
	/// The text is converted to the property's type. Conversion failures become a BAD_TYPE
	/// message in errorMessage instead of an exception.
	/// </summary>
	private bool mSetProperty(PropertyInfo propertyInfo, Object propertyOwner, string propertyValue, ref string errorMessage)
	{
		bool success = true;
		Object convertedValue = new Object();
		Type desiredType = propertyInfo.PropertyType;

		// Convert.ChangeType parses an int or a bool as int.Parse and bool.Parse do.
		try
		{
			convertedValue = Convert.ChangeType(propertyValue, desiredType);
		}
		catch (Exception)
		{
			success = false;
		}

		// Value could not be converted to the right type.
		if (success == false)
		{
			errorMessage = string.Format(BAD_TYPE, propertyValue, desiredType);
			return false;
		}

		// With a Type as owner, the static property is set.
		propertyInfo.SetValue(propertyOwner, convertedValue, null);
		// The property's actual name is recorded, not its published name, and only after a
		// successful set.
		ActiveSettings.Add(new NameValuePair(propertyInfo.Name, propertyValue));
		return true;
	}
	#endregion

	#region IInternalSettings Members

	private bool mAnalyzeTimeouts;
	private int mTraceTestStepFlow;
	private bool mExposeInternalVariables;
	private bool mForceReleaseLookAndFeel;
	private bool mGenerateRemoteInfoDocs;
	private bool mNoScope;
    private bool mPrintAllConfigInfo;
	private bool mInhibitScreenCapture;
	private bool mDisableUserDefinedLimits;
	
	/// <summary>
	/// This re-reads the file. Every line whose name is not a framework property shows a not-exist
	/// dialog, including lines meant for plugins.
	/// </summary>
	public void ProcessFwSettings(string assemblyPath)
	{
		List<NameValuePair> nameValuePairs = mParseInternalSettings(assemblyPath);

		foreach (var pair in nameValuePairs)
		{
			// The message is reset per line so an earlier error text does not carry over.
			string errorMessage = string.Empty;

			if (mIsFwProperty(pair.Name))
			{
				PropertyInfo pi = mGetFwPropertyInfo(pair.Name);
				bool success = mSetProperty(pi, this, pair.Value, ref errorMessage);

				if (!success)
				{
					mReportPropertySetError("FW", errorMessage);
				}
			}
			else
			{
				mReportPropertyDoesNotExist("FW", pair);
			}

		}
	}

	/// <summary>
	/// This reads the same file again on its own. Framework names are rejected here, so each line
	/// is handled by only one of the two passes.
	/// </summary>
	public void ProcessAppSettings(string assemblyPath)
	{
		List<NameValuePair> nameValuePairs = mParseInternalSettings(assemblyPath);
		foreach (var pair in nameValuePairs)
		{
			string errorMessage = string.Empty;

			//Aardvarks (AteListener) may publish properties that collide with FW properties. Check this first.
			if (mIsFwProperty(pair.Name))
			{
				mReportPropertySetError("App", "Property name '" + pair.Name +"' is reserved for use by the framework. See the file config_template.txt for a list of all FW settings." );
				continue;
			}

			if (mIsAppProperty(pair.Name))
			{
				PropertyInfo pi = mGetAppPropertyInfo(pair.Name);
				// The owner and property come from separate scans, but both take the first
				// non-null registration with this name, so they belong together.
				Object owner = mGetAppPropertyOwner(pair.Name);
				bool success = mSetProperty(pi, owner, pair.Value, ref errorMessage);
				if (!success)
				{
					mReportPropertySetError("App", errorMessage);
				}
			}
			else
			{
				mReportPropertyDoesNotExist("App", pair);
			}
		}
	}

#endregion

#region IInternalSettings Members
	/// <summary>
	/// True when the Look and feel of the application must be reset even in absehnce of command
	/// line reset option. 
	/// </summary>
	public bool ForceReleaseLookAndFeel
	{
		get { return mForceReleaseLookAndFeel; }
		internal set { mForceReleaseLookAndFeel = value; }
	}

    public bool GenerateRemoteInfoDocs
    {
        get { return mGenerateRemoteInfoDocs; }
        internal set { mGenerateRemoteInfoDocs = value; }
    }

    public bool PrintAllConfigInfo
    {
        get { return mPrintAllConfigInfo; }
        internal set { mPrintAllConfigInfo = value; }
    }

	public bool InhibitScreenCapture
	{
		get { return mInhibitScreenCapture; }
		internal set { mInhibitScreenCapture = value; }
	}

	public bool AnalyzeTimeouts
	{
		get { return mAnalyzeTimeouts; }
		internal set { mAnalyzeTimeouts = value; }
	}

	public int TraceTestStepFlow
	{
		get { return mTraceTestStepFlow; }
		internal set { mTraceTestStepFlow = value; }
	}

	public bool ExposeInternalVariables
	{
	  get { return mExposeInternalVariables; }
	  internal set { mExposeInternalVariables = value; }
	}

	public bool NoScope
	{
	  get { return mNoScope; }
	  internal set { mNoScope = value; }
	}

	/// <summary>
	/// True when user-defined limit sets are turned off.
	/// </summary>
	public bool DisableUserDefinedLimits
	{
	  get { return mDisableUserDefinedLimits; }
	  internal set { mDisableUserDefinedLimits = value; }
	}

#endregion
	
} // Class InternalSettingsMgr
#endregion

#region IInternalSettings Definition
public interface IInternalSettings
{
	/// <summary>
	/// True when the Look and feel of the application must be reset even in absence of command
	/// line reset option. 
	/// </summary>
	bool ForceReleaseLookAndFeel { get; }

  	bool GenerateRemoteInfoDocs { get; }

    bool PrintAllConfigInfo { get; }

	bool InhibitScreenCapture {get;}

	bool AnalyzeTimeouts { get; }

	int TraceTestStepFlow { get; }

	bool NoScope { get; }

	bool ExposeInternalVariables { get; }

	void AddProperty(string publishedName, Object owner, string actualName);
}

#endregion
}
