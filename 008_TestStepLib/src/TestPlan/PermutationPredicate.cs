namespace TestStepLib.TestPlan
{
    /// <summary>
    /// A condition on configuration values that excludes a test from a test plan
    /// (TestHeader.TestPlanExclude). Declared here for Test; its members come with the test-plan
    /// manager.
    /// </summary>
    public partial class PermutationPredicate
    {
    }
}
