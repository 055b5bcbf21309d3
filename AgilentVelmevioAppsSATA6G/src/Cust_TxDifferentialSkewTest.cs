/*
 * Measures skew between the positive and negative transmit channels and stores the results as
 * evaluator variables. ImplementPerformStep first sets display, acquisition and trigger, waits for
 * a trigger, measures each channel's top and base voltages and picks a timebase from pattern and
 * generation. SkewMeasurementMATLAB then captures both waveforms and passes them to a compiled
 * MATLAB SkewTest routine, repeating while the returned mean is above 1E-10 and retries remain.
 * The remaining methods form a second path that uses the scope's own delta-time measurements,
 * chosen by whether the Infiniiscan option is present, and hands its means on through the class
 * fields. ThresholdSettings reads the top and base voltages stored by
 * TimingAndVertDisplayAndThreshold, so that method has to run before it.
 */
using System;
using TestStepLib.Steps;
using TestStepLib;
using AgtAppUtilClass;
using System.Windows.Forms;
using System.Threading;
using System.Xml.Serialization;

namespace Agilent.Velmevio.Apps.SATA6G
{
    public class Cust_TxDifferentialSkewTest : TestStepLib.Steps.TestStep
    {
        Config cfgVar = Config.GetInstance();
        private Sicl ScopeIO = null;
        /// <summary>
        /// Mean of the first delta-time measurement; written by SkewMeasurementwithoutInfiniiscan
        /// or SpecialGetStatFunc and combined in SkewCalculateAndReportVariables.
        /// </summary>
        private double deltaPosRise1MidNegFall1MidMean = 0.0; // Used in SpecialGetStat
        private double deltaPosFall2MidNegRise2MidMean = 0.0;
        private double TxSkewMean = 0.0; //This value is the one that gets reported.
        /// <summary>
        /// Top and base voltages of each channel, set by TimingAndVertDisplayAndThreshold and
        /// reused by ThresholdSettings; they stay 0 until that method has run.
        /// </summary>
        private double DutTxPosVTop = 0;
        private double DutTxPosVBase = 0;
        private double DutTxNegVTop = 0;
        private double DutTxNegVBase = 0;

        public override bool ImplementPerformStep()
        {
            try
            {
                TimingAndVertDisplayAndThreshold();
                SkewMeasurementMATLAB();
            }
            catch (Exception ex)
            {
                UserMsg.Tell("Error thrown: \n" + ex.Message + "\nfrom Cust_TxDifferentialSkewTest", UserMsg.EMsgType.Warning);
                Test.CancelTest();
            }

            // Returns the base step's result whether or not an error was caught.
            return base.ImplementPerformStep();
        }

