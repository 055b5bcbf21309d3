using System.Windows.Forms;

namespace TestStepLib.Customizations
{
  //-----------------------------------------------------------------------
  /// <summary>
  ///   Customizations that an application loads and installs into the framework.
  /// </summary>
  public interface IAppCustomizations
  {
    /// <summary>
    /// Load and Install are separate members, so customizations can be loaded apart from being
    /// installed into the framework.
    /// </summary>
    void Load();
    void Install(IFrameworkExtension extensionInterface);
  } // interface IAppCustomizations

  //-----------------------------------------------------------------------
  /// <summary>
  ///   Parts of the framework that customizations may extend.
  /// </summary>
  public interface IFrameworkExtension
  {
    /// <summary>
    /// The main menu that customizations may extend.
    /// </summary>
    System.Windows.Forms.Menu MainMenu { get; }
  } // interface IFrameworkExtension
} // TestStepLib.Customizations

namespace TestStepLib.Customizations.Menu
{
  //-----------------------------------------------------------------------
  /// <summary>
  ///   A menu item that merges itself into a base menu.
  /// </summary>
  public interface ICustomMenuItem
  {
    /// <summary>
    /// The type is fully qualified because, inside this namespace, Menu names the namespace rather
    /// than the Windows Forms class.
    /// </summary>
    void MergeWithMenu(System.Windows.Forms.Menu baseMenu);
    void PerformMenuAction();
  } // interface ICustomMenuItem
} // TestStepLib.Customizations.Menu
