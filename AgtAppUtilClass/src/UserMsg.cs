using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Agilent.Velmevio.AppFW.Basics;
using Agilent.Velmevio.AppFW.Remote;

namespace AgtAppUtilClass
{
    /// <summary>
    /// Every message box and yes/no prompt of the program goes through this class. It writes the
    /// application log, answers registered prompts by itself while a remote client drives the
    /// program, hands messages to a subscribed remote client and waits for its answer, and holds
    /// back the messages that the user or the remote client switched off.
    /// </summary>
    public class UserMsg
    {
        /// <summary>
        /// Kind of a message. The callers use the first four names; the other spellings that the
        /// code base once used stay as aliases of them.
        /// </summary>
        public enum EMsgType
        {
            Informational = 0,
            Warning = 1,
            Error = 2,
            Critical = 3,

            Info = Informational, info = Informational, INFO = Informational, Message = Informational,
            TELL = Informational, Notify = Informational,
            warning = Warning, WARNING = Warning, MSG_WARNING = Warning, msgCAUTION = Warning, InfoWarning = Warning,
            error = Error, ERROR = Error, MSG_ERROR = Error, MsgError = Error, msgError = Error, eMsgError = Error,
            msgerr = Error, StopError = Error,
            CRITICAL = Critical, MSG_CRITICAL = Critical, BLOCKING = Critical
        }

        public const string LOG_CODE_REMOTE_PROGRAMMING_INTERFACE_CALL = "RPI>";
        public const string LOG_CODE_REMOTE_PROGRAMMING_INTERFACE_RESPONSE = "RPI<";

        private static readonly UserMsg sInstance = new UserMsg();
        public static UserMsg I { get { return sInstance; } }

        private static readonly Dictionary<string, DialogResult> sAutoResponses = new Dictionary<string, DialogResult>();
        private static readonly object sLogLock = new object();
        private static string sLogFile;
        private static string sAppName = "";
        private static Form sMainForm;
        private static readonly List<MessageEventArgs> sSuppressed = new List<MessageEventArgs>();
        private static readonly Dictionary<int, MessageEventArgs> sAwaitingRemote = new Dictionary<int, MessageEventArgs>();
        private static int sLastMessageId;

        private bool mBeepOnUserPrompt;
        private bool mBeepOnlyDuringRun = true;

        private static bool sShowInformationDialogs = true;
        private static bool sShowWarningDialogs = true;
        private static bool sShowErrorDialogs = true;
        private static bool sLogEvents = true;
        private static bool sRemoteSuppressAllMessages;
        private static bool sRemoteSuppressSimpleMessages;
        private static bool sRemoteSuppressDataInputMessages;

        /// <summary>Beep when a prompt waits for the user.</summary>
        public bool BeepOnUserPrompt { get { return mBeepOnUserPrompt; } set { mBeepOnUserPrompt = value; } }
        /// <summary>With BeepOnUserPrompt, beep only while tests run (Utils.RunStatusProvider).</summary>
        public bool BeepOnlyDuringRun { get { return mBeepOnlyDuringRun; } set { mBeepOnlyDuringRun = value; } }

        public static bool ShowInformationDialogs { get { return sShowInformationDialogs; } set { sShowInformationDialogs = value; } }
        public static bool ShowWarningDialogs { get { return sShowWarningDialogs; } set { sShowWarningDialogs = value; } }
        public static bool ShowErrorDialogs { get { return sShowErrorDialogs; } set { sShowErrorDialogs = value; } }
        /// <summary>Messages and answers are written to the log.</summary>
        public static bool LogEvents { get { return sLogEvents; } set { sLogEvents = value; } }
        /// <summary>Set by a remote client: no message box and no prompt is shown.</summary>
        public static bool RemoteSuppressAllMessages { get { return sRemoteSuppressAllMessages; } set { sRemoteSuppressAllMessages = value; } }
        /// <summary>Set by a remote client: Tell shows nothing.</summary>
        public static bool RemoteSuppressSimpleMessages { get { return sRemoteSuppressSimpleMessages; } set { sRemoteSuppressSimpleMessages = value; } }
        /// <summary>Set by a remote client: Ask shows nothing and takes its default answer.</summary>
        public static bool RemoteSuppressDataInputMessages { get { return sRemoteSuppressDataInputMessages; } set { sRemoteSuppressDataInputMessages = value; } }

