/*
 * Holds shared static instrument limits, report number formats and cached pulse generator
 * calibration data, and defines a test step that runs an oscilloscope mask test until a requested
 * number of waveforms has been acquired. The step connects to the scope, starts the mask test and
 * then polls the waveform count. While it waits, it watches for stalls, and on a stall it saves
 * the scope setup to a temporary file so that the setup can be restored if the user retries. The
 * scope is disconnected on every exit path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestStepLib.Steps;
using TestStepLib;
using AgtAppUtilClass;
using System.Xml;
using System.Xml.Serialization;
namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Every member is static, so each value set here is shared by the whole process and is read
    /// through class-level properties.
    /// </summary>
    public class Globals
    {
        static double mMaxEnhancedBW;
        static double mMaxMemoryAtFullSampleRate;
        static double mMaxSRate;
        static bool mShowDeepMemoryTests;
        /// <summary>
        /// Composite format strings for String.Format that render a value in scientific notation
        /// with fixed integer and fraction digits.
        /// </summary>
        public static string Format000point00ns = "{0:000.00e+00}";
        public static string Format000point00us = "{0:00.0e+00}";
        public static string licenseType = "";

        //need to keep this here or pulsegen cal is always done
        public static System.Collections.Generic.Dictionary<double, double> mPulsegenCalValueStatic;
        /// <summary>
        /// Public fields that back the PulsegenCalValueStatic and InterpolationInputs properties,
        /// so writing either the field or the property changes the same static storage.
        /// </summary>
        public static decimal[] mInterpolationInputs;
        

        /// <summary>
        /// Instances carry no state of their own.
        /// </summary>
        public Globals()
        {
        }

        //need to keep this here or pulsegen cal is always done
        public static Dictionary<double,double> PulsegenCalValueStatic
        {
            get { return mPulsegenCalValueStatic; }
            set { mPulsegenCalValueStatic = value; }
        }
        //need to keep this here or pulsegen cal is always done
        public static decimal[] InterpolationInputs
        {
            get { return mInterpolationInputs; }
            set { mInterpolationInputs = value; }
        }

 
        public static double MaxEnhancedBW
        {
            get { return mMaxEnhancedBW; }
            set { mMaxEnhancedBW = value; }
        }
        public static double MaxMemoryAtFullSampleRate
        {
            get { return mMaxMemoryAtFullSampleRate; }
            set { mMaxMemoryAtFullSampleRate = value; }
        }
        public static double MaxSRate
        {
            get { return mMaxSRate; }
            set { mMaxSRate = value; }
        }
        public static bool ShowDeepMemoryTests
        {
            get { return mShowDeepMemoryTests; }
            set { mShowDeepMemoryTests = value; }
        }
    }

    /// <summary>
    /// Serialized step attributes are strings so that they can hold variable references, which are
    /// resolved when the step runs.
    /// </summary>
    public class MaskRunSampleSizeStep : TestStepLib.Steps.TestStep
    {
        [XmlAttribute("samplesize")]
        public string samplesize = "10";

        [XmlAttribute("timeout")]
        public string timeout = "10000";

        public MaskRunSampleSizeStep()
        {
        }

        public override bool ImplementPerformStep()
        {

            // Parsed before the try block, so a timeout that is not an integer throws before the
            // scope is connected, and no disconnect is needed.
            int itimeout = int.Parse(Eval.SubstituteVars(timeout));
            double isamplesize = System.Convert.ToDouble(Eval.SubstituteVars(samplesize));
            double previous = 0;
            double current = 0;
            string testdir = "";
            string dir = "";


            AgtAppUtilClass.Sicl mScope = ZenriVio.Framework.FW.IO.Scope;
            testdir = Settings.GetInstance().ReportDir;
            dir = testdir;

            try
            {
                mScope.Connect(itimeout);
                int loop = 0;
                int retries = 0;
                bool cancelflag = false;

                //setup statirun and run
                isamplesize = System.Math.Round(isamplesize, 0);
                // The sample size is rounded to a whole number first, so "10.6" is sent as
                // ":MTEST:RUMode Waveforms,11".
                mScope.Output(":MTEST:RUMode Waveforms," + isamplesize);
                mScope.Output(":MTEST:STARt");

                // Each pass re-queries the acquired waveform count and stops once it reaches the
                // target or the user has cancelled.
                while (System.Convert.ToDouble(MyUtils.ReturnQuery(":MTESt:COUNt:WAVeforms?", mScope)) < isamplesize && cancelflag == false)
                {
                    this.CheckForCancel();
                    System.Threading.Thread.Sleep(250);

                    // With a 250 ms sleep, the post-increment check fires when loop was already
                    // 51, which is about 52 polls or roughly 13 seconds without progress since the
                    // last reset.
                    if (loop++ > 50)
                    {
                        // Saves the current scope setup so that a retry can restore it with
                        // :DISK:LOAD.
                        mScope.Output(":DISK:STORE SETUP,\"" + dir + "\\satatemp.set\"");

                        DialogResult ok = UserMsg.Ask("There was a timeout during the acquisition cycle for the selected sample size / trigger pattern. Please verify required test pattern is available before retry.", "", MessageBoxButtons.RetryCancel, MessageBoxDefaultButton.Button1);
                        if (ok == DialogResult.Cancel)
                        {
                            string file = dir + "\\satatemp.set";
                            System.IO.File.Delete(file);
                            cancelflag = true;
                            this.Test.CancelTest();
                        }
                        else if(ok == DialogResult.Retry)
                        {
                            // retries is incremented before the comparison, so retries 1 to 4
                            // reload the setup and reset the stall counter, and the fifth retry
                            // cancels the test.
                            if ((retries = retries+ 1) < 5)
                            {
                                mScope.Output(":DISK:LOAD \"" + dir + "\\satatemp.set\"");
                                string file = dir + "\\satatemp.set";
                                System.IO.File.Delete(file);
                                loop = 0;
                            }
                            else
                            {
                                AgtAppUtilClass.UserMsg.Tell("Maximum of 6 retries has been met, current test will be cancelled. Please verify the setup and the required test pattern is available before retry.", AgtAppUtilClass.UserMsg.EMsgType.Error);

                                cancelflag = true;
                                string file = dir + "\\satatemp.set";
                                System.IO.File.Delete(file);
                                this.Test.CancelTest();
                            }
                        }
                    }
               
                current = System.Convert.ToDouble(MyUtils.ReturnQuery(":MTESt:COUNt:WAVeforms?", mScope));

                // The stall counter restarts only when the count has risen and has not passed the
                // target, so steady progress never triggers the prompt.
                if (current > previous && current <= isamplesize)
                {
                    loop = 0;
                }
                previous = current;
                }
            }
            catch (TestStepLib.Test.UserCancelledTestException ex)
            {
                // A user cancel is rethrown as a cancel so that the framework still treats it as
                // one, while any other failure is replaced by a generic error that drops the
                // original exception.
                throw new TestStepLib.Test.UserCancelledTestException(ex.Message);
            }
            catch (System.Exception)
            {
                throw new System.Exception("There was an error while acquiring samples in MaskRunSampleSizeStep.");
            }
            finally
            {
                // Releases the scope connection whether the loop finished, was cancelled or threw.
                mScope.Disconnect();
            }
            return (base.ImplementPerformStep());
        }
    }
}
