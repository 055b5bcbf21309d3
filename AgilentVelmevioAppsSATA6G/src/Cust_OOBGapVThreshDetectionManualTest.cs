/*
 * Asks the operator to confirm by eye whether a device responded to, or rejected, an OOB stimulus,
 * after sending ":DIG" to the scope. The Yes/No/Cancel answer becomes two public flags.
 * OOBResponseRejectStatus is 0 for pass and 1 for fail. OOBAutoManual is 1 when the operator chose
 * automated testing. Errors are shown to the user and swallowed, and the step always returns true.
 */
using System;
using TestStepLib.Steps;
using System.Windows.Forms;
using ZenriVio.Framework;

namespace Agilent.Velmevio.Apps.SATA6G
{
    public class Cust_OOBGapVThreshDetectionManualTest : TestStep
    {
        private AgtAppUtilClass.Sicl ScopeIO;
        private DialogResult YesNoCancel;
        private string device = "";
        private string responseReject = "";
        private string OOBStimulus = "";
        /// <summary>
        /// Defaults are fail (status 1) in manual mode (0), so an error or a skipped question
        /// leaves a failing result.
        /// </summary>
        public double OOBAutoManual = 0;
        public double OOBResponseRejectStatus = 1;

        /// <summary>
        /// This constructor leaves responseReject empty, which matches neither branch below, so no
        /// question is asked and the flags keep their values.
        /// </summary>
        public Cust_OOBGapVThreshDetectionManualTest()
        {
        }

        public Cust_OOBGapVThreshDetectionManualTest(string device, string responseReject, string OOBStimulus)
        {
            this.device = device;
            this.responseReject = responseReject;
            this.OOBStimulus = OOBStimulus;
        }

        public override bool ImplementPerformStep()
        {
            ManualVerificationDialog();

            return true;
        }

        public void ManualVerificationDialog()
        {
            try
            {


                ScopeIO = ZenriVio.Framework.FW.IO.Scope;
                ScopeIO.Output(":DIG");

                // The match on "RESPONSE" or "REJECT" ignores case. Any other value skips the
                // question, and YesNoCancel keeps its earlier value, None on first use.
                if (responseReject.ToUpper() == "RESPONSE")
                {
                    YesNoCancel = AgtAppUtilClass.UserMsg.Ask("Please manually verify that the\n" + device + " responded consistently to In-Specification " + OOBStimulus +
                        "\nYes = Pass, No = Fail, Cancel = Automated Testing", "OOB Detection Manual Test", MessageBoxButtons.YesNoCancel, MessageBoxDefaultButton.Button1);
                }
                else if (responseReject.ToUpper() == "REJECT")
                {
                    YesNoCancel = AgtAppUtilClass.UserMsg.Ask("Please manually verify that the\n" + device + " does not respond(reject) consistently to Out-of-Specification " + OOBStimulus +
                        "\nYes = Pass, No = Fail, Cancel = Automated Testing", "OOB Detection Manual Test", MessageBoxButtons.YesNoCancel, MessageBoxDefaultButton.Button1);
                }

                if (YesNoCancel == DialogResult.Yes)
                {
                    OOBResponseRejectStatus = 0;
                    OOBAutoManual = 0;
                }
                else if (YesNoCancel == DialogResult.No)
                {
                    OOBResponseRejectStatus = 1;
                    OOBAutoManual = 0;
                }
                else if (YesNoCancel == DialogResult.Cancel)
                {
                    // Cancel changes only OOBAutoManual and leaves OOBResponseRejectStatus as it
                    // was.
                    OOBAutoManual = 1;
                }
            }
            catch (Exception e)
            {
                AgtAppUtilClass.UserMsg.Tell("Error From: Cust_OOBGapDetectionManualTest", AgtAppUtilClass.UserMsg.EMsgType.Error);
            }
        }
    }
}
