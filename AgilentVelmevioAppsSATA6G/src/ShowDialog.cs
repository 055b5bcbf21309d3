/*
 * Shows test instructions to the operator. In a local session an HTML instruction form is opened
 * on its own STA thread. In a remote session the substituted ShowText is shown as an informational
 * message instead, unless it is empty. The step returns true without calling the base step.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using TestStepLib.Steps;
using System.Threading;
using AgtAppUtilClass;

namespace Agilent.Velmevio.Apps.SATA6G
{
    public class ShowDialog : TestStep
    {
        public string HtmlInstructions = "";
        public string ShowText = "";
        public ShowDialog()
        {
        }

        [STAThread]
        public void ThreadProc()
        {
            TestStepLib.Settings s = TestStepLib.Settings.GetInstance();
            // The substituted path and the test configuration directory go to Utils.GetFile to
            // locate the HTML file.
            string dlgHtmlFullPath = Eval.SubstituteVars(HtmlInstructions);
            string file = AgtAppUtilClass.Utils.GetFile(s.GetTestConfigDir(), dlgHtmlFullPath);

            UserInstructions frm = new UserInstructions(file);
            frm.SetTitle = "Test Instructions for " + mTest.Header.Name;
            frm.ShowDialog();
            frm.Close();
        }



        public override bool ImplementPerformStep()
        {
            string showText = Eval.SubstituteVars(ShowText);
            if (!RemoteAppUtils.IsRemote)
            {
                Thread newThread = new Thread(new ThreadStart(ThreadProc));
                // Windows Forms dialogs need a single-threaded apartment, so the state is set
                // before Start. Join blocks the test until the form closes.
                newThread.SetApartmentState(ApartmentState.STA);
                newThread.Start();
                newThread.Join();
            }
            else if (RemoteAppUtils.IsRemote)
            {
                if (showText != "")
                {
                    UserMsg.Tell(showText, UserMsg.EMsgType.Informational);
                }
            }
            return true;
        }
    }
}
