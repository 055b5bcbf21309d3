using System;

namespace Agilent.Velmevio.AppFW.Remote
{
    /// <summary>
    /// Utilities an application plug-in hands to remote clients (test name/ID conversion). The
    /// plug-in's remote assembly creates its implementation through a static method marked with
    /// UtilityFactoryMethodAttribute.
    /// </summary>
    public interface IRemoteAppUtilities
    {
        string ApplicationName { get; }
        int TestNameToId(string test);
        string TestIdToName(int testId);
    }

    /// <summary>
    /// Marks the public static method, taking no arguments, that returns an application's
    /// IRemoteAppUtilities.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class UtilityFactoryMethodAttribute : Attribute
    {
    }
}
