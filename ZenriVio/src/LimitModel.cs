using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Agilent.Velmevio.AppFW.Basics;
using AgtAppUtilClass;
using TestStepLib;
using TestStepLib.Objects;
using TestStepLib.Steps;

namespace ZenriVio
{
	/// <summary>
	/// A view of a LimitModel: told when the model changed.
	/// </summary>
	public interface LimitView
	{
		void UpdateFromModel(LimitModel.UpdateType updateType);
	}

	/// <summary>
	/// Compliance limit sets (*.lim, a serialized TestLimitSet). The official sets are the files
	/// in Settings.LimitSetDir, named by their file name; any other file is a user set. The
	/// statics read sets and compare them with reported results; an instance is the model of
	/// the limit-set editor: one loaded set, edited, then saved under a new file.
	/// </summary>
	public class LimitModel
	{
		public enum UpdateType
		{
			LimitsOnly,
			All
		}

		/// <summary>
		/// The file name of the active limit set's copy in the project folder.
		/// </summary>
		public const string ACTIVE_LIMITSET_STANDARD_FILENAME = "ActiveLimitSet.lim";
		private const string LIMITSET_EXTENSION = ".lim";
		private const string NO_NAME = "(None)";

		private static TestList sTestInfoProvider;
		private static List<string> sDisplayableOfficialLimitSetNames;

		private readonly string mAction;
		private readonly IWin32Window mOwner;
		private readonly List<LimitView> mViews = new List<LimitView>();
		private TestLimitSet mLimitSet = new TestLimitSet();
		private string mLimitSetFullPath = string.Empty;
		private bool mDirty;

		public LimitModel(string action, Form owner)
		{
			mAction = action;
			mOwner = owner;
		}

		#region Statics
		/// <summary>
		/// The tests whose names, descriptions and compliance steps the limits refer to.
		/// </summary>
		public static TestList TestInfoProvider
		{
			set { sTestInfoProvider = value; }
		}

		public static bool UserDefinedLimitsEnabled
		{
			get { return !InternalSettingsMgr.I.DisableUserDefinedLimits; }
		}

		/// <summary>
		/// The official limit sets: the .lim files of the limit-set folder, by name.
		/// </summary>
		public static List<string> OfficialLimitSetNames
		{
			get
			{
				List<string> names = new List<string>();
				string dir = Settings.GetInstance().LimitSetDir;
				if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
				{
					foreach (string file in Directory.GetFiles(dir, "*" + LIMITSET_EXTENSION))
					{
						names.Add(Path.GetFileNameWithoutExtension(file));
					}
				}
				names.Sort(StringComparer.OrdinalIgnoreCase);
				return names;
			}
		}

		/// <summary>
		/// The official sets offered to the user; all of them until set otherwise.
		/// </summary>
		public static List<string> DisplayableOfficialLimitSetNames
		{
			get { return sDisplayableOfficialLimitSetNames ?? OfficialLimitSetNames; }
			set { sDisplayableOfficialLimitSetNames = value; }
		}

