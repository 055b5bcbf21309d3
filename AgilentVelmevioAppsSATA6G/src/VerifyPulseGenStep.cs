/*
 * Checks that the pulse generator is flagged as configured, then opens a connection to the device
 * registered as "pulsegen". If the flag is not set, or the lookup or connection throws, the
 * operator sees an error and the test is cancelled. The base result is returned in every case.
 */
using System;
using ZenriVio.Framework;
using TestStepLib.Steps;
using TestStepLib;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace Agilent.Velmevio.Apps.SATA6G
{
    public class VerifyPulseGenStep : TestStep
    {
        public VerifyPulseGenStep()
        {
        }
        [XmlAttribute("timeout")]
        public string timeout = "15000";
        [XmlAttribute("pulsegenok")]
        public string pulsegenok = "0.0";

        public override bool ImplementPerformStep()
        {
            Eval.SubstituteVars(timeout);
            string pulsegenStatus = Eval.SubstituteVars(pulsegenok);
            try
            {
                // This is an exact string comparison: "1.0" passes, while "1", "1.00" or the
                // default "0.0" cancel the test.
                if (pulsegenStatus == "1.0")
                {
                    AgtAppUtilClass.SiclDevice device = TestStepLib.SiclDevices.GetDevice("pulsegen");
                    //Get Instrument connection to 81134A pulsegen
                    ZenriVio.Framework.FW.IO.GetConnection(device.DeviceName);
                }
                else
                {
                    //Something isn't right, cancel the test
                    AgtAppUtilClass.UserMsg.Tell("81134A Pulse Generator is not properly configured. Please configure Pulse Generator at the Set Up tab, before performing the test again.", AgtAppUtilClass.UserMsg.EMsgType.Error);
                    Test.CancelTest(false);
                }
            }
            catch (Exception e)
            {
                // The exception message is appended so the operator sees what failed. The
                // exception is not rethrown.
                AgtAppUtilClass.UserMsg.Tell("Error sending commands to 81134A.\nError: " + e.Message, AgtAppUtilClass.UserMsg.EMsgType.Error);
                Test.CancelTest(false);
            }


            return base.ImplementPerformStep();
        }

    }
}
