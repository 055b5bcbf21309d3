namespace TestStepLib.Steps
{
  //-----------------------------------------------------------------------
  /// <summary>
  ///   A test step.
  /// </summary>
  public interface IStep
  {
    /// <summary>
    ///   Returns information about this test step.
    /// </summary>
    /// <returns>A StepInfo object that describes this test step.</returns>
    StepInfo GetInfo();

    /// <summary>
    ///   The designated way to invoke the test.
    /// </summary>
    bool PerformStep();
  } // interface IStep

  //-----------------------------------------------------------------------
  /// <summary>
  ///   A test step that reports its results.
  /// </summary>
  public interface IStepReportable : IStep
  {
    void Report();
  } // interface IStepReportable
} // TestStepLib.Steps
