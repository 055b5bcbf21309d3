using AgtAppUtilClass;

namespace TestStepLib
{
  //-----------------------------------------------------------------------
  /// <summary>
  ///   Kind of values held by a combo box.
  /// </summary>
  public enum ComboType
  {
    Alpha,
    Numeric,
  }

  //-----------------------------------------------------------------------
  /// <summary>
  ///   Provides connections to the scope and to external devices.
  /// </summary>
  public interface IIOManager
  {
    /// <summary>
    /// The connection to the scope itself, as distinct from the named external devices.
    /// </summary>
    Sicl Scope { get; }

    Sicl GetConnection(string deviceName);
    /// <summary>
    /// Overload that also takes an address, for a device whose address is given here by the caller.
    /// </summary>
    Sicl GetConnection(string deviceName, string address);
    string GetAddress(string deviceName);
    /// <summary>
    /// Turns checking on or off for one external device connection.
    /// </summary>
    void EnableExternalDeviceChecking(Sicl device, bool enabled);
    string ChooseExternalDevice();
  } // interface IIOManager

  //-----------------------------------------------------------------------
  /// <summary>
  ///   Notified when a result is added.
  /// </summary>
  internal interface IResultNotifySink
  {
    void ResultAdded(ReportedTest t);
  } // interface IResultNotifySink

  //-----------------------------------------------------------------------
  /// <summary>
  ///   When permutations are applied.
  /// </summary>
  public enum PermuteType
  {
    PERMUTE_AFTER_RUN_GROUP,
    PERMUTE_TEST_THEN_CONTINUE,
  }

  /// <summary>
  /// Handler signature for events that carry ValidatingControlEventArgs.
  /// </summary>
  public delegate void ValidatingControlEventHandler(object sender, ValidatingControlEventArgs e);
} // TestStepLib