        public void SkewMeasurementMATLAB()
        {
            ScopeIO = ZenriVio.Framework.FW.IO.Scope;

            ScopeIO.Output(":MEAS:CLEAR");
            ScopeIO.Output(":ACQ:SRATE 40e+9");
            ScopeIO.Output(":ACQ:INT OFF");

            

            // The period is measured on the positive channel. It drives the check below and the
            // record length, and half of it is passed to SkewTest.
            double period = Convert.ToDouble(ScopeIO.Query(":MEAS:PERIOD? " + cfgVar.GetVariable("DutTxPos")));

            if (period > 3.5E-09)
            {
                UserMsg.Tell("Measured period is too large. Suspect invalid input patterns used. Please verify that only HFTP or MFTP patterns are used.", UserMsg.EMsgType.Warning);
                Test.CancelTest();
                return;
            }

            GetWaveform skewWaveform = new GetWaveform();

            double TxSkewMeanMATLAB = 1.0;
            double deltaPosRise1MidNegFall1MidMeanMATLAB = 0.0;
            double deltaPosFall2MidNegRise2MidMeanMATLAB = 0.0;

            // If the configured retry count is 0 or less, the loop never runs and the initial
            // values 1.0, 0 and 0 are the ones stored.
            int retrialMaximum = Convert.ToInt32(cfgVar.GetVariable("DifferentialSkew_RetrialGlitch"));
            int currentRetrial = 0;

            double skewTestSafetyFactor = (Convert.ToDouble(cfgVar.GetVariable("DifferentialSkew_SampleSize")) * 1.05);
            // The record length covers the configured sample size in half periods at 40 GS/s with
            // 5% margin. For example, a 1 ns period and sample size 100 give 0.5e-9 × 40e9 × 105 =
            // 2100 points.
            ScopeIO.Output(":ACQ:POINTS " + (period/2)*(40E+9)* skewTestSafetyFactor);

            // TxSkewMeanMATLAB starts at 1.0, so the first pass always runs when retries are
            // allowed. Later passes repeat only while the returned mean exceeds 1E-10.
            while (TxSkewMeanMATLAB > 1E-10 && currentRetrial < retrialMaximum)
            {
                ScopeIO.Output(":DIG");
                // The array sizes come from the record length the scope reports after :DIG. The
                // variables are then reassigned to the arrays GetWaveform returns.
                int pointCounter = Convert.ToInt32( ScopeIO.Query(":acq:poin?"));
                double[] posPort = new double[pointCounter];
                double[] posPortTime = new double[pointCounter];
                double[] negPort = new double[pointCounter];
                double[] negPortTime = new double[pointCounter];
                skewWaveform.ReadWaveform(ScopeIO, cfgVar.GetVariable("DutTxPos"));
                posPort = skewWaveform.GetWaveformArray();
                posPortTime = skewWaveform.GetTimeArray();

                skewWaveform.ReadWaveform(ScopeIO, cfgVar.GetVariable("DutTxNeg"));
                negPort = skewWaveform.GetWaveformArray();
                negPortTime = skewWaveform.GetTimeArray();

            Agilent.SATA6GMatlab.SATA6GMATLAB SATA6GMatlab_Custom = new Agilent.SATA6GMatlab.SATA6GMATLAB();

            //SkewTest (nargout, posPhys, negPhys, posTime, negTime, period/2) returns avg, delta1, delta2
            MathWorks.MATLAB.NET.Arrays.MWArray[] ret = SATA6GMatlab_Custom.SkewTest(3,
                (MathWorks.MATLAB.NET.Arrays.MWNumericArray)posPort,
                (MathWorks.MATLAB.NET.Arrays.MWNumericArray)negPort,
                (MathWorks.MATLAB.NET.Arrays.MWNumericArray)posPortTime,
                (MathWorks.MATLAB.NET.Arrays.MWNumericArray)negPortTime,
                (MathWorks.MATLAB.NET.Arrays.MWNumericArray)(period / 2));

            // The three outputs are unpacked in the documented order; only the last pass's values
            // are stored below.
            TxSkewMeanMATLAB = ((ret[0] as MathWorks.MATLAB.NET.Arrays.MWNumericArray).ToScalarDouble());
            deltaPosRise1MidNegFall1MidMeanMATLAB = ((ret[1] as MathWorks.MATLAB.NET.Arrays.MWNumericArray).ToScalarDouble());
            deltaPosFall2MidNegRise2MidMeanMATLAB = ((ret[2] as MathWorks.MATLAB.NET.Arrays.MWNumericArray).ToScalarDouble());

            currentRetrial++;
            }

            Eval.SetVar("deltaPosRise1MidNegFall1MidMean", deltaPosRise1MidNegFall1MidMeanMATLAB);
            Eval.SetVar("deltaPosFall2MidNegRise2MidMean", deltaPosFall2MidNegRise2MidMeanMATLAB);
            Eval.SetVar("TxSkewMean", TxSkewMeanMATLAB);
            
        }

