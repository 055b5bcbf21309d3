/*
 * Checks whether a measurement's sample size is large enough for its spread. The test is 1537
 * times the squared ratio of standard deviation to mean, compared against n. If it passes, a 95%
 * confidence threshold offset from the mean is computed. The threshold is written to the variable
 * named by ResultLocation, and "Passed" or "Failed" to the config variable "CalulationStepStatus".
 * A failure also shows an error and cancels the test.
 */
using System;
using System.Xml.Serialization;
using TestStepLib.Steps;
using System.Xml;
using System.Windows.Forms;
using ZenriVio.Framework;

namespace Agilent.Velmevio.Apps.SATA6G
{
    public class CalculateStep : TestStep
    {
        [XmlAttribute("StandardDeviation")]
        public string StandardDeviation = "0";
        [XmlAttribute("Mean")]
        public string Mean = "0";
        [XmlAttribute("SampleSize")]
        public string SampleSize = "0";
        [XmlAttribute("ResultLocation")]
        public string ResultLocation = "";
        public CalculateStep()
        {
        }

        public override bool ImplementPerformStep()
        {
            // Inputs are parsed before the try block, so a bad number here throws directly and the
            // finally block never writes the outputs.
            double sd = Convert.ToDouble(Eval.SubstituteVars(StandardDeviation));
            double m = Convert.ToDouble(Eval.SubstituteVars(Mean));
            // SampleSize is read with Eval.GetVar rather than substituted and parsed like the
            // other inputs.
            double n = Eval.GetVar(SampleSize);
            string result = Eval.SubstituteVars(ResultLocation);
            string resultStatement = "";
            double thresh = 0;

            try
            {
                // Example: sd 0.01 and mean 0.5 give 1537 * 0.0004 ≈ 0.61, so any n of 1 or more
                // passes. A zero mean makes the ratio infinite or NaN, the comparison is false,
                // and the step fails.
                if (1537.0 * System.Math.Pow(((Convert.ToDouble(sd) / Convert.ToDouble(m))), 2) <= Convert.ToDouble(n))
                {
                    //Do 95% Upper Confidence Intervals


                    if (result == "UH" || result == "UM" || result == "VdiffTx_A")
                    {
                        //Upper Limit
                        thresh = m - 1.96 * Convert.ToDouble(sd) / System.Math.Sqrt(Convert.ToDouble(n));
                    }
                    else if (result == "LH" || result == "LM" || result == "VdiffTx_B")
                    {
                        //Lower Limit
                        thresh = m + 1.96 * Convert.ToDouble(sd) / System.Math.Sqrt(Convert.ToDouble(n));
                    }

                    // With those numbers and n 10, "UH" gets 0.5 - 1.96 * 0.01 / 3.162 ≈ 0.4938. A
                    // result name in neither list still passes but keeps thresh at 0.
                    resultStatement = "Passed";

                }
                else
                {
                    thresh = 0;
                    resultStatement = "Failed";
                }

                if (resultStatement == "Failed")
                {
                    AgtAppUtilClass.UserMsg.Tell("Measurement does not meet 1537 * Sqr(s/x_mean) <= n criteria" + "\\n", AgtAppUtilClass.UserMsg.EMsgType.Error);
                    CancelTest();
                }
            }
            catch (Exception e)
            {
                throw new Exception("There was an error when obtaining appropriate values or criteria for VDiffTx calculation.");
            }
            finally
            {
                // Runs even when the catch block throws, so the result variable and status are
                // written before the exception leaves.
                Eval.SetVar(result, thresh);
                TestStepLib.Config.GetInstance().SetVariable("CalulationStepStatus", resultStatement);
            }
            return base.ImplementPerformStep();
        }
    }
}
