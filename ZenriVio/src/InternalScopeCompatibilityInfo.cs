using System;

namespace ZenriVio
{
	/// <summary>
	/// ScopeCompatibilityInfo parsed: the lowest Infiniium software version a frame needs.
	/// The default object sets no minimum.
	/// </summary>
	public class InternalScopeCompatibilityInfo
	{
		public InternalScopeCompatibilityInfo()
			: this(new Version(0, 0))
		{
		}

		public InternalScopeCompatibilityInfo(Version minInfiniiumVersion)
		{
			MinInfiniiumVersion = minInfiniiumVersion;
		}

		public Version MinInfiniiumVersion { get; private set; }
	}
}
