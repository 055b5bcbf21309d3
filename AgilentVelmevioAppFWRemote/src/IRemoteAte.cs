/*
 * Declares the members a remote client calls on the application: state it reads, settings it reads
 * and writes, commands that act on projects, runs, results, limit sets and instruments, and events
 * the application raises back. Many commands come in a plain form and a Custom form; the Custom
 * form takes one serializable options object whose fields carry the extra choices and their
 * defaults.
 */
using System;
using System.IO;

namespace Agilent.Velmevio.AppFW.Remote
{
    /// <summary>
    /// The remote programming interface of the application, as a client sees it: obtain it with
    /// Activator.GetObject(typeof(IRemoteAte), "tcp://host:port/uri"). The application's remote
    /// object implements it; the same members are reachable as text through ExecuteArsl.
    /// </summary>
    public interface IRemoteAte
    {
        InfiniiSimOptions GetInfiniiSimSettings(int scopeChannel);
        void SetInfiniiSimSettings(int scopeChannel, InfiniiSimOptions settings);
        bool Launched { get; }
        ConfigInfo[] ConfigsInfo { get; }
        ExistingResultsAction ExistingResultsAction { get; set; }
        CustomPromptAction SignalCheckFailAction { get; set; }
        CustomPromptAction ConnectionPromptAction { get; set; }
        Version RemoteInterfaceVersion { get; }
        Version ApplicationVersion { get; }
        string ApplicationName { get; }
        TestInfo[] AvailableTests { get; }
        StopCondition StopMode { get; set; }
        string[] AvailableRunUntilConditions { get; }
        string RunRepetition { get; set; }
        string RunEventAction { get; set; }
        string[] AvailableStoreModes { get; }
        string StoreMode { get; set; }
        bool Running { get; }
        /// <summary>
        /// Setting this gives only a name and kind; ActivateLimitSetCustom also carries a folder
        /// and DeleteConflictingResults, and its options can be built from a LimitSetInfo.
        /// </summary>
        LimitSetInfo LimitSet { get; set; }
        bool SuppressMessages { get; set; }
        bool SuppressSimpleMessages { get; set; }
        bool SuppressDataInputMessages { get; set; }
        MessageEventArgs[] SuppressedMessages { get; }
        string ProjectPath { get; set; }
        bool DebugMode { get; set; }
        int[] SelectedTests { get; set; }
        int NumRuns { get; set; }
        bool RepetitionPause { get; set; }
        EmailInfo RunEmail { get; set; }
        bool RunEmailEnabled { get; set; }
        TestPlanOptions TestPlanSettings { get; set; }
        event EventHandler<RemoteAteEventArgs> ValidateClientsEvent;
        event EventHandler<RemoteAteEventArgs> PingEvent;
        /// <summary>
        /// MessageEventArgs is serializable rather than marshalled by reference, so a remote
        /// handler gets a copy; setting its Response changes only that copy, and the answer reaches
        /// the application through ReceiveRemoteResponse, matched by Id.
        /// </summary>
        event EventHandler<MessageEventArgs> MessageEvent;
        event EventHandler<TestListChangedEventArgs> TestListChangedEvent;
        event EventHandler ResultsChangedEvent;
        event EventHandler<RemoteAteEventArgs> RunStoppingEvent;
        event EventHandler<RemoteAteEventArgs> ClosingEvent;
        void Ping();
        void ConnectAppToInstrument(string address);
        void ConnectAppToInstrumentCustom(ConnectOptions options);
        object[] GetAllOptions(string elementName);
        object[] GetAllOptionsForMember(string elementGroupName, string memberName);
        object[] GetCurrentOptions(string elementName);
        int[] GetPrereqIdsForTest(int testId);
        string GetConfig(string configVariable);
        void SetConfig(string configVariable, string configValue);
        void Run();
        void RunCustom(RunOptions options);
        bool Stop();
        /// <summary>
        /// FileStream derives from MarshalByRefObject, so over remoting the client gets a proxy and
        /// each read goes back to the application's host.
        /// </summary>
        FileStream GetRemoteFile(string remoteFileFullPath);
        ResultContainer GetResults();
        ResultContainer GetResultsCustom(ResultOptions options);
        void ClearAllResults();
        string SaveProject(string projectName);
        /// <summary>
        /// Example: Name "P1" and BaseDirectory "C:\Data" give the file C:\Data\P1\P1.proj.
        /// </summary>
        string SaveProjectCustom(SaveProjectOptions options);
        void OpenProject(string projectName);
        void OpenProjectCustom(OpenProjectOptions options);
        void NewProject(bool discardUnsavedSettingsAndResults);
        void Exit(bool discardUnsavedChangesAndResults, bool restorePreviousScopeSetup);
        void ActivateLimitSetCustom(ActivateLimitSetOptions options);
        /// <summary>
        /// Unlike the StoreMode setter, which takes only a name, this also carries DiscardUnsaved.
        /// </summary>
        void SelectStoreModeCustom(SelectStoreModeOptions options);
        void SendScpiCommand(string command);
        /// <summary>
        /// A new SendScpiCommandOptions targets "scope" with a 10000 ms timeout, so only Command
        /// must be set; the query options have the same defaults.
        /// </summary>
        void SendScpiCommandCustom(SendScpiCommandOptions options);
        string SendScpiQuery(string query);
        string SendScpiQueryCustom(SendScpiQueryOptions options);
        void Hide();
        void Show();
        void ReceiveRemoteResponse(MessageEventArgs args);
        string ExecuteArsl(string commandLine);
    }
}
