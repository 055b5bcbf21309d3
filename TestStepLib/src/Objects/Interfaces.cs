using System;

namespace TestStepLib.Objects
{
  //-----------------------------------------------------------------------
  /// <summary>
  ///   Receives application events.
  /// </summary>
  public interface IHandleAppEvents
  {
    void OnAppStartup();
    void OnAppExit();
    /// <summary>
    /// Returns a bool and receives the application version, so a handler can answer for each
    /// project load.
    /// </summary>
    bool OnLoadProject(Version appVersion);
    void OnProjectLoaded();
    void OnStartingRun();
    void OnStartingTrial();
    void OnStartingPermutation();
    void OnUserDebugModeChanged(bool isDebugMode);
  } // interface IHandleAppEvents

  //-----------------------------------------------------------------------
  /// <summary>
  ///   A control whose setting is persisted and can be set remotely.
  /// </summary>
  public interface IPersistableControl
  {
    /// <summary>
    /// The Remote members describe the setting to remote callers.
    /// </summary>
    string RemoteLabel { get; }
    string RemoteDescription { get; }
    bool DebugOnly { get; }
    string ConfigVar { get; }
    /// <summary>
    /// The choices offered remotely for this setting.
    /// </summary>
    string[] RemoteChoiceList { get; }
    /// <summary>
    /// Extra text added to the control's remote hint.
    /// </summary>
    string RemoteHint { get; }

    void PersistSetting();
    /// <summary>
    /// The flag tells the control whether this sync happens during initialization.
    /// </summary>
    void SyncWithPersistedValue(bool initializing);
    void ClearSetting();

    event EventHandler ResetConnection;

    /// <summary>
    /// Checks a value given as a string, as it arrives remotely, against this control's rules.
    /// </summary>
    bool IsValueValid(string value);
  } // interface IPersistableControl

  //-----------------------------------------------------------------------
  /// <summary>
  ///   Provides an item for the report header.
  /// </summary>
  public interface IProvideReportHeaderItem
  {
    /// <summary>
    /// Each provider supplies a single item for the report header.
    /// </summary>
    ReportHeader.ReportHeaderItem GetHeaderItem();
  } // interface IProvideReportHeaderItem
} // TestStepLib.Objects
