using System;

namespace Agilent.Velmevio.AppFW.Remote
{
    /// <summary>
    /// What a run does when a selected test already has results.
    /// </summary>
    [Serializable]
    public enum ExistingResultsAction
    {
        /// <summary>Keep the behaviour the application uses by default.</summary>
        DefaultResult,
        /// <summary>Ask the user every time.</summary>
        Prompt,
        /// <summary>Overwrite the existing result.</summary>
        OverWrite,
        /// <summary>Keep both the existing and the new results.</summary>
        KeepBoth,
        /// <summary>Keep the existing result and discard the new one.</summary>
        KeepExisting
    }

    /// <summary>
    /// What the application does at a prompt (signal check failure, connection prompt) during a
    /// remote run.
    /// </summary>
    [Serializable]
    public enum CustomPromptAction
    {
        /// <summary>Show the prompt every time.</summary>
        Prompt,
        /// <summary>Continue the test without asking.</summary>
        UserContinue,
        /// <summary>Terminate the test without asking.</summary>
        UserQuit,
        /// <summary>Abort the run.</summary>
        Abort,
        /// <summary>Suppress the prompt (all remote messages are suppressed).</summary>
        Suppress
    }

    /// <summary>
    /// When the auto-recovery data are saved.
    /// </summary>
    [Serializable]
    public enum AutoRecoveryType
    {
        AfterTrialPopulated,
        OnlyAfterRun
    }

    /// <summary>
    /// State of a port the remote interface tried to open.
    /// </summary>
    [Serializable]
    public enum RemoteInterfacePortStatus
    {
        NotSpecified,
        Successful,
        InUse,
        Unavailable
    }

    /// <summary>
    /// Kind of a limit set: an official one shipped with the application, or one read from a file.
    /// </summary>
    [Serializable]
    public enum LimitSetType
    {
        NONE,
        OFFICIAL,
        FILE
    }
}
