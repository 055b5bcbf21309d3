/*
 * Declares a delegate that maps an ASL version to a data-format characteristic, and the
 * view-manager contract for showing dialogs, setting tooltips and marking the application dirty.
 */
using System;
using System.Windows.Forms;

namespace ZenriVio.Framework
{
    public delegate TestStepLib.Transforms.DataFormatConverter.Characteristic AslProjectVerifier(Version aslVersion);
}

public interface IViewManager
{
    int ShowTrials { get; set; }
    DialogResult ShowDialog(System.Windows.Forms.Form dialog);

    void SetSetupTabToolTipText(Control control, string toolTipText);

    void RegisterCustomDialogToolTip(ContainerControl dialog, out ToolTip toolTip);

    void SetCustomDialogToolTipText(ContainerControl dialog, Control control, string toolTipText);
    
    void MarkAppDirty();
}
