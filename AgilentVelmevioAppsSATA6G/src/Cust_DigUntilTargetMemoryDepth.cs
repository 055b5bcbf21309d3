using System.Threading;
using ZenriVio.Framework;
using TestStepLib;
using TestStepLib.Steps;
using static System.Convert;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// Implementation of TestStepLib step that acquires signals until TargetMemoryDepth is reached
    public class Cust_DigUntilTargetMemoryDepth : TestStep
    {
        /// <summary>
        /// Both values are set by step configuration. The acquisition loop compares the running
        /// total against targetMemoryDepth.
        /// </summary>
        public double maxMemoryPerDig = default;

        public double targetMemoryDepth = default;
        public bool ChangeTimeBase = default;

        /// <summary>
        /// called from GUI apps
        /// </summary>
        public Cust_DigUntilTargetMemoryDepth() : base()
        {
        }

        /// <summary>
        /// Repeats :DIG until whole acquisitions of the per-dig point count add up to at least
        /// targetMemoryDepth. For example, a target of 10,000,000 with 4,000,000 points per dig
        /// takes 3 digs and records 12,000,000.
        /// </summary>
        public void DigUntilTargetMemoryDepth()
        {
            // Define scope
            var ScopeIO = FW.IO.Scope;
            double newTimeBase;
            int localAcquisitionPointsConstant, accumulatedMemoryDepth;
            // Constants
            localAcquisitionPointsConstant = Cust_Statics.OptimizedAcquisitionPointsStatic(targetMemoryDepth, maxMemoryPerDig);
            // Changes timebase or keeps it unchanged... depends on step configuration
            if (ChangeTimeBase)
            {
                // The timebase range is resized so the chosen point count fits one screen at the
                // scope's maximum sample rate.
                newTimeBase = Cust_Statics.OptimizedTimeBaseFitScreenStatic(Eval.GetVar(@"ScopeMaxSamplingRate"), localAcquisitionPointsConstant);
                ScopeIO.Output(@":TIMebase:RANGe " + newTimeBase);
            }

            // Set the number of acquisition points
            ScopeIO.Output(@":ACQuire:POINts " + localAcquisitionPointsConstant);
            // Verify how many data were acquired
            accumulatedMemoryDepth = 0;
            // The timeout is raised to 120 s so long captures can complete before each
            // operation-complete check. Afterwards it is set to 600 s, not restored to its earlier
            // value.
            ScopeIO.Timeout = 120000L;
            Cust_Statics.VerifyOPCStatic(ScopeIO, 500, 500);

            // Acquires signal until accumulated memory depth is reached
            while (accumulatedMemoryDepth < targetMemoryDepth)
            {
                // need to trigger another acq
                ScopeIO.Output(@":DIG");
                Cust_Statics.VerifyOPCStatic(ScopeIO, 500, 500);
                // If the point count is 0 or less, this total never grows and the loop never ends.
                accumulatedMemoryDepth = accumulatedMemoryDepth + localAcquisitionPointsConstant;
            }

            ScopeIO.Timeout = 600000L;
            Eval.SetVar(@"DigTargetMemAcqDataLength", accumulatedMemoryDepth);
        }
    }
}
