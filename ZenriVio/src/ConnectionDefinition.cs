using System;
using System.Xml.Serialization;
using TestStepLib;

namespace ZenriVio
{
	/// <summary>
	/// One physical connection set-up of connections.xml: the tag tests name it by, the name the
	/// user sees, the HTML page with the instructions, the configuration values that hold while it
	/// is in place ("name=value,name=value") and the scope commands that show its waveform.
	/// </summary>
	public class ConnectionDefinition
	{
		public string Tag;
		public string LongUserName;
		public string HtmlInstructions;
		public string ConfigVars;
		public string ViewCommands;

		/// <summary>
		/// Puts this connection's configuration values into Config, so that the instruction page
		/// and the tests see them.
		/// </summary>
		public void SetConfigVariables()
		{
			if (string.IsNullOrEmpty(ConfigVars))
			{
				return;
			}
			foreach (string pair in ConfigVars.Split(','))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0)
				{
					Config.GetInstance().SetVariable(pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim());
				}
			}
		}

		/// <summary>
		/// Sends the connection's view commands (";"-separated, with evaluator substitution) to the
		/// scope; with none, just lets the scope run.
		/// </summary>
		public static void ViewWaveform(ConnectionDefinition connection, Evaluator eval)
		{
			AgtAppUtilClass.Sicl scope = IOManager.I.Scope;
			if (connection == null || string.IsNullOrEmpty(connection.ViewCommands))
			{
				scope.Output(":RUN");
				return;
			}
			foreach (string cmd in connection.ViewCommands.Split(';'))
			{
				if (cmd.Trim().Length > 0)
				{
					scope.Output(eval.SubstituteVars(cmd.Trim()));
				}
			}
		}
	}
}
