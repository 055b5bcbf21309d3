/*
 * Represents one gap between out-of-band bursts and checks or classifies its width. It keeps two
 * windows, each widened by the OOBResTestGapTol config value in nanoseconds: 310.4–329.6 ns for
 * COMINIT and COMRESET, and 103.5–109.9 ns for COMWAKE. VerifyOOBGap checks a typed gap against
 * its own window. Any other type may match either window, and alternateRequestReturnedOOB records
 * which one matched: 0 for the COMINIT window, 1 for COMWAKE. The check runs during construction,
 * and with throwError false a failure returns false instead of throwing.
 */
using System;
using TestStepLib.Steps;
using AgtAppUtilClass;

namespace Agilent.Velmevio.Apps.SATA6G
{
	public class OOBGap
	{
        private TestStepLib.Config cfgVar = TestStepLib.Config.GetInstance();

        /// <summary>
        /// Holds up to five other gaps through the indexer, indices 0–4.
        /// </summary>
        private OOBGap[] gap = new OOBGap[5];
        private double gapNumber = 0.0;
        private double startGapTime = 0.0;
        private double endGapTime = 0.0;
        private double gapTime = 0.0;
        private int signalCount = 0;
        private double gapTimeLowerMarginCOMINIT = 3.104E-7;
        private double gapTimeUpperMarginCOMINIT = 3.296E-7;
        private double gapTimeLowerMarginCOMWAKE = 1.035E-7;
        private double gapTimeUpperMarginCOMWAKE = 1.099E-7;
        private bool gapVerified = false;
        private string OOBGapType = "";
        /// <summary>
        /// Stays -1 until an untyped gap matches one of the windows.
        /// </summary>
        private int returnedOOB = -1;
        private bool throwError = true;

        public OOBGap(double gapNum, double startGap, double endGap, string OOBType, int signalIndexCount)
        {
            this.gapNumber = gapNum;
            this.startGapTime = startGap;
            this.endGapTime = endGap;
            this.OOBGapType = OOBType;
            this.signalCount = signalIndexCount;
            this.gapTime = 0;
            // Example: a tolerance of 1 gives 309.4–330.6 ns for COMINIT and 102.5–110.9 ns for
            // COMWAKE.
            this.gapTimeLowerMarginCOMINIT = gapTimeLowerMarginCOMINIT - (Convert.ToDouble(cfgVar.GetVariable("OOBResTestGapTol")) * 1E-9);
            this.gapTimeUpperMarginCOMINIT = gapTimeUpperMarginCOMINIT + (Convert.ToDouble(cfgVar.GetVariable("OOBResTestGapTol")) * 1E-9);
            this.gapTimeLowerMarginCOMWAKE = gapTimeLowerMarginCOMWAKE - (Convert.ToDouble(cfgVar.GetVariable("OOBResTestGapTol")) * 1E-9);
            this.gapTimeUpperMarginCOMWAKE = gapTimeUpperMarginCOMWAKE + (Convert.ToDouble(cfgVar.GetVariable("OOBResTestGapTol")) * 1E-9);
            gapVerified = VerifyOOBGap();
        }

        public OOBGap(double gapNum, double startGap, double endGap, string OOBType, int signalIndexCount, bool throwError)
        {
            // Assigned before the margins and the check, so the verification at the end of this
            // constructor already follows it.
            this.throwError = throwError;
            this.gapNumber = gapNum;
            this.startGapTime = startGap;
            this.endGapTime = endGap;
            this.OOBGapType = OOBType;
            this.signalCount = signalIndexCount;
            this.gapTime = 0;
            this.gapTimeLowerMarginCOMINIT = gapTimeLowerMarginCOMINIT - (Convert.ToDouble(cfgVar.GetVariable("OOBResTestGapTol")) * 1E-9);
            this.gapTimeUpperMarginCOMINIT = gapTimeUpperMarginCOMINIT + (Convert.ToDouble(cfgVar.GetVariable("OOBResTestGapTol")) * 1E-9);
            this.gapTimeLowerMarginCOMWAKE = gapTimeLowerMarginCOMWAKE - (Convert.ToDouble(cfgVar.GetVariable("OOBResTestGapTol")) * 1E-9);
            this.gapTimeUpperMarginCOMWAKE = gapTimeUpperMarginCOMWAKE + (Convert.ToDouble(cfgVar.GetVariable("OOBResTestGapTol")) * 1E-9);
            // When throwError is false this records whether the width fit, since a failure returns
            // false rather than throwing.
            gapVerified = VerifyOOBGap();
        }

