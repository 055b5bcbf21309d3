using System.Collections;

namespace TestStepLib.Steps
{
    /// <summary>
    /// A cursor over a list of steps that goes down into containers, so that it always stands on
    /// a step that does work (a leaf).
    /// </summary>
    public class StepList
    {
        private ArrayList mSteps;
        private int mIndex;

        public StepList(ArrayList steps)
        {
            mSteps = steps;
        }

        public ArrayList Steps
        {
            get { return mSteps; }
            set { mSteps = value; }
        }

        /// <summary>
        /// Back to the first step; every step is reset.
        /// </summary>
        public void Reset()
        {
            mIndex = 0;
            if (mSteps == null) return;
            foreach (TestStep s in mSteps)
            {
                s.ResetStep();
            }
        }

        /// <summary>
        /// The step to run now, or null at the end of the list.
        /// </summary>
        public TestStep GetCurrentSubstep()
        {
            while (mSteps != null && mIndex < mSteps.Count)
            {
                TestStep step = (TestStep)mSteps[mIndex];
                TestStepContainer container = step as TestStepContainer;
                if (container == null) return step;
                TestStep sub = container.GetCurrentSubstep();
                if (sub != null) return sub;
                mIndex++;
            }
            return null;
        }

        /// <summary>
        /// Moves past the current step; LastStep is true when no step is left (the result is then
        /// null).
        /// </summary>
        public TestStep GetNextSubstep(ref bool LastStep)
        {
            if (mSteps != null && mIndex < mSteps.Count)
            {
                TestStep step = (TestStep)mSteps[mIndex];
                TestStepContainer container = step as TestStepContainer;
                if (container == null)
                {
                    step.Complete = true;
                    mIndex++;
                }
                else
                {
                    container.StepPastCurrentSubstep();
                }
            }
            TestStep next = GetCurrentSubstep();
            LastStep = (next == null);
            return next;
        }

        /// <summary>
        /// The current step when it failed and may be tried again, else null.
        /// </summary>
        public TestStep CanRetryCurrentStep()
        {
            TestStep step = GetCurrentSubstep();
            return (step != null && step.CanRetry) ? step : null;
        }
    }
}
