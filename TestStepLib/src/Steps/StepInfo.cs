namespace TestStepLib.Steps
{
    /// <summary>
    /// Describes a step (IStep.GetInfo): its kind and what it carries out.
    /// </summary>
    public class StepInfo
    {
        public readonly string Name;
        public readonly string Descriptor;

        public StepInfo(string name, string descriptor)
        {
            Name = name;
            Descriptor = descriptor;
        }
    }
}
