/*
 * Digitizes repeatedly until the scope's hit count reaches a target. When ChangeSetting is "true",
 * it first resizes the timebase range and memory depth from the sampling rate, data rate and
 * target. Each pass issues :DIG, waits, and then reads either the histogram hit count or, with the
 * histogram off, a field of the measurement results. It updates PercentComplete after each
 * reading. The loop throws on repeated no-result readings or when its try counter reaches 50, and
 * the finally block disconnects the scope either way.
 */
using System;
using System.Threading;
using ZenriVio;
using ZenriVio.Framework;
using AgtAppUtilClass;
using TestStepLib;
using TestStepLib.Steps;
using System.Windows.Forms;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// RepeatCount is a test step that acquires until the requested number of hits is reached
    /// </summary>
    public class RepeatCount : TestStepLib.Steps.TestStep
    {
        [System.Xml.Serialization.XmlAttribute("RepCount")]
        public string RepCount = "0";

        [System.Xml.Serialization.XmlAttribute("ChangeSetting")]
        public string ChangeSetting = "false";

        [System.Xml.Serialization.XmlAttribute("SamplingRate")]
        public string SamplingRate = "40E+9";

        [System.Xml.Serialization.XmlAttribute("DataRate")]
        public string DataRate = "3E+9";

        [System.Xml.Serialization.XmlAttribute("MemoryDepth")]
        public string MemoryDepth = "2050000";

        [System.Xml.Serialization.XmlAttribute("timeout")]
        public string timeout = "10000";


        public RepeatCount()
        { }

        public override bool ImplementPerformStep()
        {
            int hitspattern = Eval.StringToInt(RepCount);
            int timeoutVal = int.Parse(Eval.SubstituteVars(timeout));

            double SamplingTime = 1 / Convert.ToDouble(Eval.SubstituteVars(SamplingRate));
            double DataRate_input = 1 / Convert.ToDouble(Eval.SubstituteVars(DataRate));
            double MemoryDepth_input = Convert.ToDouble(Eval.SubstituteVars(MemoryDepth));
            string ChangeSetting_Input = Eval.SubstituteVars(ChangeSetting);
            // This default is only sent inside the ChangeSetting branch, and both paths there
            // overwrite it.
            int memoryDepth = 2050000;
            double horizenRange = 0;
            // Samples per UI plus one: at 40E+9 samples per second the step is 25 ps, and at 3E+9
            // the UI is 333.3 ps, so the ratio 13.33 rounds to 13 and becomes 14; a target of 1000
            // then needs 14000 samples.
            int UI2Sampling_Mutiplier =Convert.ToInt32(Math.Round(DataRate_input / SamplingTime)) + 1;
            int SamplingRequired = UI2Sampling_Mutiplier * hitspattern;
            // This is an exact, case-sensitive comparison, so "True" leaves the scope settings
            // unchanged.
            if (ChangeSetting_Input == "true")
            {
                // When the required samples do not fit, the full memory depth is used with a 2
                // percent range margin, and the target becomes the integer quotient; 3000000 /
                // 2050000 gives a target of 1.
                if (SamplingRequired >= MemoryDepth_input)
                {
                    horizenRange = Convert.ToInt32(MemoryDepth_input) * SamplingTime * 1.02;
                    memoryDepth = Convert.ToInt32(MemoryDepth_input);
                    hitspattern = SamplingRequired / (Convert.ToInt32(MemoryDepth_input));
                }
                else
                {
                    // When the samples fit, memory depth equals the requirement, the range gets
                    // the same 2 percent margin, and a single hit is the target.
                    horizenRange = SamplingRequired * SamplingTime * 1.02;
                    memoryDepth = SamplingRequired;
                    hitspattern = 1;
                }
            }
            // Used only for progress; with a target of 0 the loop never runs.
            float hcount = Convert.ToSingle(hitspattern);
            Sicl ScopeDevice = FW.IO.Scope;
            
            try
            {
                string HistMode = "";
                int ErrorCount = 0;
                int TryCounter = 0;
                double sCurrent = 0;
                double sElapsed = 0;
                bool userCancel = false;
                bool histState = false;
                ScopeDevice.Connect(timeoutVal);
                if (ChangeSetting_Input == "true")
                {
                    ScopeDevice.Output(":TIMebase:RANGe " + horizenRange);
                    ScopeDevice.Output(":ACQuire:POINts " + memoryDepth);
                }
                HistMode = MyUtils.ReturnQuery(":HISTogram:MODE?", ScopeDevice);
                // Any reply other than exactly "OFF" is treated as the histogram being on.
                if (HistMode == "OFF")
                {
                    histState = false;
                }
                else
                {
                    histState = true;
                }
                while (sCurrent < hitspattern && !userCancel)
                {
                    ScopeDevice.Output(":DIG");
                    Thread.Sleep(500);
                    if (histState)
                    {
                        // The previous reading is kept so that the code can tell whether the count
                        // grew.
                        sElapsed = sCurrent;
                        sCurrent = Convert.ToDouble(MyUtils.ReturnQuery(":MEAS:HIST:HITS?", ScopeDevice));
                    }
                    else
                    {
                        HistMode = MyUtils.ReturnQuery(":MEAS:RES?", ScopeDevice);
                        string[] sMode = HistMode.Split(',');
                        sElapsed = sCurrent;
                        // The seventh comma-separated field is taken as the count; a reply with
                        // fewer fields throws IndexOutOfRangeException.
                        sCurrent = Convert.ToDouble(sMode[6]);
                    }
                    // A no-result reading resets the count to 0. More than 10 of these in a row
                    // end the loop with an error.
                    if (sCurrent == 9.99999e+037)
                    {
                        sCurrent = 0;
                        ErrorCount++;
                        if (ErrorCount > 10)
                        {
                            userCancel = true;
                            throw new Exception("Scope failed to acquire required waveform !");
                        }
                    }
                    else if (sElapsed < sCurrent)
                    {
                        ErrorCount = 0;
                        // Together with the increment below, growth leaves TryCounter unchanged (5
                        // stays 5, while 0 becomes 2), so only readings without growth move it
                        // toward 50.
                        if (TryCounter == 0)
                        {
                            TryCounter = 1;
                        }
                        else
                        {
                            TryCounter--;
                        } 
                    }
                    TryCounter++;
                    // For example, 500 hits against a target of 1000 gives 0.5.
                    PercentComplete = (sCurrent / hcount) * 1.0;
                    if (TryCounter >= 50)
                    {
                        userCancel = true;
                        throw new Exception("Scope failed to acquire required waveform !");
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // close scope io session
                ScopeDevice.Disconnect();
            }
            // The base implementation's result is what the step returns.
            return base.ImplementPerformStep();
        }
    }

}
