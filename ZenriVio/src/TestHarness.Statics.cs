/*
 * Static state shared across TestHarness: the single instance reference, the last selected
 * ReportedTest, and fixed recovery and summary captions.
 */
using System.Runtime;
using System.Security;
using System.Windows.Forms;

using TestStepLib;
using TestStepLib.Customizations;

using ZenriVio.Framework;

namespace ZenriVio
{
	public partial class TestHarness : Form, IMRUClient, IFrameworkExtension, IAnalysis, ITests
	{
		// singleton pattern
		private static TestHarness s_obj = null;
		internal static readonly string RECOVERY_MSG = "Saving recovery data";

		private static ReportedTest sLastSelected = null;
		/// <summary>
		/// Not readonly, unlike RECOVERY_MSG, so it can be reassigned.
		/// </summary>
		private static string        SUMMARY_TAB_CAPTION = "Summary";
	}
}
