/*
 * Before OOB tests, asks the operator to take the DUT out of self-test and retimed modes, showing
 * the prompt once per path and remembering this in Config string flags. StartedNonOOBTest chooses
 * which flag guards the prompt, and Cancel ends the remaining tests through CancelTest.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using AgtAppUtilClass;

using TestStepLib;
using TestStepLib.Steps;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Implements AskUserPutDUTIntoOOBMode.
    /// </summary>
    public class Cust_AskUserPutDUTIntoOOBMode: TestStep
    {

        #region Custom attribute properties
        DialogResult PutDUTOOBModeResult;

        Config cfgVar = Config.GetInstance();
        #endregion
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Cust_AskUserPutDUTIntoOOBMode()
            : base()
        {
        }

        /// <summary>
        /// ImplementPerformStep is the main function that is called by the step engine
        /// to run the TestStep and perform verifications
        /// execution of the step
        /// </summary>
        public override bool ImplementPerformStep()
        {
            AskUserPutDUTIntoOOBMode();
            // Always reports success; a cancelled dialog is handled inside through CancelTest
            // rather than by the return value.
            return true;
        }

        #region CustomMethods

        public void AskUserPutDUTIntoOOBMode()
        {

            // Each branch prompts only while its own Done flag is exactly "false", then sets that
            // flag to "true" so later runs of the step skip the dialog. A StartedNonOOBTest value
            // other than "true" or "false", or a Done flag with any other value, shows nothing.
            if (cfgVar.GetVariable("StartedNonOOBTest") == "true")
            {
                if (cfgVar.GetVariable("DoneStartedNonOOBTestResetDUTForOOB") == "false")
                {
                    RESETDUTDialogBox();
                    cfgVar.SetVariable("DoneStartedNonOOBTestResetDUTForOOB", "true");
                }
            }
            else if (cfgVar.GetVariable("StartedNonOOBTest") == "false")
            {
                if (cfgVar.GetVariable("DoneStartedNonOOBTestEqualsFalseResetDUTForOOB") == "true")
                {
                    return;
                }
                if (cfgVar.GetVariable("DoneStartedNonOOBTestEqualsFalseResetDUTForOOB") == "false")
                {
                    RESETDUTDialogBox();
                    cfgVar.SetVariable("DoneStartedNonOOBTestEqualsFalseResetDUTForOOB", "true");
                }
            }
        }

        public void RESETDUTDialogBox()
        {
            PutDUTOOBModeResult = UserMsg.Ask("Please ensure the DUT is not in either Built In Selftest mode or \nFar End Retimed Mode before continue the test. \nSelect OK to continue or Cancel to quit the remaining test(s).", "Set DUT To OOB Mode",
                        MessageBoxButtons.OKCancel,
                        MessageBoxDefaultButton.Button1);

                // Only Cancel stops the test; OK, or any other result, just returns.
                if (PutDUTOOBModeResult == DialogResult.OK)
                {
                    return;
                }
                else if (PutDUTOOBModeResult == DialogResult.Cancel)
                {
                    CancelTest();
                }
        }

        #endregion


    }

}
