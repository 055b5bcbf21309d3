/*
 * Runs its contained steps repeatedly. Each time the last child finishes, MarkLastStep counts a
 * pass. Until the count reaches RepCount, it resets the children without resetting the count, so
 * they run again.
 */
using System.Collections;

namespace TestStepLib.Steps
{
	public class RepeatStep : TestStepContainer
	{
		public string RepCount="1";
		private int Count = 0;

		public RepeatStep()
		{
		}

        public override System.Collections.ArrayList AllSteps
        {
            get { return this.Steps; }
        }

		public override void ComputeSubsteps()
		{
			base.ComputeSubsteps();
		}

		public override void ResetStep()
		{
			base.ResetStep ();
			Count=0;
		}

		public void PartiallyResetStep()
		{
			base.ResetStep ();
		}

		public override void MarkLastStep(ref bool LastStep)
		{
			Count++;

			// compute repeat count value
			int RepVal = (int) float.Parse(Eval.SubstituteVars(RepCount));

			double ping = (Count / (double) RepVal);
			if (ping > PercentComplete + 0.1)
				PercentComplete = ping;

			// check if done
			if (Count>=RepVal)
			{
				base.MarkLastStep(ref LastStep);
			}
			else
			{ {
					LastStep=false;
					Complete=false;
					PartiallyResetStep();
				}
			}
		}
	}
}