        public void TimingAndVertDisplayAndThreshold()
        {
            try
            {
                ScopeIO = ZenriVio.Framework.FW.IO.Scope;

                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY ON");
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY ON");
                ScopeIO.Output(":ACQuire:SRATe 40G");
                ScopeIO.Output(":ACQuire:POINts 2050000");
                ScopeIO.Output(":TRIGger:EDGE:SOURce " + cfgVar.GetVariable("DutTxPos"));
                ScopeIO.Output(":TRIGger:EDGE:SLOPe POS");

                ScopeIO.Output(":DIG");

                int triggercounter = 0;
            
                

                // Polls the trigger event register, and each "+0" answer adds a 1.5 s wait. The
                // tenth such answer throws, after about 15 s in all. This method's own catch
                // handles the throw, so it does not reach ImplementPerformStep, and the MATLAB
                // step still runs after it.
                while (ScopeIO.Query(":TER?") == "+0")
                {
                    triggercounter++;
                    System.Threading.Thread.Sleep(1500);
                    
                    if(triggercounter == 10)
                    {
                        throw new TriggerNotFoundException("From Cust_TxDifferentialSkewTest->TimingAndVertDisplayAndThreshold: Trigger Error. Test will be cancelled.");
                    }
                }

                ScopeIO = ZenriVio.Framework.FW.IO.Scope;
                

                DutTxPosVTop = ScopeIO.QueryDouble(":MEASure:VTOP? " + cfgVar.GetVariable("DutTxPos"));
                DutTxPosVBase = ScopeIO.QueryDouble(":MEASure:VBASe? " + cfgVar.GetVariable("DutTxPos"));
                DutTxNegVTop = ScopeIO.QueryDouble(":MEASure:VTOP? " + cfgVar.GetVariable("DutTxNeg"));
                DutTxNegVBase = ScopeIO.QueryDouble(":MEASure:VBASe? " + cfgVar.GetVariable("DutTxNeg"));

                // The trigger level is the midpoint of the positive channel's top and base: a top
                // of 0.6 V and a base of 0.2 V give 0.4 V.
                double averagePos = ((DutTxPosVTop + DutTxPosVBase) / 2.0);

                ScopeIO.Output(":TRIGGER:LEVEL " + cfgVar.GetVariable("DutTxPos") + "," + averagePos);
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":SCALe " + Eval.GetVar("DutTxPosScale"));
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":OFFSet " + Eval.GetVar("DutTxPosOffset"));
                // The negative channel takes the positive channel's scale and offset, so both
                // channels share one vertical setting.
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":SCALe " + Eval.GetVar("DutTxPosScale"));
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":OFFSet " + Eval.GetVar("DutTxPosOffset"));

                if (cfgVar.GetVariable("CurrentTestPattern") == "HFTP")
                {
                    if (cfgVar.GetVariable("Generation") == "Gen I")
                    {
                        ScopeIO.Output(":TIMEBASE:SCAL 250E-12");
                        ScopeIO.Output(":TIMebase:POSition 333E-12");
                    }
                    else if (cfgVar.GetVariable("Generation") == "Gen II")
                    {
                        ScopeIO.Output(":TIMEBASE:SCAL 125E-12");
                        ScopeIO.Output(":TIMebase:POSition 167E-12");
                    }
                    else if (cfgVar.GetVariable("Generation") == "Gen III")
                    {
                        ScopeIO.Output(":TIMEBASE:SCAL 62.5E-12");
                        ScopeIO.Output(":TIMebase:POSition 83E-12");
                    }
                }
                else if (cfgVar.GetVariable("CurrentTestPattern") == "MFTP")
                {
                    if (cfgVar.GetVariable("Generation") == "Gen I")
                    {
                        ScopeIO.Output(":TIMEBASE:SCAL 500E-12");
                        ScopeIO.Output(":TIMebase:POSition 666E-12");
                    }
                    else if (cfgVar.GetVariable("Generation") == "Gen II")
                    {
                        ScopeIO.Output(":TIMEBASE:SCAL 250E-12");
                        ScopeIO.Output(":TIMebase:POSition 333E-12");
                    }
                    else if (cfgVar.GetVariable("Generation") == "Gen III")
                    {
                        ScopeIO.Output(":TIMEBASE:SCAL 125E-12");
                        ScopeIO.Output(":TIMebase:POSition 167E-12");
                    }
                }
            }
            catch(Exception ex)
            {
                UserMsg.Tell("Error thrown: \n" + ex.Message + "\nfrom Cust_TxDifferentialSkewTest->TimingAndVertDisplayAndThreshold", UserMsg.EMsgType.Warning);
                Test.CancelTest();
            }
        }

        public void SkewMeasurement()
        {
            if (Cust_InfiniiscanOptSetup.InfiiniscanOptCheck() == true)
            {
                // With the Infiniiscan option present, its setup for the current pattern and
                // generation runs before the Infiniiscan measurement; otherwise the plain sampling
                // loop is used.
                Cust_Statics.InfiniiscanOptSetupStatic(Evaluator, Test, cfgVar.GetVariable("CurrentTestPattern"), "ON", cfgVar.GetVariable("DutTxPos"), cfgVar.GetVariable("Generation"), "10000", "CONST");
                SkewMeasurementwithInfiniiscan();
            }
            else if (Cust_InfiniiscanOptSetup.InfiiniscanOptCheck() == false)
            {
                SkewMeasurementwithoutInfiniiscan();
            }       
        }

        public void SkewMeasurementwithInfiniiscan()
        {
            try
            {
                ScopeIO = ZenriVio.Framework.FW.IO.Scope;

                ScopeIO.Output(":MEASURE:Scratch");
                ScopeIO.Output(":DISPlay:CGRade ON");
                ScopeIO.Output(":ACQuire:SRATe 40G");

                // Each DEFine sets the edges and the middle threshold for the DELTatime
                // measurement added right after it, giving two delta-time results between channel1
                // and channel3.
                ScopeIO.Output(":MEASure:DEFine DELTatime,RISING,1,MIDDLE,FALLING,1,MIDDLE");
                ScopeIO.Output(":MEASure:DELTatime channel1,channel3");

                ScopeIO.Output(":MEASure:DEFine DELTatime,FALLING,2,MIDDLE,RISING,2,MIDDLE");
                ScopeIO.Output(":MEASure:DELTatime channel1,channel3");

                // ThresholdSettings is passed as a delegate, so it works from the top and base
                // voltages measured earlier in TimingAndVertDisplayAndThreshold.
                Cust_Statics.MaskRunSampleSizeStepStatic(Evaluator, Test, cfgVar.GetVariable("DifferentialSkew_SampleSize"),
                    cfgVar.GetVariable("DutTxPos"), new Cust_Statics.Thresh(ThresholdSettings));
            }
            catch (Exception ex)
            {
                UserMsg.Tell("Error thrown: \n" + ex.Message + "\nfrom Cust_TxDifferentialSkewTest->SkewMeasurementISCAN", UserMsg.EMsgType.Warning);
                Test.CancelTest();
            }
        }

        public void SkewMeasurementwithoutInfiniiscan()
        {
            try
            {
                ScopeIO = ZenriVio.Framework.FW.IO.Scope;

                ScopeIO.Output(":MEASURE:Scratch");
                ScopeIO.Output(":ACQuire:SRATe 40G");
                ScopeIO.Output(":ACQuire:POINts 200");

                ScopeIO.Output(":MEASure:DEFine DELTatime,RISING,1,MIDDLE,FALLING,1,MIDDLE");
                ScopeIO.Output(":MEASure:DELTatime channel1,channel3");

                ScopeIO.Output(":MEASure:DEFine DELTatime,FALLING,2,MIDDLE,RISING,2,MIDDLE");
                ScopeIO.Output(":MEASure:DELTatime channel1,channel3");

                int counter = 0;
                double deltaPosRise1MidNegFall1MidSum = 0.0;
                double deltaPosFall2MidNegRise2MidSum = 0.0;

                double measuringDouble = 0.0;
                double measuringDouble2 = 0.0;

                int sample = Convert.ToInt32(cfgVar.GetVariable("DifferentialSkew_SampleSize"));
                while (counter < sample)
                {
                    // Checking for cancel on each pass matters because rejected captures do not
                    // advance the counter, so the loop can run many more than sample passes.
                    CheckForCancel();
                    ScopeIO.Output(":DIG");
                    string queryReturn = ScopeIO.Query(":meas:res?");

                    string[] resultsSplit = queryReturn.Split(new Char[] { ',' });

                    // Field 8 of the comma-separated results feeds the first sum and field 1 the
                    // second. A capture counts only when neither field is the string 9.99999E+37;
                    // otherwise CDISPLAY is sent and another capture is taken.
                    measuringDouble = Convert.ToDouble(resultsSplit[8]);
                    measuringDouble2 = Convert.ToDouble(resultsSplit[1]);

                    if (resultsSplit[1] != "9.99999E+37" && resultsSplit[8] != "9.99999E+37")
                    {
                        deltaPosRise1MidNegFall1MidSum += measuringDouble;
                        deltaPosFall2MidNegRise2MidSum += measuringDouble2;
                        counter++;
                    }
                    else
                    {
                        ScopeIO.Output("CDISPLAY");
                    }
                
                // Recomputed on every pass but divided by sample, so the fields hold the true mean
                // only after the last valid capture. For example, sample 4 with a sum of 40 ps
                // gives 10 ps. With sample 0 the loop never runs and the fields keep their
                // previous values.
                deltaPosRise1MidNegFall1MidMean = deltaPosRise1MidNegFall1MidSum / sample;
                deltaPosFall2MidNegRise2MidMean = deltaPosFall2MidNegRise2MidSum / sample;

                }
            }
            catch (Exception ex)
            {
                UserMsg.Tell("Error thrown: \n" + ex.Message + "\nfrom Cust_TxDifferentialSkewTest->SkewMeasurementNoISCAN", UserMsg.EMsgType.Warning);
                Test.CancelTest();
            }
        }

        public void SkewCalculateAndReportVariables()
        {
            try
            {
                SpecialGetStatFunc();
                // The reported skew is the average of the two means' magnitudes: −20 ps and 30 ps
                // give 25 ps. SpecialGetStatFunc runs first, so the means read from the scope
                // replace any left by the sampling loop.
                TxSkewMean = ((Math.Abs(deltaPosRise1MidNegFall1MidMean) + Math.Abs(deltaPosFall2MidNegRise2MidMean)) / 2.0);

                Eval.SetVar("deltaPosRise1MidNegFall1MidMean", deltaPosRise1MidNegFall1MidMean);
                Eval.SetVar("deltaPosFall2MidNegRise2MidMean", deltaPosFall2MidNegRise2MidMean);
                Eval.SetVar("TxSkewMean", TxSkewMean);
            }
            catch(Exception ex)
            {
                UserMsg.Tell("Error thrown: \n" + ex.Message + "\nfrom Cust_TxDifferentialSkewTest->SkewCalculateAndReportVariables", UserMsg.EMsgType.Warning);
                Test.CancelTest();
            }
        }

        public void SpecialGetStatFunc()
        {
            try
            {
                ScopeIO = ZenriVio.Framework.FW.IO.Scope;
                string queryReturn = ScopeIO.Query(":meas:res?");

                string[] resultsSplit = queryReturn.Split(new Char[] { ',' });

                // Fields 11 and 4 of the result list overwrite the two means. As in the sampling
                // loop, the higher field index goes to the first delta.
                deltaPosRise1MidNegFall1MidMean = Convert.ToDouble(resultsSplit[11]);
                deltaPosFall2MidNegRise2MidMean = Convert.ToDouble(resultsSplit[4]);
            }
            catch (Exception ex)
            {
                UserMsg.Tell("Error thrown: \n" + ex.Message + "\nfrom Cust_TxDifferentialSkewTest->SpecialGetStatFunc", UserMsg.EMsgType.Warning);
                Test.CancelTest();
            }
        }

        public void ThresholdSettings()
        {
            // Sets each channel's top and base to the voltages measured earlier, then applies
            // 80/50/20 percent thresholds to that channel.
            ScopeIO.Output(":MEASure:DEFine TOPBase," + DutTxPosVTop + "," + DutTxPosVBase + "," + cfgVar.GetVariable("DutTxPos"));
            ScopeIO.Output(":MEASure:DEFine THResholds,percent,80,50,20,"
                + cfgVar.GetVariable("DutTxPos"));

            ScopeIO.Output(":MEASure:DEFine TOPBase," + DutTxNegVTop + "," + DutTxNegVBase + "," + cfgVar.GetVariable("DutTxNeg"));
            ScopeIO.Output(":MEASure:DEFine THResholds,percent,80,50,20,"
                + cfgVar.GetVariable("DutTxNeg"));
        }
    }
}