        /// <summary>
        /// Opens the application log "&lt;appName&gt;.log" in logDir; mainForm owns the message
        /// boxes that name no owner.
        /// </summary>
        public static void Initialize(string appName, string programDir, string logDir, Form mainForm)
        {
            sAppName = appName ?? "";
            sMainForm = mainForm;
            Directory.CreateDirectory(logDir);
            sLogFile = Path.Combine(logDir, (string.IsNullOrEmpty(appName) ? "App" : appName) + ".log");
            WriteToLog("Log opened; program folder " + programDir);
        }

        /// <summary>Appends a time-stamped line to the log (nothing before Initialize).</summary>
        public static void WriteToLog(string text)
        {
            if (sLogFile == null) return;
            lock (sLogLock)
            {
                try
                {
                    File.AppendAllText(sLogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>The prompt with exactly this text is answered with response while remote.</summary>
        public static void RegisterAutoResponse(string msg, DialogResult response)
        {
            sAutoResponses[msg] = response;
        }

        /// <summary>Writes the framework's active internal settings (config.txt) to the log.</summary>
        public static void ReportInternalSettings()
        {
            List<InternalSettingsMgr.NameValuePair> settings = InternalSettingsMgr.I.ActiveSettings;
            WriteToLog("Internal settings: " + settings.Count);
            foreach (InternalSettingsMgr.NameValuePair pair in settings)
            {
                WriteToLog("  " + pair.Name + " = " + pair.Value);
            }
        }

        /// <summary>The messages held back since the last remote run started.</summary>
        public static MessageEventArgs[] SuppressedMessages
        {
            get { lock (sSuppressed) { return sSuppressed.ToArray(); } }
        }

        /// <summary>Called before a remote run starts: the record of held-back messages restarts.</summary>
        public static void PreRemoteRun()
        {
            lock (sSuppressed) { sSuppressed.Clear(); }
            WriteToLog("Remote run starting");
        }

        /// <summary>The remote client's answer to a message handed to it by Ask.</summary>
        public static void ReceiveRemoteResponse(MessageEventArgs args)
        {
            lock (sAwaitingRemote)
            {
                MessageEventArgs pending;
                if (sAwaitingRemote.TryGetValue(args.Id, out pending))
                {
                    pending.Response = args.Response;
                }
            }
            if (sLogEvents) WriteToLog("Remote response " + args.Response + " to message " + args.Id);
        }

        public static void Tell(string msg)
        {
            Tell(null, msg, sAppName, EMsgType.Informational);
        }

        public static void Tell(string msg, EMsgType type)
        {
            Tell(null, msg, sAppName, type);
        }

        public static void Tell(string msg, string title, EMsgType type)
        {
            Tell(null, msg, title, type);
        }

        /// <summary>
        /// Shows msg in a message box with the icon of its type, unless that type of dialog is
        /// switched off, a remote client suppresses messages, or a remote client takes it.
        /// </summary>
        public static void Tell(IWin32Window owner, string msg, string title, EMsgType type)
        {
            if (sLogEvents) WriteToLog("Tell " + mTypeName(type) + ": " + msg);
            MessageEventArgs args = mMakeArgs(msg, title, type, MessageBoxButtons.OK);
            if (sRemoteSuppressAllMessages || sRemoteSuppressSimpleMessages)
            {
                mSuppress(args, DialogResult.OK);
                return;
            }
            if (RemoteAppUtils.IsRemote && mNotifyRemote(args))
            {
                return;
            }
            if (mShowsType(type))
            {
                MessageBox.Show(owner ?? sMainForm, msg, title, MessageBoxButtons.OK, mIcon(type));
            }
        }

        public static DialogResult Ask(string msg, string title, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            return Ask(null, msg, title, buttons, defaultButton);
        }

        /// <summary>
        /// Asks the user. While remote, a registered auto-response answers; a suppressed prompt
        /// takes its default button.
        /// </summary>
        public static DialogResult Ask(IWin32Window owner, string msg, string title, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            DialogResult result;
            if (RemoteAppUtils.IsRemote && sAutoResponses.TryGetValue(msg, out result))
            {
                if (sLogEvents) WriteToLog("Ask (auto-response " + result + "): " + msg);
                return result;
            }
            MessageEventArgs args = mMakeArgs(msg, title, EMsgType.Informational, buttons);
            if (sRemoteSuppressAllMessages || sRemoteSuppressDataInputMessages)
            {
                result = mDefaultAnswer(buttons, defaultButton);
                mSuppress(args, result);
                if (sLogEvents) WriteToLog("Ask (suppressed, " + result + "): " + msg);
                return result;
            }
            if (RemoteAppUtils.IsRemote && RemoteAppUtils.AppMessageEventHandlers != null)
            {
                result = mAskRemote(args);
                if (sLogEvents) WriteToLog("Ask (remote " + result + "): " + msg);
                if (result != DialogResult.None) return result;
            }
            if (I.BeepOnUserPrompt && (!I.BeepOnlyDuringRun || Utils.IsRunning))
            {
                Utils.AttentionBeep();
            }
            result = MessageBox.Show(owner ?? sMainForm, msg, title, buttons, MessageBoxIcon.Question, defaultButton);
            if (sLogEvents) WriteToLog("Ask (" + result + "): " + msg);
            return result;
        }

        private static MessageEventArgs mMakeArgs(string msg, string title, EMsgType type, MessageBoxButtons buttons)
        {
            return new MessageEventArgs(Interlocked.Increment(ref sLastMessageId), msg, title, mTypeName(type), buttons);
        }

        /// <summary>Records a held-back message with the answer it got and tells a subscribed client.</summary>
        private static void mSuppress(MessageEventArgs args, DialogResult answer)
        {
            args.Response = answer;
            lock (sSuppressed) { sSuppressed.Add(args); }
            mNotifyRemote(args);
        }

        /// <summary>Hands a message to the subscribed remote client; false when there is none or it is gone.</summary>
        private static bool mNotifyRemote(MessageEventArgs args)
        {
            EventHandler<MessageEventArgs> handler = RemoteAppUtils.AppMessageEventHandlers;
            if (handler == null) return false;
            try
            {
                handler(null, args);
                return true;
            }
            catch (Exception e)
            {
                WriteToLog("Remote client did not take message " + args.Id + ": " + e.Message);
                return false;
            }
        }

        /// <summary>Hands a prompt to the remote client and waits, keeping the window alive, for its ReceiveRemoteResponse.</summary>
        private static DialogResult mAskRemote(MessageEventArgs args)
        {
            lock (sAwaitingRemote) { sAwaitingRemote[args.Id] = args; }
            try
            {
                if (!mNotifyRemote(args)) return DialogResult.None;
                while (true)
                {
                    lock (sAwaitingRemote)
                    {
                        if (args.Response != DialogResult.None) return args.Response;
                    }
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
            }
            finally
            {
                lock (sAwaitingRemote) { sAwaitingRemote.Remove(args.Id); }
            }
        }

        /// <summary>The name of a message's kind as the remote interface gives it: Info, Warning, Error or Critical.</summary>
        private static string mTypeName(EMsgType type)
        {
            return new string[] { "Info", "Warning", "Error", "Critical" }[(int)type];
        }

        private static bool mShowsType(EMsgType type)
        {
            switch (type)
            {
                case EMsgType.Informational: return sShowInformationDialogs;
                case EMsgType.Warning: return sShowWarningDialogs;
                case EMsgType.Error: return sShowErrorDialogs;
                default: return true;
            }
        }

        private static MessageBoxIcon mIcon(EMsgType type)
        {
            switch (type)
            {
                case EMsgType.Informational: return MessageBoxIcon.Information;
                case EMsgType.Warning: return MessageBoxIcon.Warning;
                default: return MessageBoxIcon.Error;
            }
        }

        /// <summary>The answer of the button that has the focus when the box opens.</summary>
        private static DialogResult mDefaultAnswer(MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            DialogResult[] answers;
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: answers = new DialogResult[] { DialogResult.OK, DialogResult.Cancel }; break;
                case MessageBoxButtons.AbortRetryIgnore: answers = new DialogResult[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
                case MessageBoxButtons.YesNoCancel: answers = new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
                case MessageBoxButtons.YesNo: answers = new DialogResult[] { DialogResult.Yes, DialogResult.No }; break;
                case MessageBoxButtons.RetryCancel: answers = new DialogResult[] { DialogResult.Retry, DialogResult.Cancel }; break;
                default: answers = new DialogResult[] { DialogResult.OK }; break;
            }
            int index = defaultButton == MessageBoxDefaultButton.Button3 ? 2 : defaultButton == MessageBoxDefaultButton.Button2 ? 1 : 0;
            return answers[Math.Min(index, answers.Length - 1)];
        }
    }
}
