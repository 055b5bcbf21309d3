using System;
using System.Windows.Forms;

namespace Agilent.Velmevio.AppFW.Remote
{
    /// <summary>
    /// Payload of the remote interface's general events (ping, run stopping, closing, validate clients).
    /// </summary>
    [Serializable]
    public class RemoteAteEventArgs : EventArgs
    {
        private string mMessageFromServer = string.Empty;

        /// <summary>
        /// Text sent by the application with the event.
        /// </summary>
        public string MessageFromServer
        {
            get { return mMessageFromServer; }
            set { mMessageFromServer = value; }
        }

        public override string ToString()
        {
            return mMessageFromServer;
        }
    }

    /// <summary>
    /// A message the application shows (or suppresses) while it is driven remotely. A remote client
    /// gets it with the message event and answers it by setting Response and handing it back.
    /// </summary>
    [Serializable]
    public class MessageEventArgs : EventArgs
    {
        private readonly int mId;
        private readonly string mMessage;
        private readonly string mCaption;
        private readonly string mMessageType;
        private readonly MessageBoxButtons mButtons;
        private DialogResult mResponse = DialogResult.None;

        public MessageEventArgs(int id, string message, string caption, string messageType, MessageBoxButtons buttons)
        {
            mId = id;
            mMessage = message;
            mCaption = caption;
            mMessageType = messageType;
            mButtons = buttons;
        }

        /// <summary>Number that pairs a response with its message.</summary>
        public int Id { get { return mId; } }
        public string Message { get { return mMessage; } }
        public string Caption { get { return mCaption; } }
        /// <summary>Info, Warning, Error or Critical.</summary>
        public string MessageType { get { return mMessageType; } }
        /// <summary>The answers the message offers.</summary>
        public MessageBoxButtons Buttons { get { return mButtons; } }

        /// <summary>
        /// The answer (None until answered).
        /// </summary>
        public DialogResult Response
        {
            get { return mResponse; }
            set { mResponse = value; }
        }

        public override string ToString()
        {
            return "[" + mId + "] " + mMessageType + ": " + (string.IsNullOrEmpty(mCaption) ? string.Empty : mCaption + ": ") + mMessage;
        }
    }

    /// <summary>
    /// Raised when the list of available tests changes.
    /// </summary>
    [Serializable]
    public class TestListChangedEventArgs : EventArgs
    {
    }
}