		public static bool IsOfficial(string name)
		{
			return !string.IsNullOrEmpty(name) && OfficialLimitSetNames.Contains(name, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Reads a limit set file; a file that can't be read gives an empty set, which is not valid.
		/// </summary>
		public static TestLimitSet GetLimitSet(string path)
		{
			try
			{
				using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					TestLimitSet set = (TestLimitSet)new XmlSerializer(typeof(TestLimitSet)).Deserialize(fs);
					return set ?? new TestLimitSet();
				}
			}
			catch (Exception e)
			{
				UserMsg.WriteToLog("Could not read limit set " + path + ": " + e.Message);
				return new TestLimitSet();
			}
		}

		/// <summary>
		/// The tests whose reported limits differ from the ones the limit set would give them. A
		/// test's new limits are described as its compliance step would describe them with the
		/// set's pass limits and precision.
		/// </summary>
		public static List<int> GetTestIdsOfIncompatibleResults(List<TestIdLimitsPair> reported, TestLimitSet limitSet)
		{
			List<int> ids = new List<int>();
			foreach (TestIdLimitsPair pair in reported)
			{
				TestLimit limit = limitSet.GetTestLimit(pair.TestId);
				if (limit == null || !limit.OverwriteLimits)
				{
					continue;
				}
				string newLimits = mDescribeLimits(pair.TestId, limit);
				if (newLimits != null && newLimits != pair.Limits)
				{
					ids.Add(pair.TestId);
				}
			}
			return ids;
		}

		public static bool AreResultsCompatibleWithLimitSet(List<TestIdLimitsPair> reported, TestLimitSet limitSet)
		{
			return GetTestIdsOfIncompatibleResults(reported, limitSet).Count == 0;
		}

		private static string mDescribeLimits(int testId, TestLimit limit)
		{
			if (sTestInfoProvider == null)
			{
				return null;
			}
			Test test = sTestInfoProvider.GetTest(testId);
			ComplianceStep cs = test == null ? null : test.GetLastComplianceStep();
			if (cs == null)
			{
				return null;
			}
			ComplianceLimits oldLimits = cs.PassLimits;
			string oldPrecision = cs.PrecisionLevel;
			try
			{
				cs.PassLimits = limit.PassLimits;
				if (!string.IsNullOrEmpty(limit.PrecisionLevel))
				{
					cs.PrecisionLevel = limit.PrecisionLevel;
				}
				Evaluator eval = Evaluator.Instance;
				return eval.SubstituteVars(cs.GetTestDescriptor(eval, cs));
			}
			finally
			{
				cs.PassLimits = oldLimits;
				cs.PrecisionLevel = oldPrecision;
			}
		}
		#endregion

		#region Limit set files
		/// <summary>
		/// Asks the user for a limit set file; empty when the user cancels.
		/// </summary>
		public string GetLimitSetFullPathFromUser()
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Title = (string.IsNullOrEmpty(mAction) ? string.Empty : mAction + " ") + "Limit Set";
				dialog.Filter = "Limit sets (*" + LIMITSET_EXTENSION + ")|*" + LIMITSET_EXTENSION;
				string dir = Settings.GetInstance().LimitSetDir;
				if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
				{
					dialog.InitialDirectory = dir;
				}
				if (dialog.ShowDialog(mOwner) != DialogResult.OK)
				{
					return string.Empty;
				}
				return dialog.FileName;
			}
		}

		public string GetOfficialLimitSetFullPath(string name)
		{
			if (!IsOfficial(name))
			{
				throw new ArgumentException("There is no official limit set named '" + name + "'.");
			}
			return Path.Combine(Settings.GetInstance().LimitSetDir, name + LIMITSET_EXTENSION);
		}
		#endregion

		#region Editing
		public void RegisterObserver(LimitView view)
		{
			mViews.Add(view);
		}

		public TestLimitSet LimitSet
		{
			get { return mLimitSet; }
		}

		public string LimitSetName
		{
			get { return mLimitSet.Name; }
		}

		public string LimitSetFullPath
		{
			get { return mLimitSetFullPath; }
		}

		/// <summary>
		/// True when nothing is unsaved or the user agrees to lose it.
		/// </summary>
		public bool IsOkToDiscard()
		{
			if (!mDirty)
			{
				return true;
			}
			return UserMsg.Ask("The limit set has unsaved changes. Discard them?", "Discard Changes?",
				MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button2) == DialogResult.OK;
		}

		public bool LoadLimitSet()
		{
			string path = GetLimitSetFullPathFromUser();
			if (string.IsNullOrEmpty(path))
			{
				return false;
			}
			TestLimitSet set = GetLimitSet(path);
			if (!set.IsValid)
			{
				UserMsg.Tell("The file is not a valid limit set:\n" + path, UserMsg.EMsgType.Error);
				return false;
			}
			mLimitSet = set;
			mLimitSetFullPath = path;
			mDirty = false;
			mNotify(UpdateType.All);
			return true;
		}

		/// <summary>
		/// Takes the edited limit into the set (the limit of the same name).
		/// </summary>
		public void UpdateTestLimit(TestLimit testLimit)
		{
			int index = mLimitSet.TestLimits.FindIndex(l => l.Name == testLimit.Name);
			if (index < 0)
			{
				return;
			}
			mLimitSet.TestLimits[index] = testLimit;
			mDirty = true;
			mNotify(UpdateType.LimitsOnly);
		}

