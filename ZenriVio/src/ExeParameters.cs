/*
 * Holds startup settings with built-in defaults, exposed through plain get/set properties, plus
 * two flags derived from the stored address and application path.
 */
using System;

namespace ZenriVio
{
	public class ExeParameters
	{
		private const string DEFAULT_ADDRESS = "localhost";

		public ExeParameters()
		{}

		public string ScopeAddress
		{
			set { mScopeAddress = value; }
			get { return mScopeAddress; }
		}

		public string SupportPath
		{
			set { mSupportPath = value; }
			get { return mSupportPath; }
		}

		public string AppPath
		{
			set { mAppPath = value; }
			get { return mAppPath; }
		}

		/// <summary>
		/// Compares ordinally against "localhost", so "LOCALHOST" or null both count as specified.
		/// </summary>
		public bool AddressSpecified
		{ get { return mScopeAddress != DEFAULT_ADDRESS; } }

		/// <summary>
		/// The default empty path gives false; any non-empty AppPath gives true.
		/// </summary>
		public bool DevelopmentEnvironment
		{ get { return !string.IsNullOrEmpty(mAppPath); } }

		public string HardwareProfile
		{
			// Stored lower-cased, so "Infiniium" reads back as "infiniium"; assigning null throws
			// NullReferenceException.
			set { mHardwareProfile = value.ToLower(); }
			get { return mHardwareProfile; }
		}

		public string GenerateDocsOnly
		{
			set { mGenerateDocsOnly = value; }
			get { return mGenerateDocsOnly; }
		}

		public string NoScope
		{
			set { mNoScope = value; }
			get { return mNoScope; }
		}

		public bool IgnorePreviousCrash
		{
			set { mIgnorePreviousCrash = value; }
			get { return mIgnorePreviousCrash; }
		}

		private string mScopeAddress = DEFAULT_ADDRESS;
		private string mAppPath      = string.Empty;
		private string mSupportPath  = string.Empty;
		private string mHardwareProfile = "infiniium";
		/// <summary>
		/// These two flags default to the string "false" rather than a bool.
		/// </summary>
		private string mGenerateDocsOnly = "false";
		private string mNoScope = "false";
		private bool   mIgnorePreviousCrash;
	}
}
