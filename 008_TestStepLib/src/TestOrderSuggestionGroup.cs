namespace TestStepLib
{
    /// <summary>
    /// A group of tests best run in a given order (testorderhints.xml; TestHeader.PermuteGroup).
    /// Declared here for Test; its members come with the run manager.
    /// </summary>
    public partial class TestOrderSuggestionGroup
    {
    }
}
