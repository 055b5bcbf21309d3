/*
 * Measures one FFT peak on the scope's function-2 FFT in the band chosen by targetFrequency ("3G"
 * or "6G"), then publishes it. ImplementPerformStep runs InitializeVars first. The measurement
 * follows: band setup, a VMAX query, the list of frequencies at that peak level, a screenshot, the
 * dBm-to-dBmV conversion and VerifyMeasRange. ACCommonModeGen3ReportVariables runs last. These
 * calls share the per-band fields: only the selected band's fields are written, and the other band
 * keeps its reset value of 0 or "N/A".
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Xml.Serialization;
using System.IO;
using AgtAppUtilClass;
using ZenriVio.Framework;
using ZenriVio.Framework.ATFDefines;
using TestStepLib;
using TestStepLib.Steps;
using Steps = TestStepLib.Steps;
using Agilent.Velmevio.Apps.SATA6G;

namespace Agilent.Velmevio.Apps.SATA6G
{
    public class Cust_ACCommonModeGen3 : Steps.TestStep
    {
        /// <summary>
        /// Selects the band. Only the exact strings "3G" and "6G" drive setup, measurement and
        /// reporting; any other value leaves every result at its reset value and writes nothing to
        /// the engine.
        /// </summary>
        [XmlAttribute("targetFrequency")] public string targetFrequency = "";

        // class specific variables
        private Config cfgVar = Config.GetInstance();
        Sicl ScopeIO;
        /// <summary>
        /// VerifyMeasRange treats any scope reading above this bound as "no result".
        /// </summary>
        const double InfinityValue = 9.0E+37; //never change
        const double FFTPeakLeveldbm = -60.0; //6 dB above FFT Noise Floor to ensure measured peaks are coming from the DUT
        double FFTdBm3G = 0, FFTdBm6G = 0, FFTdBmV3G = 0, FFTdBmV6G = 0, FFTFreq3G = 0, FFTFreq6G = 0, nominal_datarate; //default values will only be reported if no measurements have been taken
		string FFTdBmV3GComments = "N/A";
        string FFTdBmV6GComments = "N/A";
        string FFT3GFreqString = "";
        string FFT6GFreqString = "";

        /// <summary>
        /// Always returns true. If any of the three calls throws, the user sees the message and the
        /// test is cancelled instead.
        /// </summary>
        public override bool ImplementPerformStep()
        {
            try
            {
                InitializeVars();
                ACCommonModeGen3Measurement();
                ACCommonModeGen3ReportVariables();
            }
            catch (Exception eError)
            {
                UserMsg.Tell("Error thrown: \n" + eError.Message + "\nfrom Cust_ACCommonModeGen3");
                CancelTest();
            }
            return (true);
        }

        // Executes the measurement for the step
        // This function defines the logic for the step.
        public void ACCommonModeGen3Measurement()
        {
            CheckForCancel();

            // ScopeIO must be assigned here, before Measure3G6GPeaks and GetFFTFreqList use it.
            ScopeIO = FW.IO.Scope;
            Measure3G6GPeaks();
            VerifyMeasRange();
        }

        // This function assigns the values to the result of the executed test
        public void InitializeVars()
        {
            // Resets every result, so values from an earlier run of this step object do not reach
            // this run's report.
            FFTdBm3G = 0.0;
            FFTdBm6G = 0.0;
            FFTdBmV3G = 0.0;
            FFTdBmV6G = 0.0;
            FFTFreq3G = 0.0;
            FFTFreq6G = 0.0;
            FFTdBmV3GComments = "N/A";
            FFTdBmV6GComments = "N/A";
            nominal_datarate = Eval.GetVar("Nominal_DUT_DataRate");
        }

        public void Measure3G6GPeaks()
        {
            // Clears existing measurements so that the VMAX query below reads the measurement this
            // step sets up.
            ScopeIO.Output(":MEAS:CLEAR");
            ScopeIO.Output(":MEASure:JITTer:STATistics OFF");
            if (targetFrequency == "3G")
            {
                // The center and range together bound the searched band: 2.9925E9 ± 1.71E7/2 gives
                // 2.98395E9 to 3.00105E9 Hz, the range VerifyMeasRange quotes. The 6G branch
                // halves 3.42E7 the same way, giving 5.9679E9 to 6.0021E9 Hz.
                ScopeIO.Output(":FUNCtion2:FFT:FREQuency 2.9925E+9");
                ScopeIO.Output(":FUNCtion2:HORizontal:range 1.71E+7");
            }
            else if (targetFrequency == "6G")
            {
                ScopeIO.Output(":FUNCtion2:FFT:FREQuency 5.985E+09");
                ScopeIO.Output(":FUNCtion2:HORizontal:range 3.42E+7");
            }
            ScopeIO.Output(":FUNC2:DISPLAY ON");
            ScopeIO.Output(":FUNC2:VERTICAL AUTO");
            ScopeIO.Output(":MEASURE:VMAX FUNC2");
            if (targetFrequency == "3G")
            {
                // The FFT's VMAX is the peak level in dBm. It is passed to GetFFTFreqList to find
                // which bins reach that level.
                FFTdBm3G = ScopeIO.QueryDouble(":MEASURE:VMAX? FUNC2");
                FFT3GFreqString = GetFFTFreqList(FFTdBm3G);
                TakeScreenShot("FFT3G", "FFT3G_Image", "FFT3G_Image");
                // 46.9897 equals 10·log10(50 × 1000), the dBm-to-dBmV offset for a 50 Ω load; for
                // example, −20 dBm gives 26.99 dBmV.
                FFTdBmV3G = FFTdBm3G + 46.9897; //adding 20log50 for 50Ohm impedance
            }
            else if (targetFrequency == "6G")
            {
                FFTdBm6G = ScopeIO.QueryDouble(":MEASURE:VMAX? FUNC2");
                FFT6GFreqString = GetFFTFreqList(FFTdBm6G);
                TakeScreenShot("FFT6G", "FFT6G_Image", "FFT6G_Image");
                FFTdBmV6G = FFTdBm6G + 46.9897; //adding 20log50 for 50Ohm impedance
            }
        }

        /// <summary>
        /// Only the band measured in this run can exceed the bound, because the other band's level
        /// stays 0 from InitializeVars.
        /// </summary>
        public void VerifyMeasRange()
        {
            //checks to see if FFT measurement was able to find the fundamental frequency, if not, it will state that in the report directly
            if ((FFTdBm3G > InfinityValue) || (FFTdBm6G > InfinityValue))
            {
                if (FFTdBm3G > InfinityValue)
                {
                    FFTdBmV3GComments = "FFT Magnitude Measurement cannot find any peak";
                    // "\\n" puts a literal backslash and n into the text, not a newline character.
                    FFTdBmV3GComments = FFTdBmV3GComments + "\\nwithin range: 2.98395E+09 < FFTFreq3G (Hz) < 3.00105E+09";
                    FFT3GFreqString = "N/A";
                }
                if (FFTdBm6G > InfinityValue)
                {
                    FFTdBmV6GComments = "FFT Magnitude Measurement cannot find any peak";
                    FFTdBmV6GComments = FFTdBmV6GComments + "\\nwithin range: 5.96790E+09 < FFTFreq6G (Hz) < 6.00210E+09";
                    FFT6GFreqString = "N/A";
                }
            }
        }

        /// <summary>
        /// Reads the function-2 FFT trace and collects every bin whose magnitude, rounded to two
        /// decimals, exactly equals targetFreq. Each matching bin's x-value is scaled by 1E-09 and
        /// formatted with five decimals and a literal G. The entries are joined with commas, and
        /// "Hz" is appended once at the end. Example: matches at 2.9925E9 and 2.993E9 give
        /// "2.99250G,2.99300GHz"; no match returns an empty string.
        /// </summary>
        public string GetFFTFreqList(double targetFreq)
        {
            GetWaveform capture = new GetWaveform();
            ScopeIO.Output(":waveform:source function2");
            ScopeIO.Output(":waveform:view main");

            // The point count only sizes the first arrays; the arrays returned by GetWaveform then
            // replace them.
            int FFTPoints = Convert.ToInt32(ScopeIO.Query(":waveform:points?"));
            double[] FFTVerticalArray = new double[FFTPoints];
            double[] FFTHoriztonalArray = new double[FFTPoints];

            double measValue = 0;
            ArrayList freqs = new ArrayList();
            string freqsString = "";

            capture.ReadWaveform(ScopeIO, "FUNCTION2");
            FFTVerticalArray = capture.GetWaveformArray();
            FFTHoriztonalArray = capture.GetTimeArray();

            for (int i = 0; i < FFTVerticalArray.Length; i++)
            {
                measValue = Math.Round(FFTVerticalArray[i], 2);
                if (measValue == targetFreq)
                {
                    freqs.Add(i);
                }
            }
            double j = 0;
            string roundFreq;
            foreach (int i in freqs)
            {
                if (j > 0)
                    freqsString += ","; //to create one line list of freqs separated by commas
                measValue = FFTHoriztonalArray[i];
                measValue = measValue * 1E-09;
                roundFreq = String.Format("{0:0.00000G}", measValue);
                freqsString += roundFreq;
                j++;
            }
            if (freqsString != "")
                freqsString += "Hz";

            return freqsString;
        }

        /// <summary>
        /// Fires a scope-image event for a new ComplianceStep. It then copies the file named by
        /// that step's Imagefile from the report directory to ReportFilesDir as imageName.png,
        /// overwriting any earlier copy, and stores that path in configVar. Imagefile is read only
        /// after the event call returns.
        /// </summary>
        public void TakeScreenShot(string actualDescriptor, string configVar, string imageName)
        {
            ComplianceStep newCompStep = new ComplianceStep();
            newCompStep.ActualDescriptor = actualDescriptor;
            FireNewScopeImage(this, new Steps.TestStep.ReportImageArgs(mTest, newCompStep, newCompStep.GetHashCode(), false));
            string reportDirectory = "";
            TranslateParam("%STG:ReportDir%", ref reportDirectory);
            reportDirectory = reportDirectory + "\\" + newCompStep.Imagefile;
            File.Copy(reportDirectory, Settings.GetInstance().ReportFilesDir + "\\" + imageName + ".png", true); //above creates .png extension
            cfgVar.SetVariable(configVar, Settings.GetInstance().ReportFilesDir + "\\" + imageName + ".png");
        }

        // This function will update variables based on measurements.
        // This should the only function within your step that writes 
        // to the engine variables.
        public void ACCommonModeGen3ReportVariables()
        {
			// Levels go to engine variables through Eval, while the comment text and frequency
			// list go to the shared config. Only the selected band's four values are written.
			if (targetFrequency == "3G")
            {
                Eval.SetVar("FFTdBm3G", FFTdBm3G);
                Eval.SetVar("FFTdBmV3G", FFTdBmV3G);
                Cust_Statics.cfgVar.SetVariable("FFTdBmV3GComments", FFTdBmV3GComments);
                Cust_Statics.cfgVar.SetVariable("FFT3GFreqString", FFT3GFreqString);
            }
            else if (targetFrequency == "6G")
            {
                Eval.SetVar("FFTdBm6G", FFTdBm6G);
                Eval.SetVar("FFTdBmV6G", FFTdBmV6G);
                Cust_Statics.cfgVar.SetVariable("FFTdBmV6GComments", FFTdBmV6GComments);
                Cust_Statics.cfgVar.SetVariable("FFT6GFreqString", FFT6GFreqString);
            }
        }
    }
}
//EOF
