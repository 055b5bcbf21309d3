namespace TestStepLib.Steps
{
    /// <summary>
    /// A step that reports a measurement; PrecisionLevel gives the digits its value is shown with
    /// (see ComplianceStep.GetPrecisionDigits).
    /// </summary>
    public class ReportMeasStep : TestStep
    {
        public string PrecisionLevel;
    }
}
