using System;
using System.Collections;

namespace TestStepLib.Steps
{
    public class WhileStep : TestStepContainer
    {
        public string Condition;
        public string DefaultVar;

        public WhileStep()
		{
		}

		public override ArrayList AllSteps
		{	get 
			{	return Steps; 
			}
		}

		/// <summary>
		/// A condition equal to exactly 1 keeps the loop going. The step is then marked incomplete
		/// and reset, so the substeps run again from the start.
		/// </summary>
		public override void MarkLastStep(ref bool LastStep)
		{
            double value = Eval.Evaluate(Condition);
			bool greaterEq = (value == 1);

			if (greaterEq == true)
			{
                LastStep = false;
				this.Complete = false;	// Need to be able to reset steps
										// to use SubStepIndex correctly...
                this.PartiallyResetStep();
			}
			else
			{
				// If it's the last one, we're at the end...
				base.MarkLastStep(ref LastStep); 
            }
        }

        public void PartiallyResetStep()
        {
            base.ResetStep();
        }
		public override void ComputeSubsteps()
		{
            // The substeps are always marked for regeneration, so each pass rebuilds them. A null
            // active list means the loop has ended.
            double value = Eval.Evaluate(Condition);
            bool greaterEq = (value == 1);

			// Since this is a loop, we need to make sure that the 
			// substeps are regenerated each time through the loop...
            bool GenerateNewSteps = true;
            if (GenerateNewSteps == true)
            {
                this.mNeedToReGenerateSubsteps = true;
            }

			// Don't do anything if we're done!!!
			if(greaterEq)
			{
                mActiveStepList = StepList;
			}
			else
			{
                mActiveStepList = null;
			}
		}

        /// <summary>
        /// Forward the need confirmation to the external GUI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ForwardNeedConfirmation(object sender, EventArgs e)
        {
            FireNeedUserConfirmation();
        }

        // Event handling methods
        public void ForwardStatusChanged(object sender, StatusEventArgs e)
        {
            FireStatusChanged(e.title, e.status, e.instructions);
        }

        public void ForwardNewResult(object sender, ReportResultArgs e)
        {
            FireNewResult(sender, e);
        }
    }
}
