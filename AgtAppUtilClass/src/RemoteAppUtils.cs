using System;
using Agilent.Velmevio.AppFW.Remote;

namespace AgtAppUtilClass
{
    /// <summary>
    /// State shared with the remote programming interface: whether the current action comes
    /// from a remote client, and the handlers of the events that remote clients subscribe to.
    /// </summary>
    public static class RemoteAppUtils
    {
        private static bool sIsRemote;

        /// <summary>True while an action of a remote client runs.</summary>
        public static bool IsRemote { get { return sIsRemote; } set { sIsRemote = value; } }

        public static EventHandler<RemoteAteEventArgs> ValidateClientsEventHandlers { get; set; }
        public static EventHandler<RemoteAteEventArgs> PingEventHandlers { get; set; }
        public static EventHandler<RemoteAteEventArgs> RunStoppingEventHandlers { get; set; }
        public static EventHandler<RemoteAteEventArgs> AppClosingEventHandlers { get; set; }
        /// <summary>The remote client's handler of the program's messages (UserMsg).</summary>
        public static EventHandler<MessageEventArgs> AppMessageEventHandlers { get; set; }
        public static EventHandler<TestListChangedEventArgs> TestListChangedEventHandlers { get; set; }
        public static EventHandler ResultsChangedEventHandlers { get; set; }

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
