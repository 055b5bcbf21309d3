/*
 * Shows the optional Message as an error, then always throws TestCancelledException, so the step
 * never returns normally.
 */
using AgtAppUtilClass;
using Agilent.Velmevio.AppFW.Remote.Exceptions;

namespace TestStepLib.Steps
{
    public class AbortTestStep : TestStep
    {

        public string Message = string.Empty;

        public override bool ImplementPerformStep()
        {
            if (!string.IsNullOrEmpty(Message))
            {

                UserMsg.Tell(Message, UserMsg.EMsgType.Error);
            }

            throw new TestCancelledException();
        }
    }
}
