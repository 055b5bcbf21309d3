/*
 * Declares four contracts: activating limit sets and looking up a test's limits, the application's
 * name, version and default settings, queries for whether an option or alternative is present, and
 * access to test IDs, test group info and deleting all results.
 */
using System.Collections.Generic;
using Agilent.Velmevio.AppFW.Remote;

namespace ZenriVio.Framework
{
    public interface IAnalysis
    {
        System.Collections.Generic.List<string> DisplayableOfficialLimitSets { get; set; }
        void ActivateLimitSet(ActivateLimitSetOptions also);
        TestLimits GetTestLimits(int testID);
    }

    public interface IAppInfo
    {
        string ApplicationName { get; set; }
        System.Version ApplicationVersion { get; set; }
        System.Version AslVersion { get; set; }
        string DefaultLimitSet { get; set; }
        string HelpFile { get; set; }
        bool InfiniiSim { get; set; }
        bool AutoOp { get; }
        bool ForceReleaseVersion { get; set; }
        void AddCompatibleLongAppName(string longAppName);
        void SetDefaultProjectName(string name);
    }

    public interface IScopeOption
    {
        bool IsAlternativePresent(string alternativeName);
        bool IsOptionPresent(string option);
    }
    
    public interface ITests
    {
        TestStepLib.Objects.TestGroupInfo TestGroupInfo { get; }
        List<int> AllTestIDs { get; }
        List<int> SelectedTestIDs { get; }
        void DeleteAllResults();
    }
}
