using System;
using System.Collections.Generic;
using System.Linq;
using ZenriVio.Framework;

namespace ZenriVio
{
	/// <summary>
	/// Checks the scope's installed options (the parsed *OPT? reply) against the options an
	/// application needs (AppInfo.ScopeOptions). An alternative is present when all of its options
	/// are; the required options are present when every AlwaysRequired option is and, if the app
	/// names RequiredAlternatives, at least one of them is.
	/// </summary>
	public class ScopeOptionValidator : IScopeOption
	{
		private readonly List<string> mInstalledOptions = new List<string>();
		private ScopeOptions mScopeOptions;
		private bool mRequiredOptionsPresent = true;
		private string mMissingLicenseMessage = string.Empty;

		public void ProcessScopeOptions(IEnumerable<string> installedOptions, ScopeOptions scopeOptions)
		{
			mInstalledOptions.Clear();
			if (installedOptions != null)
			{
				foreach (string opt in installedOptions)
				{
					if (!string.IsNullOrEmpty(opt))
					{
						mInstalledOptions.Add(opt.Trim());
					}
				}
			}
			mScopeOptions = scopeOptions;
			mRequiredOptionsPresent = true;
			mMissingLicenseMessage = string.Empty;
			if (mScopeOptions == null)
			{
				return;
			}
			if (!mScopeOptions.Valid)
			{
				throw new ArgumentException("The application's scope options are not valid:\n\n" + mScopeOptions.InvalidReason);
			}

			string message = string.Empty;
			foreach (string opt in mScopeOptions.AlwaysRequiredList)
			{
				if (!IsOptionPresent(opt))
				{
					mRequiredOptionsPresent = false;
					message += "    " + mFriendlyName(opt) + "\n";
				}
			}

			Alternative[] alternatives = mScopeOptions.RequiredAlternatives;
			if (alternatives != null && alternatives.Length > 0 && !alternatives.Any(a => mIsPresent(a)))
			{
				mRequiredOptionsPresent = false;
				message += "    One of:\n";
				foreach (Alternative alt in alternatives)
				{
					message += "        " + string.Join(" + ", alt.OptionsList.Select(o => mFriendlyName(o)).ToArray()) + "\n";
				}
			}

			if (!mRequiredOptionsPresent)
			{
				mMissingLicenseMessage = "This application requires the following scope options, which are not installed:\n\n" + message +
					"\nClick OK to run in demo mode, or Cancel to exit.";
			}
		}

		public bool RequiredOptionsPresent
		{
			get { return mRequiredOptionsPresent; }
		}

		public string MissingLicenseMessage
		{
			get { return mMissingLicenseMessage; }
		}

		public bool IsOptionPresent(string option)
		{
			return mInstalledOptions.Any(o => string.Equals(o, option.Trim(), StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Looks the name up among the required, then the optional alternatives; an unknown name
		/// is not present.
		/// </summary>
		public bool IsAlternativePresent(string alternativeName)
		{
			if (mScopeOptions == null)
			{
				return false;
			}
			IEnumerable<Alternative> all = (mScopeOptions.RequiredAlternatives ?? new Alternative[0])
				.Concat(mScopeOptions.OptionalAlternatives ?? new Alternative[0]);
			Alternative alt = all.FirstOrDefault(a => a.Name == alternativeName);
			return alt != null && mIsPresent(alt);
		}

		private bool mIsPresent(Alternative alt)
		{
			return alt.OptionsList.Count > 0 && alt.OptionsList.All(o => IsOptionPresent(o));
		}

		private string mFriendlyName(string opt)
		{
			string friendly = mScopeOptions.OptionFriendlyMapDict[opt];
			return string.IsNullOrEmpty(friendly) ? opt : friendly + " (" + opt + ")";
		}
	}
}
