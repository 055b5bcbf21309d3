using System;
using System.IO;

namespace Agilent.Velmevio.AppFW.Remote
{
    /// <summary>
    /// Settings that apply to one run started with RunCustom.
    /// </summary>
    [Serializable]
    public class RunOptions
    {
        public AutoRecoveryType AutoRecoverySave = AutoRecoveryType.AfterTrialPopulated;
        public bool InvertScopeDisplay;
        public bool StopRunIfTestAborts;

        public override string ToString()
        {
            return "AutoRecoverySave=" + AutoRecoverySave + ",InvertScopeDisplay=" + InvertScopeDisplay + ",StopRunIfTestAborts=" + StopRunIfTestAborts;
        }
    }

    /// <summary>
    /// Which results GetResultsCustom returns. No test IDs means all tests with results.
    /// </summary>
    [Serializable]
    public class ResultOptions
    {
        public int[] TestIds = new int[0];
        public int MaxTrialsPerTest = 1;
        public bool IncludeCsvData;
        public bool IncludeXmlData;
    }

    /// <summary>
    /// Connects the application to an instrument.
    /// </summary>
    [Serializable]
    public class ConnectOptions
    {
        public string InstrumentName = "scope";
        public string InstrumentAddress = string.Empty;

        public override string ToString()
        {
            return InstrumentName + "," + InstrumentAddress;
        }
    }

    /// <summary>
    /// Saves the project as BaseDirectory\Name\Name.proj.
    /// </summary>
    [Serializable]
    public class SaveProjectOptions
    {
        public string Name = string.Empty;
        public string BaseDirectory = string.Empty;
        public bool OverwriteExisting;

        /// <summary>
        /// The project file the options describe.
        /// </summary>
        public string FullPath
        {
            get { return Path.Combine(Path.Combine(BaseDirectory, Name), Name + ".proj"); }
        }

        public override string ToString()
        {
            return FullPath + ",OverwriteExisting=" + OverwriteExisting;
        }
    }

    /// <summary>
    /// Opens the project file FullPath.
    /// </summary>
    [Serializable]
    public class OpenProjectOptions
    {
        public string FullPath = string.Empty;
        public bool DiscardUnsaved;
        public bool UseSavedTestSelection = true;

        public override string ToString()
        {
            return FullPath + ",DiscardUnsaved=" + DiscardUnsaved + ",UseSavedTestSelection=" + UseSavedTestSelection;
        }
    }

    /// <summary>
    /// Selects the store mode Name.
    /// </summary>
    [Serializable]
    public class SelectStoreModeOptions
    {
        public string Name = string.Empty;
        public bool DiscardUnsaved;

        public override string ToString()
        {
            return Name + ",DiscardUnsaved=" + DiscardUnsaved;
        }
    }

    /// <summary>
    /// Test plan settings.
    /// </summary>
    [Serializable]
    public class TestPlanOptions
    {
        public bool TestPlanRunEnabled;
        public bool SkipCompletedPermutations;

        public override string ToString()
        {
            return "TestPlanRunEnabled=" + TestPlanRunEnabled + ",SkipCompletedPermutations=" + SkipCompletedPermutations;
        }
    }

    /// <summary>
    /// A SCPI command sent to a named instrument ("scope" unless given), with the I/O timeout in
    /// milliseconds that applies to this command only.
    /// </summary>
    [Serializable]
    public class SendScpiCommandOptions
    {
        public string Command = string.Empty;
        public string Instrument = "scope";
        public long Timeout = 10000;

        public override string ToString()
        {
            return Instrument + ":" + Command;
        }
    }

    /// <summary>
    /// A SCPI query sent to a named instrument ("scope" unless given).
    /// </summary>
    [Serializable]
    public class SendScpiQueryOptions
    {
        public string Query = string.Empty;
        public string Instrument = "scope";
        public long Timeout = 10000;

        public override string ToString()
        {
            return Instrument + ":" + Query;
        }
    }

    /// <summary>
    /// Activates a limit set: an official one by name, or a file Name in folder Path (the project
    /// folder when Path is empty).
    /// </summary>
    [Serializable]
    public class ActivateLimitSetOptions
    {
        public string Name = string.Empty;
        public string Path = string.Empty;
        public LimitSetType Type = LimitSetType.OFFICIAL;
        public bool DeleteConflictingResults;

        public ActivateLimitSetOptions()
        {
        }

        public ActivateLimitSetOptions(LimitSetInfo info)
        {
            Name = info.Name;
            Type = info.Type;
        }

        public override string ToString()
        {
            return Type + "," + Name + "," + Path + ",DeleteConflictingResults=" + DeleteConflictingResults;
        }
    }

    /// <summary>
    /// InfiniiSim settings of one scope channel, handed to and from the support layer as they are.
    /// </summary>
    [Serializable]
    public class InfiniiSimOptions
    {
    }
}
