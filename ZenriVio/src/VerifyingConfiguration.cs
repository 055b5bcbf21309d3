using System;
using TestStepLib;

namespace ZenriVio
{
	/// <summary>
	/// Scope facts that the report and the configuration show, taken from the scope itself.
	/// </summary>
	public static class VerifyingConfiguration
	{
		/// <summary>
		/// Splits an *IDN? reply ("maker,model,serial,software version") into the model, serial
		/// number and software version configuration values. Fields the reply lacks keep their
		/// values.
		/// </summary>
		public static void SetScopeInfoConfigs(string idn)
		{
			Config config = Config.GetInstance();
			string reply = (idn ?? string.Empty).Trim();
			config.IdnString = reply;
			string[] parts = reply.Split(',');
			if (parts.Length > 1)
			{
				config.ModelNumber = parts[1].Trim();
			}
			if (parts.Length > 2)
			{
				config.SerialNumber = parts[2].Trim();
			}
			if (parts.Length > 3)
			{
				config.InfiniiumSWVersion = parts[3].Trim();
			}
		}

		/// <summary>
		/// Switches the scope's super-frame mode (the scope's own display hidden while the
		/// application drives it) on or off.
		/// </summary>
		public static void SuperFrameMode(bool on)
		{
			IOManager.I.Scope.Output(":SYSTem:SFRame " + (on ? "ON" : "OFF"));
		}
	}
}
