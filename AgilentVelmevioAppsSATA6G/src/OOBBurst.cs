/*
 * Represents one out-of-band burst by its start and end times and checks its width against a
 * window. The window is 103.5–109.9 ns, widened on both sides by the OOBResTestBurstTol config
 * value in nanoseconds. The check is the constructor's last step, so a burst outside the window
 * cannot be constructed. VerifyOOBBurst either returns true or throws OOBInconsistencyException
 * carrying the burst number, type, width and index count.
 */
using System;

namespace Agilent.Velmevio.Apps.SATA6G
{
	public class OOBBurst
	{
        private TestStepLib.Config cfgVar = TestStepLib.Config.GetInstance();

        /// <summary>
        /// Holds up to six other bursts through the indexer, indices 0–5; it is separate from this
        /// burst's own times.
        /// </summary>
        private OOBBurst[] burst = new OOBBurst[6];
        private double burstNumber = 0.0;
        private double startBurstTime = 0.0;
        private double endBurstTime = 0.0;
        private double burstTime = 0.0;
        private int signalCount = 0;
        private double burstTimeLowerMargin = 1.035E-7;
        private double burstTimeUpperMargin = 1.099E-7;
        private bool burstVerified = false;
        private string OOBBurstType = "";

        public OOBBurst(double burstNum, double startBurst, double endBurst, string OOBType, int signalIndexCount)
        {
            this.burstNumber = burstNum;
            this.startBurstTime = startBurst;
            this.endBurstTime = endBurst;
            this.burstTime = 0;
            this.OOBBurstType = OOBType;
            this.signalCount = signalIndexCount;
            this.burstTimeLowerMargin = burstTimeLowerMargin - (Convert.ToDouble(cfgVar.GetVariable("OOBResTestBurstTol")) * 1E-9);
            this.burstTimeUpperMargin = burstTimeUpperMargin + (Convert.ToDouble(cfgVar.GetVariable("OOBResTestBurstTol")) * 1E-9);
            burstVerified = VerifyOOBBurst();
        }

        public OOBBurst this[int i]
        {
            get
            {  
                return this.burst[i]; 
            }
            set
            {  
                this.burst[i] = value;
            }
        }

        public double startTime
        {
            get
            {
                return startBurstTime; 
            }
            set
            {
                this.startBurstTime = value;
            }
        }
        
        public double endTime
        {
            get
            {
                return endBurstTime; 
            }
            set
            {
                this.endBurstTime = value;
            }
        }

        public double burstNum
        {
            get
            {
                return burstNumber;
            }
            set
            {
                this.burstNumber = value;
            }
        }

        public string oobType
        {
            get
            {
                return OOBBurstType;
            }
        }

        public bool VerifyOOBBurst()
        {
            burstTime = endBurstTime - startBurstTime;
            // Bounds are inclusive. The width is recomputed from the current times on each call,
            // so values changed through the setters are checked on the next call.
            if (burstTime < burstTimeLowerMargin || burstTime > burstTimeUpperMargin)
            {
                throw new OOBInconsistencyException("Inconsistency detected while expecting " + oobType + " Burst" + burstNumber + " at OOB index count " + signalCount + " with after Low Passed Filter detected burst width of " + String.Format(Globals.Format000point00ns,burstTime) + "s", burstNumber, oobType,burstTime,signalCount);
            }
            return true;
        }
    }
}
