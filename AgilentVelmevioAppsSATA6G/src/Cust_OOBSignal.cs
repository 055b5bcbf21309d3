/*
 * Holds one out-of-band signal as six bursts and five gaps and derives its total duration and time
 * span from them. The arrays are shallow copies of the caller's, so the burst and gap objects
 * themselves are shared. OOBSignalTime runs every burst and gap check; the burst checks throw on
 * their own. A gap check that returns false sets inconsistencyDetected and throws unless
 * throwError is false. VerifyOOBSignalWithinTriggerPulse then tests that span against a trigger
 * pulse window.
 */
using System.Collections;

namespace Agilent.Velmevio.Apps.SATA6G
{
	public class Cust_OOBSignal
	{
        private double oobStartTime = 0.0;
        private double oobEndTime = 0.0;
		private int OOBSignalNumber = 0;
        private double oobSignalTime = 0.0;
        public bool inconsistencyDetected = false;
        private ArrayList OOBSignalArray = new ArrayList();
        public OOBBurst[] oobBurst = new OOBBurst[6];
        public OOBGap[] oobGap = new OOBGap[6];
        private string OOBType = "";
        private bool throwError = true;

        public Cust_OOBSignal(int OOBSignalNumber, string OOBType, OOBBurst[] oobBursts, OOBGap[] oobGaps)
        {
            this.OOBSignalNumber = OOBSignalNumber;
            this.OOBType = OOBType;
            this.oobBurst = (OOBBurst[])oobBursts.Clone();
            this.oobGap = (OOBGap[])oobGaps.Clone();
        }

        /// <summary>
        /// Passing throwError false makes a failed gap check in OOBSignalTime only set
        /// inconsistencyDetected and return the last stored time.
        /// </summary>
        public Cust_OOBSignal(int OOBSignalNumber, string OOBType, OOBBurst[] oobBursts, OOBGap[] oobGaps, bool throwError)
        {
            this.throwError = throwError;
            this.OOBSignalNumber = OOBSignalNumber;
            this.OOBType = OOBType;
            this.oobBurst = (OOBBurst[])oobBursts.Clone();
            this.oobGap = (OOBGap[])oobGaps.Clone();
        }

        public Cust_OOBSignal this[int i]
        {
            get
            {  
                return (Cust_OOBSignal)this.OOBSignalArray[i]; 
            }
            set
            {  
                // Appends value; i is not used, so items are read back in the order they were
                // assigned.
                this.OOBSignalArray.Add(value); 
            }
        }

        public double OOBSignalTime
        {
            get
            {
                // If the burst times and gap times are within correct range, verified == true
                if (oobBurst[0].VerifyOOBBurst() && oobBurst[1].VerifyOOBBurst() &&
                    oobBurst[2].VerifyOOBBurst() && oobBurst[3].VerifyOOBBurst() &&
                    oobBurst[4].VerifyOOBBurst() && oobBurst[5].VerifyOOBBurst() &&
                    oobGap[0].VerifyOOBGap() && oobGap[1].VerifyOOBGap() &&
                    oobGap[2].VerifyOOBGap() && oobGap[3].VerifyOOBGap() &&
                    oobGap[4].VerifyOOBGap())
                {
                    // Example: first burst starts at 1.0 µs and fifth gap ends at 2.5 µs, giving
                    // 1.5 µs.
                    oobSignalTime = oobGap[4].endTime - oobBurst[0].startTime;
                }
                else
                {
                    inconsistencyDetected = true;
                    if (throwError)
                    {
                        throw new OOBInconsistencyException("Inconsistency detected at "+OOBType+": OOBSignalResponse Number "+OOBSignalNumber, OOBSignalNumber,OOBType);
                    }
                }
                // On a failure with throwError false this is the previous value: 0 or whatever the
                // setter wrote.
                return oobSignalTime;
            }
            set
            {
                this.oobSignalTime = value; 
            }
        }

        public bool VerifyOOBSignalWithinTriggerPulse(double triggerStart, double triggerEnd)
        {
            
            // Bounds are inclusive; with a trigger of 0–10 µs, a signal spanning 2–12 µs throws.
            // The method never returns false.
            if (OOBSignalStartTime < triggerStart || OOBSignalStartTime > triggerEnd || OOBSignalEndTime < triggerStart || OOBSignalEndTime > triggerEnd)
            {
                throw new OOBInconsistencyException("Detected current OOB Signal not within current pulse generator trigger pulse bracket!");
            }
            return true;
        }

        public double OOBSignalStartTime
        {
            get
            {
                // Always read from the first burst; the value written by the setter is not used
                // here.
                return oobBurst[0].startTime;
            }
            set
            {
                this.oobStartTime = value;
            }
        }

        public double OOBSignalEndTime
        {
            get
            {
                // Always read from the fifth gap, index 4.
                return oobGap[4].endTime;
            }
            set
            {
                this.oobEndTime = value;
            }
        }

    }
}