        public OOBGap this[int i]
        {
            get
            {  
                return this.gap[i]; 
            }
            set
            {  
                this.gap[i] = value; 
            }
        }

        public double gapNum
        {
            get
            { 
                return gapNumber;
            }
            set
            {  
                this.gapNumber = value; 
            }
        }

        public double startTime
        {
            get
            {
                return startGapTime; 
            }
            set
            {
                this.startGapTime = value;
            }
        }

        public double endTime
        {
            get
            {
                return endGapTime; 
            }
            set
            {
                this.endGapTime = value;
            }
        }
        
        public string oobType
        {
            get
            {
                return OOBGapType;
            }
            set
            {
                OOBGapType = value;
            }
        }

        public int alternateRequestReturnedOOB
        {
            get
            {
                return returnedOOB;
            }
            set
            {
                returnedOOB = value;
            }
        }

        public bool VerifyOOBGap()
        {
            gapTime = endGapTime - startGapTime;
            // Case-sensitive exact match; any other spelling falls through to the alternating
            // branch.
            if (OOBGapType == "COMINIT" || OOBGapType == "COMRESET")
            {
                // Bounds are inclusive in both typed branches.
                if (gapTime < gapTimeLowerMarginCOMINIT || gapTime > gapTimeUpperMarginCOMINIT)
                {
                    if (throwError)
                    {
                        throw new OOBInconsistencyException("Inconsistency detected while expecting " + oobType + " Gap" + gapNumber + " at OOB index count " + signalCount + " with after Low Passed Filter detected gap width of " + String.Format(Globals.Format000point00ns,gapTime) + "s", gapNumber, OOBGapType,gapTime,signalCount);
                    }
                    return false;
                }
                return true;
            }
            else if (OOBGapType == "COMWAKE")
            {
                if (gapTime < gapTimeLowerMarginCOMWAKE || gapTime > gapTimeUpperMarginCOMWAKE)
                {
                    if (throwError)
                    {
                        throw new OOBInconsistencyException("Inconsistency detected while expecting " + oobType + " Gap" + gapNumber + " at OOB index count " + signalCount + " with after Low Passed Filter detected gap width of " + String.Format(Globals.Format000point00ns,gapTime) + "s", gapNumber, OOBGapType, gapTime, signalCount);
                    }
                    return false;
                }
                return true;
            }
            else
            {
                // Strict bounds here, so a width exactly at a limit fails, though it passes the
                // typed checks. The COMINIT window is tried first. Example with tolerance 0: 320
                // ns gives 0, 106 ns gives 1, and 200 ns fails.
                if (gapTime > gapTimeLowerMarginCOMINIT && gapTime < gapTimeUpperMarginCOMINIT)
                {
                    returnedOOB = 0;
                    return true;
                }
                else if (gapTime > gapTimeLowerMarginCOMWAKE && gapTime < gapTimeUpperMarginCOMWAKE)
                {
                    returnedOOB = 1;
                    return true;
                }
                else
                {
                    if (throwError)
                    {
                        throw new OOBInconsistencyException("Inconsistency detected while expecting alternating COMINIT or COMWAKE Gap" + gapNumber + " at OOB index count " + signalCount + " with after Low Passed Filter detected gap width of " + String.Format(Globals.Format000point00ns,gapTime) + "s", gapNumber, OOBGapType, gapTime, signalCount);
                    }
                    // On failure returnedOOB keeps its previous value.
                    return false;
                }
            }
        }
    }
}
