using System.Collections.Generic;
using TestStepLib.Steps;

namespace TestStepLib.Objects
{
    //-----------------------------------------------------------------------
    /// <summary>
    ///   What the run manager and its run events need of the object that runs the tests: the
    ///   results as they come in.
    /// </summary>
    public interface ITestRunner
    {
        event TestStep.ReportResultHandler NewResult;
    } // interface ITestRunner

    //-----------------------------------------------------------------------
    /// <summary>
    ///   Resets the instrument connection, after a pause between repetitions.
    /// </summary>
    public interface IConnectionMgr
    {
        void ResetCurrentConnection();
    } // interface IConnectionMgr

    //-----------------------------------------------------------------------
    /// <summary>
    ///   Gives the ids of the tests selected to run.
    /// </summary>
    public interface ISelectedTestIdsProvider
    {
        List<int> GetCheckedTestList();
    } // interface ISelectedTestIdsProvider
} // TestStepLib.Objects
