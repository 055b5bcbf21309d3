/*
 * Switches the timebase to the windowed view through a Sicl connection, then sets the main and
 * window scale and position. Each parameter has its variables substituted. A command is sent only
 * when the parameter is defined, and any failure is rethrown through AppDebug.DoException.
 */
using System;
using System.Xml.Serialization;
using AgtAppUtilClass;

namespace TestStepLib.Steps
{
    public class DelayZoomStep : TestStep
    {
        public string MainScale;
        public string MainPos;
        public string DelayedScale;
        public string DelayedPos;

        public override bool ImplementPerformStep()
        {
			bool success = false;
			try
			{
                string mainScaleEval = Evaluator.SubstituteVars(MainScale);
                string mainPosEval = Evaluator.SubstituteVars(MainPos);
                string delayScaleEval = Evaluator.SubstituteVars(DelayedScale);
                string delayPosEval = Evaluator.SubstituteVars(DelayedPos);

                Sicl scopeIo = IOManager.I.GetConnection();
                
                // The view is switched to WINDOW before any scale or position commands are sent.
                scopeIo.Output(":TIM:VIEW WINDOW");
				if (ParameterDefined(MainScale))
				{
                    scopeIo.Output(":TIM:SCALE " + mainScaleEval);
				}
				if(ParameterDefined(DelayedScale))
				{
                    scopeIo.Output(":TIM:WINDOW:SCALE " + delayScaleEval);
				}
				if (ParameterDefined(MainPos))
				{
                    scopeIo.Output(":TIM:POS " + mainPosEval);
				}
				if(ParameterDefined(DelayedPos))
				{
                    scopeIo.Output(":TIM:WINDOW:POS " + delayPosEval);
				}
				success = true;
			}
			catch(Exception ex)
			{
				// DoException always throws, so this method never returns false.
				AppDebug.DoException(ex, "Error Zooming with Delayed Window");
			}
			return success;
        }
    }
}
