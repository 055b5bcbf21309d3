/*
 * Prepares an oscilloscope for out-of-band signal detection on the DUT transmit pair, whose
 * channel names come from the config variables DutTxPos and DutTxNeg. ImplementPerformStep zeroes
 * every measurement field, runs PreDetectionSetup, then sets the config flag
 * StartedOOBResponseDetectionSetup. PreDetectionSetup sizes the input channels and confirms a
 * trigger through VerifyTrigger. It then builds a chain of math functions: FUNC1 is the
 * pos-minus-neg difference, FUNC2 is its square, and FUNC3 and FUNC4 are two cascaded 350 MHz
 * low-pass filters. At each stage it measures Vpp, Vmin and Vmax and sets that function's vertical
 * range from them. The final filtered Vpp, scaled by the tVoltThresh percentage, is exposed as
 * DutTxDifftVoltPoint.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using static TestStepLib.Test;
using TestStepLib.Steps;
using ZenriVio.Framework;
namespace Agilent.Velmevio.Apps.SATA6G
{
    public class Cust_OOBResponseDetectionSetup : TestStep
    {
        //Properties:
        private const double IllegalValue = 8.999999813669171e+37;   //8.99999981366917E+37 indicates that the value has not been set yet or is invalid  

        /// <summary>
        /// Shared config store: it supplies the channel names and the tVoltThresh percentage, and
        /// it receives the started flag.
        /// </summary>
        TestStepLib.Config cfgVar = TestStepLib.Config.GetInstance();
        /// <summary>
        /// Assigned at the start of PreDetectionSetup; VerifyTrigger uses it, so VerifyTrigger must
        /// only run after that assignment.
        /// </summary>
        AgtAppUtilClass.Sicl ScopeIO;
        AgtAppUtilClass.Sicl PulseIO;
        /// <summary>
        /// Defaults that PreDetectionSetup overwrites from the scope frame version before they are
        /// sent to the instrument.
        /// </summary>
        double samplingRate = 2e9;
        double memoryDepth = 5e6;

        /// <summary>
        /// Raw measurements and derived scale, offset and range values for each stage;
        /// InitializeVars zeroes all of them so every run starts from the same values.
        /// </summary>
        private double DutTxPosVTop;
        private double DutTxPosVBase;
        private double DutTxNegVTop;
        private double DutTxNegVBase;
        private double DutTxPosVpp;
        private double DutDiffCh1minusCh3;
        private double DutTxVertScalePos;
        private double DutTxVertScaleNeg;
        private double DutTxOffset;
        private double DutTxTriggerLevel;

        private double DutTxDiffVmin;
        private double DutTxDiffVMax;
        private double DutTxDiffVpp;
        private double DutTxDiffRange;
        private double DutTxDiffScale;
        private double DutTxDiffOffset;
        private double DutTxDiffCurrentEdge;
        private double DutTxDiffPreviousEdge;
        private double DutTxDiffStartEdge;
        private double DutTxDiffEndEdge;
        private double DutTxDiffTimeBtwEdge;
        private double DutTxDiffBurstStart;
        private double DutTxDiffBurstEnd;
        private double DutTxDiffGapStart;
        private double DutTxDiffGapEnd;

        private double DutTriggerVmin;
        private double DutTriggerVmax;
        private double DutTriggerVpp;
        private double DutTriggerRange;
        private double DutTriggerScale;
        private double DutTriggerOffset;
        private double DutTriggerCurrentEdge;
        private double DutTriggerPreviousEdge;
        private double DutTriggerStartEdge;
        private double DutTriggerEndEdge;
        private double DutTriggerOffsetEdge;
        private double DutTriggerTimeBtwTrigger;

        private double DutTxDiffSquareVmin;
        private double DutTxDiffSquareVMax;
        private double DutTxDiffSquareVpp;
        private double DutTxDiffSquareRange;
        private double DutTxDiffSquareScale;
        private double DutTxDiffSquareOffset;

        private double DutTxDiffSquareLPF1Vmin;
        private double DutTxDiffSquareLPF1VMax;
        private double DutTxDiffSquareLPF1Vpp;
        private double DutTxDiffSquareLPF1Range;
        private double DutTxDiffSquareLPF1Scale;
        private double DutTxDiffSquareLPF1Offset;

        private double DutTxDiffSquareLPF2Vmin;
        private double DutTxDiffSquareLPF2VMax;
        private double DutTxDiffSquareLPF2Vpp;
        private double DutTxDiffSquareLPF2Range;
        private double DutTxDiffSquareLPF2Scale;
        private double DutTxDiffSquareLPF2Offset;

        private double DutTxDiffSquareLPF2TVolt;
        /// <summary>
        /// tVoltPercentage is read from config as a percent; tVoltPoint is that percent of the
        /// final low-passed Vpp.
        /// </summary>
        private double tVoltPercentage;
        private double tVoltPoint;

        /// <summary>
        /// Stays 0 after InitializeVars until PreDetectionSetup reaches its last step, so a run
        /// that fails earlier leaves it at 0.
        /// </summary>
        public double DutTxDifftVoltPoint
        {
            get { return tVoltPoint; }
        }

        public Cust_OOBResponseDetectionSetup()
        {
           
        }//constructor

        //Top Level flow of OOB Acquisition Step
        public override bool ImplementPerformStep()
        {
            // Fields must be zeroed before setup, because later steps overwrite only some of them.
            InitializeVars();
            PreDetectionSetup();
            // Reached only if PreDetectionSetup returns instead of propagating an exception.
            cfgVar.SetVariable("StartedOOBResponseDetectionSetup", "true");

            return (true);
        }//ImplementPerformStep()

        public void InitializeVars()
        {
            DutTxPosVTop = 0.0;
            DutTxPosVBase = 0.0;
            DutTxNegVTop = 0.0;
            DutTxNegVBase = 0.0;
            DutTxPosVpp = 0;
            DutDiffCh1minusCh3 = 0;     
            DutTxVertScalePos = 0.0;
            DutTxVertScaleNeg = 0.0;               
            DutTxOffset = 0;
            DutTxTriggerLevel = 0;

            DutTxDiffVmin = 0.0;
            DutTxDiffVMax = 0.0;
            DutTxDiffVpp = 0.0;
            DutTxDiffRange = 0.0;
            DutTxDiffScale = 0.0;
            DutTxDiffOffset = 0.0;
            DutTxDiffCurrentEdge = 0.0;
            DutTxDiffPreviousEdge = 0.0;
            DutTxDiffStartEdge = 0.0;
            DutTxDiffEndEdge = 0.0;
            DutTxDiffTimeBtwEdge = 0.0;
            DutTxDiffBurstStart = 0.0;
            DutTxDiffBurstEnd = 0.0;
            DutTxDiffGapStart = 0.0;
            DutTxDiffGapEnd = 0.0;

            DutTriggerVmin = 0.0;
            DutTriggerVmax = 0.0;
            DutTriggerVpp = 0.0;
            DutTriggerRange = 0.0;
            DutTriggerScale = 0.0;
            DutTriggerOffset = 0.0;
            DutTriggerCurrentEdge = 0.0;
            DutTriggerPreviousEdge = 0.0;
            DutTriggerStartEdge = 0.0;
            DutTriggerEndEdge = 0.0;
            DutTriggerOffsetEdge = 0.0;
            DutTriggerTimeBtwTrigger = 0.0;

            DutTxDiffSquareVmin = 0.0;
            DutTxDiffSquareVMax = 0.0;
            DutTxDiffSquareVpp = 0.0;
            DutTxDiffSquareRange = 0.0;
            DutTxDiffSquareScale = 0.0;
            DutTxDiffSquareOffset = 0.0;

            DutTxDiffSquareLPF1Vmin = 0.0;
            DutTxDiffSquareLPF1VMax = 0.0;
            DutTxDiffSquareLPF1Vpp = 0.0;
            DutTxDiffSquareLPF1Range = 0.0;
            DutTxDiffSquareLPF1Scale = 0.0;
            DutTxDiffSquareLPF1Offset = 0.0;

            DutTxDiffSquareLPF2Vmin = 0.0;
            DutTxDiffSquareLPF2VMax = 0.0;
            DutTxDiffSquareLPF2Vpp = 0.0;
            DutTxDiffSquareLPF2Range = 0.0;
            DutTxDiffSquareLPF2Scale = 0.0;
            DutTxDiffSquareLPF2Offset = 0.0;

            DutTxDiffSquareLPF2TVolt = 0.0;
            tVoltPercentage= 0.0;
            tVoltPoint = 0.0;
        }

        //Initialize Scope for OOB Detection
        public void PreDetectionSetup()
        {
            try
            {
                // CheckForCancel is called between stages, so a cancel raised there lands in the
                // UserCancelledTestException handler below.
                CheckForCancel();

                ScopeIO = ZenriVio.Framework.FW.IO.Scope;
                PulseIO = ZenriVio.Framework.FW.IO.GetConnection("pulsegen");

                //Prepare Scope for Acq step
                ScopeIO.Output(":SYSTEM:PRESET");
                // Preset, stop and autoscale give known starting settings; the 5.5 s sleep gives
                // autoscale time to finish before the channel scales are read.
                ScopeIO.Output(":STOP");

                ScopeIO.Output(":AUTOSCALE");
                Thread.Sleep(5500);

                ScopeIO.Output(":CHANNEL1:DISPLAY OFF");
                ScopeIO.Output(":CHANNEL3:DISPLAY OFF");
                ScopeIO.Output(":CHANNEL4:DISPLAY OFF");
                // The autoscaled scale of each transmit channel is the starting point for later
                // sizing.
                DutTxVertScalePos = Convert.ToDouble(ScopeIO.Query(":" + cfgVar.GetVariable("DutTxPos") + ":scale?"));
                DutTxVertScaleNeg = Convert.ToDouble(ScopeIO.Query(":" + cfgVar.GetVariable("DutTxNeg") + ":scale?"));
                // This is an initial difference range of 8 divisions, doubled for the difference
                // of two channels. For example, 0.1 V/div gives 1.6 V. FUNC1 uses it until its own
                // measurement replaces it.
                DutTxDiffRange = DutTxVertScalePos * 2 * 8;

                // Both branches give the same record length: 25e6 points at 10 GSa/s and 5e6
                // points at 2 GSa/s are each 2.5 ms.
                if(ZenriVio.Framework.FW.IO.Scope.FrameVersion >= 1 )  // TF or TG frame detected
                {
                    samplingRate = 10000e6;
                    memoryDepth = 25e6;
                }
                else   //DSO 8000/9000
                {
                    samplingRate = 2000e6;
                    memoryDepth = 5e6;
                }
                ScopeIO.Output(":ACQUIRE:SRATE " + samplingRate.ToString());
                ScopeIO.Output(":ACQUIRE:POINTS " + memoryDepth.ToString());
                Cust_Statics.AcquireSetupStatic("RTIME", memoryDepth.ToString(), samplingRate.ToString(), "OFF");
                // The left reference with zero position starts the record at the trigger, at 200
                // µs per division.
                ScopeIO.Output(":TIMEBASE:REFERENCE LEFT");
                ScopeIO.Output(":TIMEBASE:POSITION 0");
                ScopeIO.Output(":TIMEBASE:SCALE 200E-6");

                CheckForCancel();

                ScopeIO.Output(":MEASURE:Scratch");
                ScopeIO.Output(cfgVar.GetVariable("DutTxPos") + ":SCAL " + DutTxVertScalePos);
                ScopeIO.Output(cfgVar.GetVariable("DutTxPos") + ":OFFSET 0");
                ScopeIO.Output(cfgVar.GetVariable("DutTxNeg") + ":SCAL " + DutTxVertScaleNeg);
                ScopeIO.Output(cfgVar.GetVariable("DutTxNeg") + ":OFFSET 0");
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY ON");
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY ON");
                ScopeIO.Output(":TRIGger:MODE EDGE");
                ScopeIO.Output(":TRIGger:EDGE:SLOPE POSITIVE");
                // The first acquisition triggers on a rising edge of channel 4 at 75 mV, with
                // single sweep, so each :DIG captures one record.
                ScopeIO.Output(":TRIGger:EDGE:SOURCE Channel4");
                ScopeIO.Output(":TRIGger:LEVEL Channel4,75E-3");
                ScopeIO.Output(":TRIGger:SWEEP SINGLE");
                
                // The queries that follow measure the record captured by this :DIG.
                ScopeIO.Output(":DIG");

                DutTxPosVpp = Convert.ToDouble(ScopeIO.Query(":MEAS:VPP? " + cfgVar.GetVariable("DutTxPos")));
                DutTxPosVBase = Convert.ToDouble(ScopeIO.Query(":MEAS:VMIN? " + cfgVar.GetVariable("DutTxPos")));
                DutTxNegVBase = Convert.ToDouble(ScopeIO.Query(":MEAS:VMIN? " + cfgVar.GetVariable("DutTxNeg")));

                // Scale gives 20% headroom over 8 divisions, and offset is VBase + Vpp/2, the
                // signal midpoint. For example, Vpp 0.4 V and VBase -0.2 V give 0.06 V/div and
                // offset 0. The trigger level then lands at 0.096 V, which is 20% of the
                // 8-division span above the offset.
                DutTxVertScalePos = DutTxPosVpp * 1.2 / 8.0;
                DutTxOffset = ((DutTxPosVpp + DutTxPosVBase + DutTxPosVBase) / 2.0);
                DutTxTriggerLevel = DutTxVertScalePos * 8 * 0.2 + DutTxOffset;              

                ScopeIO.Output(":MEAS:CLEAR");
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY OFF");
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY OFF");
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":SCAL " + DutTxVertScalePos);
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":OFFSET " + DutTxOffset);
                // The negative channel receives the positive channel's scale and offset, so both
                // traces share one vertical setting.
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":SCAL " + DutTxVertScalePos);
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":OFFSET " + DutTxOffset);
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY ON");
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY ON");
                // VerifyTrigger throws if no trigger occurs, and that exception is handled by the
                // general catch below.
                VerifyTrigger();

                DutTxPosVpp = Convert.ToDouble(ScopeIO.Query(":MEAS:VPP? " + cfgVar.GetVariable("DutTxPos")));
                // A Vpp under 10 mV, or at or above the sentinel, aborts with "OOB Signal Not
                // Found" through the general catch.
                if (DutTxPosVpp < 0.01 || DutTxPosVpp > IllegalValue)
                {
                    throw new Exception("OOB Signal Not Found");
                }

                CheckForCancel();

                ScopeIO.Output(":MEASURE:Scratch");
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY OFF");
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY OFF");
                
                //Trigger Analysis

                ScopeIO.Output(":CHAN4:OFFSET 0");
                ScopeIO.Output(":CHAN4:DISPLAY ON");

                ScopeIO.Output(":DIG");
                DutTriggerVpp = Convert.ToDouble(ScopeIO.Query(":MEAS:VPP? Chan4"));
                DutTriggerVmin = Convert.ToDouble(ScopeIO.Query(":MEAS:VMIN? Chan4"));
                DutTriggerVmax = Convert.ToDouble(ScopeIO.Query(":MEAS:VMAX? Chan4"));  
                
                // Range is four times the trigger Vpp, spread over 8 divisions, with the offset at
                // the midpoint. For example, Vpp 0.5 V and Vmin 0 V give range 2 V, 0.25 V/div and
                // offset 0.25 V.
                DutTriggerRange = DutTriggerVpp * 4;
                DutTriggerScale = DutTriggerRange / 8;
                DutTriggerOffset = (DutTriggerVpp / 2) + DutTriggerVmin;


                ScopeIO.Output(":FUNC1:RANGE " + DutTriggerRange);
                ScopeIO.Output(":FUNC1:OFFSET " + DutTriggerOffset);

                CheckForCancel();

                ScopeIO.Output(":MEASURE:Scratch");
                ScopeIO.Output(":CHAN4:DISPLAY OFF");
                // FUNC1 is redefined as the pos-minus-neg difference; its offset is then zeroed
                // and its range set from the initial autoscale estimate.
                ScopeIO.Output(":FUNC1:SUBT " + cfgVar.GetVariable("DutTxPos") + "," + cfgVar.GetVariable("DutTxNeg"));

                ScopeIO.Output(":FUNC1:OFFSET 0");
                ScopeIO.Output(":FUNC1:VERTICAL MANUAL");
                ScopeIO.Output(":FUNC1:VERTICAL:RANGE " + DutTxDiffRange);
                ScopeIO.Output(":FUNC1:DISPLAY ON");

                ScopeIO.Output(":DIG");
                DutTxDiffVpp = Convert.ToDouble(ScopeIO.Query(":MEAS:VPP? Func1"));
                DutTxDiffVmin = Convert.ToDouble(ScopeIO.Query(":MEAS:VMIN? Func1"));
                DutTxDiffVMax = Convert.ToDouble(ScopeIO.Query(":MEAS:VMAX? Func1"));

               
                // The difference range gets 30% headroom, with the offset at the midpoint. For
                // example, Vpp 0.8 V and Vmin -0.4 V give range 1.04 V and offset 0.
                DutTxDiffRange = DutTxDiffVpp * 1.3;
                DutTxDiffScale = DutTxDiffRange / 8;
                DutTxDiffOffset = (DutTxDiffVpp / 2) + DutTxDiffVmin;

                ScopeIO.Output(":FUNC1:RANGE " + DutTxDiffRange);
                ScopeIO.Output(":FUNC1:OFFSET " + DutTxDiffOffset);

                CheckForCancel();

                ScopeIO.Output(":MEASURE:Scratch");
                ScopeIO.Output(":Func1:DISPLAY OFF");

                // Squaring the difference makes both polarities non-negative, so FUNC2 follows the
                // signal's power.
                ScopeIO.Output(":FUNCtion2:MULTiply FUNC1,FUNC1");
                ScopeIO.Output(":FUNC2:OFFSET 0");
                ScopeIO.Output(":FUNC2:VERTICAL MANUAL");
                ScopeIO.Output(":FUNC2:DISPLAY ON");

                DutTxDiffSquareVpp = Convert.ToDouble(ScopeIO.Query(":MEAS:VPP? Func2"));
                DutTxDiffSquareVmin = Convert.ToDouble(ScopeIO.Query(":MEAS:VMIN? Func2"));
                DutTxDiffSquareVMax = Convert.ToDouble(ScopeIO.Query(":MEAS:VMAX? Func2"));

                // The squared and filtered stages all use 2.67 times their Vpp as range. For
                // example, Vpp 0.15 gives a range of about 0.40.
                DutTxDiffSquareRange = DutTxDiffSquareVpp * 2.67;
                DutTxDiffSquareScale = DutTxDiffSquareRange / 8;
                DutTxDiffSquareOffset = (DutTxDiffSquareVpp / 2) + DutTxDiffSquareVmin;

                ScopeIO.Output(":FUNC2:RANGE " + DutTxDiffSquareRange);


                CheckForCancel();

                ScopeIO.Output(":MEASURE:Scratch");
                ScopeIO.Output(":Func2:DISPLAY OFF");
                // FUNC3 low-passes the squared signal at 350 MHz, and FUNC4 filters FUNC3 again at
                // the same cutoff, so the two stages act in cascade.
                ScopeIO.Output(":FUNCtion3:LOWPass FUNCTION2,350E+6");
                ScopeIO.Output(":FUNC3:OFFSET 0");
                ScopeIO.Output(":FUNC3:VERTICAL MANUAL");
                ScopeIO.Output(":FUNC3:DISPLAY ON");

                DutTxDiffSquareLPF1Vpp = Convert.ToDouble(ScopeIO.Query(":MEAS:VPP? Func3"));
                DutTxDiffSquareLPF1Vmin = Convert.ToDouble(ScopeIO.Query(":MEAS:VMIN? Func3"));
                DutTxDiffSquareLPF1VMax = Convert.ToDouble(ScopeIO.Query(":MEAS:VMAX? Func3"));

                DutTxDiffSquareLPF1Range = DutTxDiffSquareLPF1Vpp * 2.67;
                DutTxDiffSquareLPF1Scale = DutTxDiffSquareLPF1Range / 8;
                DutTxDiffSquareLPF1Offset = (DutTxDiffSquareLPF1Vpp / 2) + DutTxDiffSquareLPF1Vmin;

                ScopeIO.Output(":FUNC3:RANGE " + DutTxDiffSquareLPF1Range);                
                
                CheckForCancel();

                ScopeIO.Output(":MEASURE:Scratch");
                ScopeIO.Output(":Func3:DISPLAY OFF");
                ScopeIO.Output(":FUNCtion4:LOWPass FUNCTION3,350E+6");
                ScopeIO.Output(":FUNC4:OFFSET 0");
                ScopeIO.Output(":FUNC4:VERTICAL MANUAL");
                ScopeIO.Output(":FUNC4:DISPLAY ON");

                DutTxDiffSquareLPF2Vpp = Convert.ToDouble(ScopeIO.Query(":MEAS:VPP? Func4"));
                DutTxDiffSquareLPF2Vmin = Convert.ToDouble(ScopeIO.Query(":MEAS:VMIN? Func4"));
                DutTxDiffSquareLPF2VMax = Convert.ToDouble(ScopeIO.Query(":MEAS:VMAX? Func4"));

                DutTxDiffSquareLPF2Range = DutTxDiffSquareLPF2Vpp * 2.67;
                DutTxDiffSquareLPF2Scale = DutTxDiffSquareLPF2Range / 8;
                DutTxDiffSquareLPF2Offset = (DutTxDiffSquareLPF2Vpp / 2) + DutTxDiffSquareLPF2Vmin;

                ScopeIO.Output(":FUNC4:RANGE " + DutTxDiffSquareLPF2Range);
                ScopeIO.Output(":MEASURE:Scratch");
                ScopeIO.Output(":Func4:DISPLAY OFF");
                // Two graticules are set up: FUNC4 goes in the first, and the FUNC1 difference and
                // channel 4 share the second.
                ScopeIO.Output(":DISPLAY:GRATICULE GRID");
                ScopeIO.Output(":DISPLAY:GRATICULE:NUMBER 2");
                ScopeIO.Output(":DISPlay:GRATicule:SETGrat Fn4,1");
                ScopeIO.Output(":DISPlay:GRATicule:SETGrat Fn1,2");
                ScopeIO.Output(":DISPlay:GRATicule:SETGrat CHN4,2");

                ScopeIO.Output(":FUNC4:DISPLAY ON");
                ScopeIO.Output(":FUNC1:DISPLAY ON");
                ScopeIO.Output(":CHAN4:DISPLAY ON");
                // A final acquisition with all three traces shown, followed by a 15 s wait before
                // the step continues.
                ScopeIO.Output(":DIG");
                Thread.Sleep(15000);
                
               tVoltPercentage =  Convert.ToDouble( cfgVar.GetVariable( "tVoltThresh" ) );
               tVoltPoint = (tVoltPercentage / 100) * DutTxDiffSquareLPF2Vpp;
            }
            catch (UserCancelledTestException)
            {
                // Cancellation is rethrown as a new UserCancelledTestException, so it propagates
                // to the caller instead of reaching the general handler.
                throw new UserCancelledTestException("User Cancelled Setup");
            }
            catch (Exception ex)
            {

                // Any other failure shows the message to the user and calls CancelTest; the
                // exception itself is not rethrown here.
                AgtAppUtilClass.UserMsg.Tell("Error thrown: \n" + ex.Message + "\nFrom Cust_OOBResponseDetectionSetup->PreDetectionSetup",
                   AgtAppUtilClass.UserMsg.EMsgType.Error);
                CancelTest();
            }
        }

        //Check to determine if scope receives an OOB response trigger from pulse gen
        public void VerifyTrigger()
        {
            // The edge source moves to channel 1 during the check. *CLS clears status first, so
            // :TER? reports only triggers that happen after this point.
            ScopeIO.Output(":TRIGger:EDGE:SOURCE Channel1");
            ScopeIO.Output("*CLS");
            ScopeIO.Output(":RUN");
            // The run gets 2 s to catch a trigger before the trigger event register is read.
            Thread.Sleep(2000);
            string result = ScopeIO.Query(":TER?");
            Thread.Sleep(2000);
            // NUL and line-feed characters are trimmed so the reply compares exactly with "+0",
            // which means no trigger occurred since *CLS.
            result = result.Trim(new char[] { (char)0x00 });
            result = result.Trim(new char[] { (char)10 });
            if (result.Equals("+0"))
            {
                // When thrown, the trigger source stays on channel 1, because the restore below is
                // skipped.
                throw new Exception("OOB Signal Trigger not found");
            }
            // On success the trigger source returns to channel 4, which the first acquisition
            // used.
            ScopeIO.Output(":TRIGger:EDGE:SOURCE Channel4");
        }
    }
}