		/// <summary>
		/// The limits must be numbers; a range needs min below max, and a nominal value, where the
		/// limit type needs one, must be a number other than 0 (the margin is divided by it).
		/// </summary>
		public bool AreLimitsValid(string min, string max, string nominal, TestLimit testLimit, ref string reason)
		{
			ComplianceLimits limits = testLimit.PassLimits;
			double dMin = 0, dMax = 0, dNominal;
			if (limits.IsMinType() && !mTryParse(min, out dMin))
			{
				reason = "The minimum '" + min + "' is not a number.";
				return false;
			}
			if (limits.IsMaxType() && !mTryParse(max, out dMax))
			{
				reason = "The maximum '" + max + "' is not a number.";
				return false;
			}
			if (limits.IsMinType() && limits.IsMaxType() && dMin >= dMax)
			{
				reason = "The minimum must be less than the maximum.";
				return false;
			}
			if (limits.NominalValueRequired() && !string.IsNullOrEmpty(nominal))
			{
				if (!mTryParse(nominal, out dNominal) || dNominal == 0)
				{
					reason = "The nominal value must be a number other than 0.";
					return false;
				}
			}
			return true;
		}

		private static bool mTryParse(string text, out double value)
		{
			return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
		}

		/// <summary>
		/// A set is saved only with a name of its own (not an official set's) and valid limits.
		/// </summary>
		public bool IsOkayToSave(ref string reason)
		{
			string name = (mLimitSet.Name ?? string.Empty).Trim();
			if (name.Length == 0 || name == NO_NAME)
			{
				reason = "Please give the limit set a name.";
				return false;
			}
			if (IsOfficial(name))
			{
				reason = "'" + name + "' is the name of an official limit set. Please give the limit set a name of its own.";
				return false;
			}
			List<string> invalid = mLimitSet.TestLimits.Where(l => !l.IsValid).Select(l => l.Name).ToList();
			if (invalid.Count > 0)
			{
				reason = "These limits are not complete: " + string.Join(", ", invalid.ToArray());
				return false;
			}
			return true;
		}

		public void SaveAs(string path)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				new XmlSerializer(typeof(TestLimitSet)).Serialize(fs, mLimitSet);
			}
			mLimitSetFullPath = path;
			mDirty = false;
			mNotify(UpdateType.All);
		}

		public TestNameIdDescr GetTestNameIdDescr(int id)
		{
			Test test = sTestInfoProvider == null ? null : sTestInfoProvider.GetTest(id);
			if (test == null)
			{
				return new TestNameIdDescr("Test " + id, id, string.Empty);
			}
			return new TestNameIdDescr(test.Header.Name, id, test.Header.Description);
		}

		/// <summary>
		/// Replaces a multi-test limit by one limit per entry of the lists (name, description, test
		/// IDs), each with the original's limits.
		/// </summary>
		public void SplitTestLimit(TestLimit testLimit, List<string> names, List<string> descriptions, List<string> testIds)
		{
			int index = mLimitSet.TestLimits.IndexOf(testLimit);
			if (index < 0)
			{
				return;
			}
			mLimitSet.TestLimits.RemoveAt(index);
			for (int i = 0; i < names.Count; i++)
			{
				TestLimit part = mCopy(testLimit);
				part.Name = names[i];
				part.Description = descriptions[i];
				part.ID = testIds[i];
				mLimitSet.TestLimits.Insert(index + i, part);
			}
			mDirty = true;
			mNotify(UpdateType.All);
		}

		/// <summary>
		/// Replaces the limits by one limit covering all their tests, with the base limit's limits,
		/// where the first of them stood.
		/// </summary>
		public void CombineTestLimits(List<TestLimit> testLimits, TestLimit baseTestLimit, string name, string description)
		{
			TestLimit combined = mCopy(baseTestLimit);
			combined.Name = name;
			combined.Description = description;
			combined.ID = string.Join(",", testLimits.Select(l => l.ID).ToArray());
			int index = testLimits.Select(l => mLimitSet.TestLimits.IndexOf(l)).Where(i => i >= 0).DefaultIfEmpty(mLimitSet.TestLimits.Count).Min();
			foreach (TestLimit limit in testLimits)
			{
				mLimitSet.TestLimits.Remove(limit);
			}
			mLimitSet.TestLimits.Insert(Math.Min(index, mLimitSet.TestLimits.Count), combined);
			mDirty = true;
			mNotify(UpdateType.All);
		}

		private static TestLimit mCopy(TestLimit limit)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(TestLimit));
			using (MemoryStream ms = new MemoryStream())
			{
				serializer.Serialize(ms, limit);
				ms.Position = 0;
				return (TestLimit)serializer.Deserialize(ms);
			}
		}

		private void mNotify(UpdateType updateType)
		{
			foreach (LimitView view in mViews)
			{
				view.UpdateFromModel(updateType);
			}
		}
		#endregion
	}
}
