using System.Linq;
using System.Windows.Forms;
using Agilent.Velmevio.AppFW.Remote.ContextHelp;
using AgtAppUtilClass;
using ZenriVio;
using TestStepLib;

public class ViewManager : IViewManager
{
    // singleton to access this ViewManager class
    private static readonly ViewManager sInstance = new ViewManager();
    private static TestHarness mTestHarness;

    /// <summary>
    /// Single shared instance, created when the class is first used.
    /// </summary>
    public static ViewManager I
    {
        get { return sInstance; }
    }

    public static void SetTestHarness(TestHarness th)
    {
        mTestHarness = th;
    }

    // specifies number of trials to show using ComplianceReporter.ViewFilterExtremeNTrials
    public int ShowTrials
    {
        // Reads and writes the shared reporter setting directly; this class keeps no copy.
        get { return ComplianceReporter.ViewFilterExtremeNTrials; }
        set { ComplianceReporter.ViewFilterExtremeNTrials = value; }
    }

    // show dialog in thread safe manner
    public DialogResult ShowDialog(Form dialog)
    {
        // Forms must be shown from the thread that owns the parent, so off-thread calls are
        // marshalled through Invoke, which blocks until the dialog closes.
        if (Utils.ParentDialog.InvokeRequired)
        {
            object result = Utils.ParentDialog.Invoke(
                    new Agilent.Velmevio.AppFW.Basics.AteDelegate.DialogResultForm(mInUiShowDialog), 
                    new object[] { dialog });
            return (DialogResult)result;
        }

        // Already on the UI thread, so the dialog is shown directly.
        return mInUiShowDialog(dialog);
    }

    // set setup tab widget tooltip text to control and update in tooltip.dat file
    public void SetSetupTabToolTipText(Control control, string toolTipText)
    {
        // Does nothing until the main window exists.
        if (Utils.MainGui == null)
        {
            return;
        }

        // Option sets route their tooltip through their own method rather than the general help
        // manager.
        if (control is PersistentOptionSet)
        {
            PersistentOptionSet optionSet = (PersistentOptionSet)control;
            optionSet.SetContextHelpToolTip(toolTipText);
        }
        else
        {
            ContextHelpMgr.I.SetControlToolTipText(ContextHelpMgr.MAIN_GUI_TYPE_NAME, control, toolTipText);
        }

        // because we are settings tooltip text, use the tooltip data loaded from tooltip.dat
        ContextHelpMgr.I.UpdateContextHelpWithGlobalProperties(control);
    }

    /// <summary>
    /// Register the dialog with ContextHelpMgr so that tooltips text can be set to this
    /// control and update in tooltip.dat file.
    /// </summary>
    /// <param name="dialog">the dialog box in which tooltips will be registered</param>
    /// <param name="toolTip">outputs created ToolTip object of this dialog</param>
    public void RegisterCustomDialogToolTip(ContainerControl dialog, out ToolTip toolTip)
    {
        ContextHelpMgr.I.RegisterControlToolTip(dialog, out toolTip);
    }

    /// <summary>
    /// Set a dynamic tooltip to the control of a RegisteredDialogs instance. This dynamic
    /// tooltip can be adjust dynamically and displayed to the user using this 
    /// SetCustomDialogToolTipText function.
    /// 
    /// Note: This tooltip is not intended for setting static, pre-defined tooltips.  For static
    /// tooltips, use RegisterControlToolTip().  The diference is that RegisterControlToolTip() 
    /// will return a tooltip to set, whereas this function assumes that the tooltip is already 
    /// registered.
    /// </summary>
    /// <param name="dialog">the dialog containing control to set tootip</param>
    /// <param name="control">the control to set tooltip</param>
    /// <param name="toolTipText">the tip to show</param>
    public void SetCustomDialogToolTipText(ContainerControl dialog, Control control, string toolTipText)
    {
        ContextHelpMgr.I.SetControlToolTipText(dialog, control, toolTipText);
    }


	public void MarkAppDirty()
	{
		// Ignored when no test harness has been set.
		if (mTestHarness != null)
			mTestHarness.Dirty = true;
	}

   //////////////////////
    // private functions
    //////////////////////

    // must calls ShowDialog() via Form.Invoke()
    private static DialogResult mInUiShowDialog(Form dialog)
    {
        // Centring on the parent only works because the dialog is shown modally with that owner.
        dialog.StartPosition = FormStartPosition.CenterParent;
        dialog.ShowDialog(Utils.ParentDialog);
        // The result is read after the modal call returns, so it reflects how the user closed the
        // dialog.
        return dialog.DialogResult;    // user can't change this result
    }

    public ViewManager() { }
}
