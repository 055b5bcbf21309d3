using System.Windows.Forms;
using TestStepLib;

namespace ZenriVio.Framework
{
	/// <summary>
	/// The framework's services for plug-ins and dialogs: IO is the I/O manager (scope and other
	/// instrument connections), View the view manager (dialogs and their tooltips), TestPlan the
	/// test-plan manager.
	/// </summary>
	public static class FW
	{
		public static IOManager IO
		{
			get { return IOManager.I; }
		}

		public static ITestPlanManager TestPlan
		{
			get { return TestStepLib.TestPlan.TestPlanMgr.I; }
		}

		public static class View
		{
			public static DialogResult ShowDialog(Form dialog)
			{
				return global::ViewManager.I.ShowDialog(dialog);
			}

			public static void RegisterCustomDialogToolTip(ContainerControl dialog, out ToolTip toolTip)
			{
				global::ViewManager.I.RegisterCustomDialogToolTip(dialog, out toolTip);
			}

			public static void SetCustomDialogToolTipText(ContainerControl dialog, Control control, string toolTipText)
			{
				global::ViewManager.I.SetCustomDialogToolTipText(dialog, control, toolTipText);
			}
		}
	}
}
