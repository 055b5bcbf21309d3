using System.Collections;
using System.Xml.Serialization;

namespace TestStepLib.Steps
{
    /// <summary>
    /// A step that holds sub-steps (if/else, while, repeat). The StepList of the parent goes down
    /// into it: ComputeSubsteps chooses the list to run (mActiveStepList, none = nothing to run),
    /// and at the end of that list MarkLastStep ends the container or starts another pass.
    /// </summary>
    public class TestStepContainer : TestStep
    {
        private ArrayList mSteps;

        [XmlArray("Steps")]
        [XmlArrayItem("Step", typeof(TestStep))]
        public ArrayList Steps
        {
            get { return mSteps; }
            set { mSteps = value; }
        }

        /// <summary>
        /// The cursor over Steps.
        /// </summary>
        [XmlIgnore]
        public StepList StepList;

        /// <summary>
        /// The list that runs in this pass, or null when nothing runs.
        /// </summary>
        protected StepList mActiveStepList;

        /// <summary>
        /// Set when the sub-steps must be computed again on the next pass.
        /// </summary>
        protected bool mNeedToReGenerateSubsteps;

        /// <summary>
        /// True while GetLastSubstep computes the sub-steps (errors are then not thrown).
        /// </summary>
        protected bool mGettingLastSubStep;

        private bool mSubstepsComputed;

        [XmlIgnore]
        public virtual ArrayList AllSteps
        {
            get { return Steps; }
        }

        public override void SetObjRefs(Evaluator eval, Test test)
        {
            base.SetObjRefs(eval, test);
            if (AllSteps == null) return;
            foreach (TestStep s in AllSteps)
            {
                s.Namespace = Namespace;
                s.SetObjRefs(eval, test);
            }
        }

        public override void ResetStep()
        {
            base.ResetStep();
            if (StepList == null) StepList = new StepList(Steps);
            StepList.Reset();
            mActiveStepList = null;
            mSubstepsComputed = false;
        }

        public override void ComputeSubsteps()
        {
            if (StepList == null) StepList = new StepList(Steps);
            mActiveStepList = StepList;
        }

        /// <summary>
        /// The last sub-step of the list that would run now; the running pass is not disturbed.
        /// </summary>
        public override TestStep GetLastSubstep()
        {
            StepList running = mActiveStepList;
            mGettingLastSubStep = true;
            try
            {
                ComputeSubsteps();
                if (mActiveStepList == null || mActiveStepList.Steps == null) return null;
                for (int i = mActiveStepList.Steps.Count - 1; i >= 0; i--)
                {
                    TestStep last = ((TestStep)mActiveStepList.Steps[i]).GetLastSubstep();
                    if (last != null) return last;
                }
                return null;
            }
            catch (System.Exception e)
            {
                AppDebug.Trace("GetLastSubstep of " + ToString() + ": " + e.Message);
                return null;
            }
            finally
            {
                mGettingLastSubStep = false;
                mActiveStepList = running;
            }
        }

        /// <summary>
        /// The sub-step to run now, going on to further passes; null once the container is done.
        /// </summary>
        internal TestStep GetCurrentSubstep()
        {
            while (!Complete)
            {
                if (!mSubstepsComputed)
                {
                    ComputeSubsteps();
                    mSubstepsComputed = true;
                }
                if (mActiveStepList == null)
                {
                    Complete = true;
                    break;
                }
                TestStep step = mActiveStepList.GetCurrentSubstep();
                if (step != null) return step;

                bool last = true;
                MarkLastStep(ref last);
                if (last) Complete = true;
                mSubstepsComputed = false;
            }
            return null;
        }

        /// <summary>
        /// Moves the cursor of the running pass past its current sub-step.
        /// </summary>
        internal void StepPastCurrentSubstep()
        {
            if (mActiveStepList == null) return;
            bool last = false;
            mActiveStepList.GetNextSubstep(ref last);
        }
    }
}
