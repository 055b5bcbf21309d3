/*
 * The step does no work of its own; ImplementPerformStep always reports success.
 */
namespace TestStepLib.Steps
{
    public class CallTestStep : TestStep
    {
        public CallTestStep()
        {
        }

        public override bool ImplementPerformStep()
        {
            return true;
        }
    }
}
