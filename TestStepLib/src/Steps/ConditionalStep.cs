/*
 * A container step that runs either its Steps or its ElseSteps, depending on Condition.
 * ComputeSubsteps evaluates the condition and sets mActiveStepList. ResetStep prepares the else
 * list. AllSteps exposes both lists together, and the Forward methods re-raise child step events
 * as this step's own.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections;

namespace TestStepLib.Steps
{   
    public class ConditionalStep : TestStepContainer
    {
        public ConditionalStep()
        {
        }

        public string Condition;
        public string DefaultVar;

        private ArrayList mElseSteps;
        [XmlArray("ElseSteps")]
        [XmlArrayItem("Step", typeof(TestStep))]
        public ArrayList ElseSteps
        {
            get { return mElseSteps; }
            set { mElseSteps = value; }
        }

        private StepList mElseStepList;

        public override string ToString()
        {
            return "<ConditionalStep (" + Condition + ")>";
        }

        /// <summary>
        /// Resetting a conditional step also resets the then/else steps so that they can be reevaluated
        /// </summary>
        public override void ResetStep()
        {
            // The else StepList is built here, on the first reset that finds else steps.
            // ComputeSubsteps uses this list for the false branch.
            if (mElseStepList == null && mElseSteps != null && mElseSteps.Count > 0) mElseStepList = new StepList(mElseSteps);
            if (mElseStepList != null) mElseStepList.Reset();
            base.ResetStep();
        }

        public override System.Collections.ArrayList AllSteps
        {
            get
            {
                ArrayList combinedSteps = new ArrayList();
                if (Steps != null) combinedSteps.AddRange(Steps);
                if (ElseSteps != null) combinedSteps.AddRange(ElseSteps);
                return combinedSteps;
            }
        }

        /// <summary>
        /// Compute the Substeps to execute next. 
        /// This is conditional on execution of the statement inside the if block.
        /// </summary>
        public override void ComputeSubsteps()
        {
            // Starts true, so if evaluation fails while mGettingLastSubStep is set, the then
            // branch is chosen.
            bool result = true;

            string defaultVar = DefaultVar;
            // The default variable is passed to Eval before the condition is evaluated.
            if (defaultVar != null && defaultVar != "")
                Eval.DefaultVar(defaultVar);

            mNeedToReGenerateSubsteps = false;
            try
            {
                // Only a result of exactly 1.0 counts as true; for example, 2.0 takes the else
                // branch.
                result = (Eval.Evaluate(Condition,false) == 1.0);
            }
            catch
            {
                // Marks the substeps for recomputation. The exception is swallowed only while the
                // last substep is being fetched.
                mNeedToReGenerateSubsteps = true;
                if (!mGettingLastSubStep)
                {
                    throw;
                }
            }
            AppDebug.Trace("ConditionalStep: " + Condition + "\n   " + result);
            
            if (result)
            {
                // Now that the names and descriptors are no longer formatted 
                // at load time, we don't construct our StepList until we know
                // this step actually needs to be performed.
                if (StepList == null) 
                {
                    AppDebug.Trace("Oh Shit!");
                    // The then StepList is built from Steps the first time this branch is taken.
                    StepList = new StepList(this.Steps);
                }

                AppDebug.Trace("Conditional (" + Condition
                    + ") setting activesteps = IfSteps\n   IfSteps = "
                    + (this.StepList == null ? "null" : this.StepList.ToString()));
                
                mActiveStepList = this.StepList;
            }
            else
            {
                // With no else steps, the active list is null and nothing runs when the condition
                // is false.
                if (ElseSteps != null && ElseSteps.Count > 0)
                {
                    mActiveStepList = mElseStepList;
                }
                else
                {
                    mActiveStepList = null;
                }
            }
        }

        /// <summary>
        /// These handlers can be attached to child step events so the events are raised again from
        /// this step.
        /// </summary>
        public void ForwardNeedConfirmation(object sender, EventArgs e)
        {
            FireNeedUserConfirmation();
        }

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
