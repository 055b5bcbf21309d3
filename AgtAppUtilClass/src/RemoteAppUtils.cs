using System;

namespace AgtAppUtilClass
{
    /// <summary>
    /// State shared with the remote programming interface: whether the current action comes
    /// from a remote client.
    /// </summary>
    public static class RemoteAppUtils
    {
        private static bool sIsRemote;

        /// <summary>True while an action of a remote client runs.</summary>
        public static bool IsRemote { get { return sIsRemote; } set { sIsRemote = value; } }

        /// <summary>Marks a path that needs a local user: reached while remote, it is logged.</summary>
        public static void AssertLocal()
        {
            if (sIsRemote)
            {
                UserMsg.WriteToLog("A local-only action was reached during a remote call:" + Environment.NewLine + Environment.StackTrace);
            }
        }
    }
}
