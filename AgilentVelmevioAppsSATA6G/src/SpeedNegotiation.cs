/*
 * Holds one speed-negotiation interval by its start and end edge times and checks that it meets a
 * minimum length. The minimum is 54.6 µs minus the OOBSpeedNegotiationGapTol config value in
 * microseconds. The check runs in the constructor, so a shorter interval throws
 * OOBInconsistencyException during construction. No upper bound is checked.
 */
using System;

namespace Agilent.Velmevio.Apps.SATA6G
{
	public class SpeedNegotiation
	{
        private TestStepLib.Config cfgVar = TestStepLib.Config.GetInstance();

        /// <summary>
        /// Holds up to 150 other entries through the indexer, indices 0–149.
        /// </summary>
        private SpeedNegotiation[] speedNegotiation = new SpeedNegotiation[150];
        private double startEdge = 0.0;
        private double endEdge = 0.0;
        private double firstSNPulseWidth = 0.0;
        private double SNNumber = 0.0;
        private double minAlignTime = 54.6E-6;
        private bool SNPulseVerified = false;

        public SpeedNegotiation(double startEdge, double endEdge, double speedNegotiationNumber)
        {
            this.startEdge = startEdge;
            this.endEdge = endEdge;
            this.SNNumber = speedNegotiationNumber;

            minAlignTime = minAlignTime - (Convert.ToDouble(cfgVar.GetVariable("OOBSpeedNegotiationGapTol")) * 1E-6);
            SNPulseVerified = VerifySNPulse();
        }

        public SpeedNegotiation this[int i]
        {
            get
            {  
                return this.speedNegotiation[i]; 
            }
            set
            {  
                this.speedNegotiation[i] = value;
            }
        }

        public double endSNEdge
        {
            get
            {
                return endEdge; 
            }
            set
            {
                this.endEdge = value;
            }
        }

        public double startSNEdge
        {
            get
            {
                return startEdge; 
            }
            set
            {
                this.startEdge = value;
            }
        }

        public double firstSNWidth
        {
            get
            {
                return firstSNPulseWidth; 
            }
            set
            {
                this.firstSNPulseWidth = value;
            }
        }
        
        public double SNCountNumber
        {
            get
            {
                return SNNumber; 
            }
            set
            {
                this.SNNumber = value;
            }
        }
    
        public bool VerifySNPulse()
        { 
            firstSNPulseWidth = endEdge - startEdge;
            // A width equal to the minimum passes. With tolerance 0, 54.0 µs throws and 60 µs
            // passes; the width stays readable through firstSNWidth.
            if (firstSNPulseWidth < minAlignTime)
            {
                throw new OOBInconsistencyException("Inconsistency detected at Speed Negotiation pulse number " + SNNumber + ". Detected Speed Negotiation Boundary Width is " + String.Format(Globals.Format000point00us,firstSNPulseWidth) + "s", SNNumber,"Speed Negotiation",firstSNPulseWidth);
            }
            return true;
        }
    }
}
