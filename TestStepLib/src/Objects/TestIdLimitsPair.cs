namespace TestStepLib.Objects
{
    /// <summary>A test id with the pass limits (descriptor) that its result was tested against.</summary>
    public class TestIdLimitsPair
    {
        public int TestId;
        public string Limits;

        public TestIdLimitsPair()
        {
        }

        public TestIdLimitsPair(int testId, string limits)
        {
            TestId = testId;
            Limits = limits;
        }
    }
}
