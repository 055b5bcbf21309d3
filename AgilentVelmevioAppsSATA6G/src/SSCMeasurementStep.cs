/*
 * Measures spread-spectrum modulation frequency as the mean of numberofcycles samples, together
 * with the means of the trend's min and max. A method of "auto", in any case, takes the scope's
 * frequency-of-trend reading. Any other method places markers, asks the user to adjust them, and
 * uses 1/|XDELta|. Per-sample values go into SSCArray and the VminArray/VmaxArray fields, which
 * CalculateResults averages. The finally block disconnects and publishes the three results even
 * when an exception escapes; then the frequency is 0 and the Vmin/Vmax means are whatever the
 * fields last held.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using ZenriVio;
using ZenriVio.Framework;
using AgtAppUtilClass;
using System.Windows.Forms;
using TestStepLib;
using TestStepLib.Steps;
using Agilent.Velmevio.Apps.SATA6G;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// SSCMeasurementStep is a test step measuring the spread spectrum modulation frequency
    /// </summary>
    public class SSCMeasurementStep : TestStepLib.Steps.TestStep
    {
        [XmlAttribute("method")]
        public string method = "auto";
        [XmlAttribute("timeout")]
        public string timeout = "40000";
        [XmlAttribute("numberofcycles")]
        public string numberofcycles = "10";

        /// <summary>
        /// Sized per run to numOfCycles, filled by index by either measurement method, and read by
        /// CalculateResults.
        /// </summary>
        private double[] VminArray = null;
        private double[] VmaxArray = null;
        private double Vmin_mean = 0.0;
        private double Vmax_mean = 0.0;
        /// <summary>
        /// Set false when the auto method gives up on a sample.
        /// </summary>
        private bool SuccessFlag = true;

        public SSCMeasurementStep() { }
        //----------------------------------------------------------------------------------------
        public override bool ImplementPerformStep()
        {
            int timeoutValue = int.Parse(this.Eval.SubstituteVars(timeout));
            int numOfCycles = int.Parse(this.Eval.SubstituteVars(numberofcycles));
            string method_choosed = this.Eval.SubstituteVars(method);

            // With numOfCycles 0 the arrays are empty, no sample is taken, and the means come out
            // as NaN (0/0).
            double[] SSCArray = new double[numOfCycles];
            double meanFreq = 0.0;
            VminArray = new double[numOfCycles];
            VmaxArray = new double[numOfCycles];

            SuccessFlag = true;

            Sicl ScopeDevice = FW.IO.Scope;

            try
            {
                //Perform the test
                ScopeDevice.Connect(timeoutValue);

                // The comparison ignores case; anything other than "auto" selects the interactive
                // manual method.
                if (method_choosed.ToUpper() == "AUTO")
                {
                    AutoSSCMeasurement(ref ScopeDevice, numOfCycles, ref SSCArray);
                }
                else
                {
                    ManualSSCMeasurement(ref ScopeDevice, numOfCycles, ref SSCArray);
                }

                CalculateResults(ref meanFreq, SSCArray);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                ScopeDevice.Disconnect();

                //Returning the result
                this.Eval.SetVar("SSC_Frequency", meanFreq);
                this.Eval.SetVar("SSC_MinTrendUnitInterval_mean", Vmin_mean);
                this.Eval.SetVar("SSC_MaxTrendUnitInterval_mean", Vmax_mean);
            }
            return base.ImplementPerformStep();
        }
        //----------------------------------------------------------------------------------------
        private void AutoSSCMeasurement(ref Sicl ScopeDevice, int NumberOfCycles, ref double[] MeasArray)
        {
            int TryCounter = 0;
            int i = 0;
            bool userCancel = false;
            double sscValue = 0.0;
            double Vmin_value = 0.0;
            double Vmax_value = 0.0;

            PercentComplete = 0;

            while (i < NumberOfCycles && !userCancel)
            {
                bool Success = false;
                bool DoExit = false;

                // Retries one sample until a valid reading, a test cancel, or the retry limit.
                while (!DoExit && !Test.IsCancelled() && !Success)
                {
                    ScopeDevice.Output(":DIG");
                    sscValue = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:FREQuency? MTREnd,RISing", ScopeDevice));
                    Vmin_value = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:Vmin? MTREND", ScopeDevice));
                    Vmax_value = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:Vmax? MTREND", ScopeDevice));

                    // A rising-edge reading equal to the no-result value or above 300000 is
                    // rejected, and the falling edge is tried next; Vmin and Vmax are re-read so
                    // that they come from the same acquisition.
                    if (sscValue == 9.99999e+037 || sscValue > 300000)
                    {
                        sscValue = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:FREQuency? MTREnd,FALLing", ScopeDevice));
                        Vmin_value = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:Vmin? MTREND", ScopeDevice));
                        Vmax_value = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:Vmax? MTREND", ScopeDevice));
                        if (sscValue == 9.99999e+037 || sscValue > 300000)
                        {
                            // Clears the display before the next attempt and counts one failure.
                            ScopeDevice.Output(":CDISPLAY");
                            TryCounter++;
                        }
                        else
                        {
                            TryCounter = 0;
                            VminArray[i] = Vmin_value;
                            VmaxArray[i] = Vmax_value;
                            MeasArray[i] = sscValue;
                            Success = true;
                        }
                    }
                    else
                    {
                        TryCounter = 0;
                        VminArray[i] = Vmin_value;
                        VmaxArray[i] = Vmax_value;
                        MeasArray[i] = sscValue;
                        Success = true;
                    }
                    // TryCounter resets on each success, so this fires after 31 consecutive
                    // rejected pairs; the slot for this sample stays 0, and the test cancel then
                    // stops the outer loop.
                    if (TryCounter > 30)
                    {
                        DoExit = true;
                        SuccessFlag = false;
                        UserMsg.Tell("No valid SSC is available for Spread Spectrum Modulation Frequency measurement. Please make sure the device under test with SSC has been enabled before running the test again.", UserMsg.EMsgType.Error);
                        Test.CancelTest();
                    }
                } //Inner Loop end

                // i advances even after a failed inner loop, so a zero entry then counts in the
                // mean.
                i++;
                userCancel = Test.IsCancelled();
                PercentComplete = (i * 1.0 / NumberOfCycles);
            } //Outer Loop end
        }
        //----------------------------------------------------------------------------------------
        private void ManualSSCMeasurement(ref Sicl ScopeDevice, int NumberOfCycles, ref double[] MeasArray)
        {
            int TryCounter = 0;
            int i = 0;
            double t1 = 0.0;
            double sscValue = 0.0;
            double Vmin_value = 0.0;
            double Vmax_value = 0.0;

            PercentComplete = 0;

            while (i < NumberOfCycles && !Test.IsCancelled())
            {
                double xPos1 = 0.0;
                double xPos2 = 0.0;
                double yPos1 = 0.0;
                bool Success = false;
                bool DoExit = false;

                while (!DoExit && !Test.IsCancelled() && !Success)
                {
                    // Measurement marker mode lets the frequency measurement position the markers,
                    // which are read back below.
                    ScopeDevice.Output(":MARKer:MODE MEASurement");

                    ScopeDevice.Output(":DIG");
                    Vmin_value = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:Vmin? MTREND", ScopeDevice));
                    Vmax_value = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:Vmax? MTREND", ScopeDevice));
                    // Stored on every attempt, so the last attempt's values are kept.
                    VminArray[i] = Vmin_value;
                    VmaxArray[i] = Vmax_value;

                    sscValue = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:FREQuency? MTREnd,RISing", ScopeDevice));
                    if (sscValue == 9.99999e+037 || sscValue > 300000)
                    {
                        sscValue = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:FREQuency? MTREnd,FALLing", ScopeDevice));
                        if (sscValue == 9.99999e+037 || sscValue > 300000)
                        {
                            TryCounter++;
                        }
                        else
                        {
                            // Success leaves TryCounter at 1, not 0. The counter carries into the
                            // next sample, so the first sample allows three failures, and later
                            // samples allow two before giving up.
                            TryCounter = 1;
                            Success = true;
                        }
                    }
                    else
                    {
                        TryCounter = 1;
                        Success = true;
                    }
                    if (TryCounter > 2)
                    {
                        DoExit = true;
                        // On giving up, both X markers are placed at 0.
                        Success = false;
                    }
                } //Inner Loop End
                // To estimate the possible X and Y marker positions
                if (Success)
                {
                    xPos1 = Convert.ToDouble(MyUtils.ReturnQuery(":MARKer:X1Position?", ScopeDevice));
                    xPos2 = Convert.ToDouble(MyUtils.ReturnQuery(":MARKer:X2Position?", ScopeDevice));
                }
                else
                {
                    xPos1 = 0.0;
                    xPos2 = 0.0;
                }
                double range = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:VMAX? MTREnd", ScopeDevice));
                double top = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:VMIN? MTREnd", ScopeDevice));
                // The Y markers go to the midpoint of the trend; for a min of 0.9 and a max of 1.1
                // that is 0.9 + 0.1 = 1.0.
                yPos1 = top + (range - top) / 2.0;

                ScopeDevice.Output(":MARKer:MODE MANual");
                ScopeDevice.Output(":MARKer:X1Position " + xPos1);
                ScopeDevice.Output(":MARKer:X2Position " + xPos2);
                ScopeDevice.Output(":MARKer:Y1Position " + yPos1);
                ScopeDevice.Output(":MARKer:Y2Position " + yPos1);
                //Prompt the user to make necessary adjustment

                DialogResult response = UserMsg.Ask("The oscilloscope has identified the potential measurement points.\n" +
                                              "Please manually adjust Ax and Bx if neccessary.\nWhen finish, click on the OK button to proceed.\n\n" +
                                              "Currently taking sample " + (i + 1).ToString() + " of total " + NumberOfCycles.ToString(), "",
                                              MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button1);
                // After a cancel, this sample's marker delta is still read and stored; the outer
                // loop then ends on IsCancelled.
                if (response == DialogResult.Cancel)
                {
                    Test.CancelTest();
                }

                t1 = Math.Abs(Convert.ToDouble(MyUtils.ReturnQuery(":MARKer:XDELta?", ScopeDevice)));
                // A zero delta stores 0 instead of dividing; a delta of 30 microseconds gives
                // about 33333 Hz.
                if (t1 == 0)
                {
                    MeasArray[i] = 0;
                }
                else
                {
                    MeasArray[i] = 1.0 / t1;
                }
                i++;
                PercentComplete = (i * 1.0 / NumberOfCycles);
            } //Outter Loop End
        }//End Method
        //---------------------------------------------------------------------
        private void CalculateResults(ref double MeanFrequency, double[] SSCArray)
        {
            double totalFreq = 0;
            double totalVmin = 0;
            double totalVmax = 0;
            // All three arrays share numOfCycles as their length, so one index covers all of them.
            for (int i = 0; i < SSCArray.Length; i++)
            {
                totalFreq += SSCArray[i];
                totalVmin += VminArray[i];
                totalVmax += VmaxArray[i];
            }
            // Zero entries from failed samples pull the mean down, and zero-length arrays give
            // NaN.
            MeanFrequency = totalFreq / SSCArray.Length;
            Vmin_mean = totalVmin / VminArray.Length;
            Vmax_mean = totalVmax / VmaxArray.Length;
        }//End Method
        //----------------------------------------------------------------------------------------
    }
}
