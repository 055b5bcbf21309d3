/*
 * A test step that sets the scope timebase by generation and then picks a vertical scale for the
 * transmitter channels from a measured peak-to-peak voltage. Channel names come from the DutTxPos
 * and DutTxNeg config variables. Both channels start at offset 0 and scale 200E-3, then move to
 * 100E-3 when Vpp is below 0.2, or to 300E-3 when the reply exceeds InfinityValue. Any exception
 * is shown to the user and cancels the test.
 */
using System;

namespace Agilent.Velmevio.Apps.SATA6G
{
	public class Cust_PreTriggerScaling : TestStepLib.Steps.TestStep
	{
        private const double InfinityValue = 9.0E37;

        AgtAppUtilClass.Sicl ScopeIO;
        private TestStepLib.Config cfgVar = TestStepLib.Config.GetInstance();

        public Cust_PreTriggerScaling()
		{
		}

			
		public override bool ImplementPerformStep()
		{
			try
			{
				PreTriggerScaling();
			}
			catch (Exception exPerformStep) 
			{
				AgtAppUtilClass.UserMsg.Tell("Error thrown: \n" + exPerformStep.Message + 
					"\nfrom Cust_PreTriggerScaling", AgtAppUtilClass.UserMsg.EMsgType.Error);
				Test.CancelTest();
			}

			// The base implementation runs after both success and cancellation.
			return(base.ImplementPerformStep ());
		}

		public void PreTriggerScaling()
		{
            double dVpp = 0.0;

            ScopeIO = ZenriVio.Framework.FW.IO.Scope;
            
            // Exact string match: any value other than "Gen I" gets the 25E-9 range.
            if (cfgVar.GetVariable("Generation") == "Gen I")
            {
                ScopeIO.Output(":TIMebase:RANge 50E-9");
            }
            else
            {
                ScopeIO.Output(":TIMebase:RANge 25E-9");
            }
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY OFF");
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY ON");
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY ON");
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":OFFSET 0");
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":OFFSET 0");
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":SCALE 200E-3");
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":SCALE 200E-3");
            dVpp = Convert.ToDouble(ScopeIO.Query(":MEASURE:VPP? " + cfgVar.GetVariable("DutTxPos")));
            if (dVpp < 0.2)
            {
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":SCALE 100E-3");
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":SCALE 100E-3");
            }
            else if (dVpp > InfinityValue)
            {
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":SCALE 300E-3");
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":SCALE 300E-3");
            }
        }
	}
}
