/*
 * Checks pulse generator calibration data, chosen by the usage attribute, before a test runs, and
 * cancels the test with a warning when that data is missing or marked failed. LoadMessageBox
 * handles two usage names, each gated by its own debug-mode config setting. When that setting is
 * "Disable", or the pulse generator status is "null", it falls back to
 * VerifyPulsegenCalibrated_DisabledProc. Otherwise it checks both calibration statuses and the
 * Vthresh target values in "Enable" mode. The step always returns true, so a failed check shows up
 * only as a cancelled test.
 */
using TestStepLib;
using System.Xml;
using AgtAppUtilClass;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Agilent.Velmevio.Apps.SATA6G
{
    public class Cust_XMLMessageBoxStep : TestStepLib.Steps.TestStep
    {
        /// <summary>
        /// Usage name from the step's XML; it must match one of LoadMessageBox's case labels
        /// exactly, or the step does nothing.
        /// </summary>
        [XmlAttribute]
        public string attribUsage = "";

        private Config cfgVar = Config.GetInstance();
        private string usage = "";


        public override bool ImplementPerformStep()
        {			
            // ParseUserConfigVars must run first so that usage holds the attribute value.
            ParseUserConfigVars();
            LoadMessageBox(usage);
            return true;
        }

        public void ParseUserConfigVars()
        {
            // Copies the attribute as it is, with no variable substitution.
            usage = attribUsage;
        }

        public void LoadMessageBox(string usage)
        {
            switch (usage)
            {
                // Passes silently when both statuses are present, neither is "Failed", the debug
                // status is not "null" and all Vthresh targets exist; every other Enable-mode case
                // warns and cancels.
                case "VerifyPulsegenCalibrated_Response":
                		// A setting value other than "Disable" or "Enable" skips every check, and
                		// the step passes.
                		if (cfgVar.GetVariable("VthreshDebugResponsetoInconsistent") == "Disable")
                		{
	                   		this.VerifyPulsegenCalibrated_DisabledProc();
	                    	return;
            			}
		                else if (cfgVar.GetVariable("VthreshDebugResponsetoInconsistent") == "Enable")
        		        {
                			bool pulsegen_xml_path_exist = cfgVar.VariableExists("PulsegenCalibrationStatus");
                			bool debug_xml_path_exist = cfgVar.VariableExists("DebugCalibrationAndInterpolationStatus");
                		
                			// If either status variable is absent, calibration data counts as
                			// missing.
                			if (pulsegen_xml_path_exist == true && debug_xml_path_exist == true)
                			{
                	   			// A "null" pulse generator status falls back to the non-debug
                	   			// check instead of failing here.
                	   			if (cfgVar.GetVariable("PulsegenCalibrationStatus") == "null" )
		                        {
        		                    this.VerifyPulsegenCalibrated_DisabledProc();
                		            return;
                        		}
                        		
                        		else if ( cfgVar.GetVariable("PulsegenCalibrationStatus") != "Failed"
                        				    && cfgVar.GetVariable("DebugCalibrationAndInterpolationStatus") != "Failed"
                        				    && cfgVar.GetVariable("DebugCalibrationAndInterpolationStatus") != "null"
                        				    && Cust_Statics.VerifyVthreshAllTargetValueExistStatic(this.Evaluator, this.Test, "Enable") )
                        		{
	                        	}
	                        		
	                        	else
                        		{
                    	    		UserMsg.Tell("Vthresh Debug mode: Error retrieving calibration data(includes interpolated values).\nPlease select \"Yes\" in the [Includes Vthresh Debug Calibration] Calibration Option DialogBox\nand run the automated pulse generator calibration process again.\n", UserMsg.EMsgType.Warning);
                	    			// Every failing branch calls CancelTest after its warning;
                	    			// returning here skips the rest of the switch.
                	    			this.CancelTest();
                    	    		return;
                        		}
	                        }
	                        
                			else
                			{
                				UserMsg.Tell("Vthresh Debug mode: Error retrieving calibration data(includes interpolated values).\nPlease select \"Yes\" in the [Includes Vthresh Debug Calibration] Calibration Option DialogBox\nand run the automated pulse generator calibration process again.\n", UserMsg.EMsgType.Warning);
                	    		this.CancelTest();
                    	    	return;
                			}
            			}
                    break;
                // Makes the same decision as the Response case, written as the negated condition:
                // any single failure warns and cancels, otherwise control reaches break and the
                // step passes.
                case "VerifyPulsegenCalibrated_Reject":
                
                		// Gated by its own setting, VthreshDebugInconsistentToReject, not by the
                		// Response setting.
                		if (cfgVar.GetVariable("VthreshDebugInconsistentToReject") == "Disable")
	                	{
		                    VerifyPulsegenCalibrated_DisabledProc();
        		            return;
                		}
		                else if (cfgVar.GetVariable("VthreshDebugInconsistentToReject") == "Enable")
        		        {
                			bool pulsegen_xml_path_exist = cfgVar.VariableExists("PulsegenCalibrationStatus");
                			bool debug_xml_path_exist = cfgVar.VariableExists("DebugCalibrationAndInterpolationStatus");
                		
                			if (pulsegen_xml_path_exist == true && debug_xml_path_exist==true)
                			{
                	   			if (cfgVar.GetVariable("PulsegenCalibrationStatus") == "null" )
		                        {
        		                    VerifyPulsegenCalibrated_DisabledProc();
                		            return;
                        		}
                        		
                        		else if ( cfgVar.GetVariable("PulsegenCalibrationStatus") == "Failed"
                        				|| cfgVar.GetVariable("DebugCalibrationAndInterpolationStatus") == "Failed"
                        				|| cfgVar.GetVariable("DebugCalibrationAndInterpolationStatus") == "null"
                        				 || Cust_Statics.VerifyVthreshAllTargetValueExistStatic(this.Evaluator, this.Test, "Enable") == false)
                        		{
                    	    		UserMsg.Tell("Vthresh Debug mode: Error retrieving calibration data(includes interpolated values).\nPlease select \"Yes\" in the [Includes Vthresh Debug Calibration] Calibration Option DialogBox\nand run the automated pulse generator calibration process again.\n", UserMsg.EMsgType.Warning);
                	    			this.CancelTest();
                    	    		return;
                        		}
	                        }
                			else
                			{
                			    // This branch has no return, unlike those above; control falls
                			    // through to break with the same effect.
                			    UserMsg.Tell("Vthresh Debug mode: Error retrieving calibration data(includes interpolated values).\nPlease select \"Yes\" in the [Includes Vthresh Debug Calibration] Calibration Option DialogBox\nand run the automated pulse generator calibration process again.\n", UserMsg.EMsgType.Warning);
                	    		this.CancelTest();
                	    		
                			}
            			}
            			break;
            }//end switch
        } // end LoadMessageBox

        /// <summary>
        /// Non-debug check: the test is cancelled when PulsegenCalibrationStatus is absent, equals
        /// "Failed", or the Vthresh target check in "Disable" mode fails. A "null" status passes
        /// here as long as the targets exist.
        /// </summary>
        private void VerifyPulsegenCalibrated_DisabledProc()
        {
            //check for pulsegen xml path validity
            bool xml_path_exist = cfgVar.VariableExists("PulsegenCalibrationStatus");

            if (xml_path_exist == true)
            {
                //if calibration failed
                if (cfgVar.GetVariable("PulsegenCalibrationStatus") == "Failed" 
                        || Cust_Statics.VerifyVthreshAllTargetValueExistStatic(this.Evaluator, this.Test, "Disable")== false)
                {
                    UserMsg.Tell("Error retrieving calibration data.\nPlease run the automated pulse generator calibration process again.", UserMsg.EMsgType.Warning);
                    this.CancelTest();
                }
            }
            else
            {
                UserMsg.Tell("Error retrieving calibration data.\nPlease run the automated pulse generator calibration process again.", UserMsg.EMsgType.Warning);
                this.CancelTest();
            }
        }

    }//end class Cust_XMLMessageBoxStep
}
