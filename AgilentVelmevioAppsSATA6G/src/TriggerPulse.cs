/*
 * Holds one trigger pulse from the pulse generator as two edge times and checks its width against
 * the expected width passed in. The width is currentEdge minus previousEdge and is accepted within
 * 1.5 µs either side of pulsegenTriggerPulseWidth, bounds inclusive. The check runs in the
 * constructor, so a pulse outside that range throws OOBInconsistencyException. The measured width
 * is kept in TriggerPulseTime.
 */
namespace Agilent.Velmevio.Apps.SATA6G
{
	public class TriggerPulse
	{
        /// <summary>
        /// Holds up to 150 other pulses through the indexer, indices 0–149.
        /// </summary>
        private TriggerPulse[] trigPulse = new TriggerPulse[150];
        private double previousEdge = 0.0;
        private double currentEdge = 0.0;
        private double pulsegenTriggerPulseWidth = 0.0;
        private double triggerEdgeNumber = 0.0;
        private double actualTriggerWidth = 0.0;
        private bool trigPulseVerified = false;

        public TriggerPulse(double previousEdge, double currentEdge, double triggerEdgeNumber, double pulsegenTriggerPulseWidth)
        {
            this.previousEdge = previousEdge;
            this.currentEdge = currentEdge;
            this.triggerEdgeNumber = triggerEdgeNumber;
            this.pulsegenTriggerPulseWidth = pulsegenTriggerPulseWidth;

            // Changing the edges later through the setters does not re-run this check;
            // VerifyTriggerPulse must be called again.
            trigPulseVerified = VerifyTriggerPulse();
        }

        public TriggerPulse this[int i]
        {
            get
            {  
                return this.trigPulse[i]; 
            }
            set
            {  
                this.trigPulse[i] = value;
            }
        }

        public double startTrigEdge
        {
            get
            {
                return previousEdge; 
            }
            set
            {
                this.previousEdge = value;
            }
        }

        public double endTrigEdge
        {
            get
            {
                return currentEdge; 
            }
            set
            {
                this.currentEdge = value;
            }
        }

        public double pulsegenTrigPulseWidth
        {
            get
            {
                return pulsegenTriggerPulseWidth; 
            }
            set
            {
                this.pulsegenTriggerPulseWidth = value;
            }
        }

        public double trigEdgeNumber
        {
            get
            {
                return triggerEdgeNumber; 
            }
            set
            {
                this.triggerEdgeNumber = value;
            }
        }

        public double TriggerPulseTime
        {
            get
            {
                return actualTriggerWidth;
            }
            // Overwrites the measured width until the next VerifyTriggerPulse call recomputes it.
            set
            {
                this.actualTriggerWidth = value;
            }
        }
    
        public bool VerifyTriggerPulse()
        {

            actualTriggerWidth = currentEdge - previousEdge;
            // Example: an expected width of 100 µs accepts 98.5–101.5 µs, and 102 µs throws. The
            // 1.5 µs margin is fixed here, not taken from config.
            if ((actualTriggerWidth < pulsegenTriggerPulseWidth-1.5E-6) || (actualTriggerWidth > pulsegenTriggerPulseWidth+1.5E-6))
            {
                throw new OOBInconsistencyException("Inconsistency detected at trigger pulse number " + triggerEdgeNumber, triggerEdgeNumber);
            }
            return true;
        }
    }
}
