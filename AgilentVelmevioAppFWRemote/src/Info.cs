using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Mail;

namespace Agilent.Velmevio.AppFW.Remote
{
    /// <summary>
    /// One configuration variable, where it is set in the GUI and the values it accepts.
    /// </summary>
    [Serializable]
    public class ConfigInfo
    {
        private readonly string mGuiLocation;
        private readonly string mVariable;
        private readonly ReadOnlyCollection<string> mValues;
        private readonly string mLabel;
        private readonly string mDescription;
        private readonly bool mDebugOnly;
        private readonly bool mIncludeInRemoteDocs;

        public ConfigInfo(string guiLocation, string variable, ReadOnlyCollection<string> values, string label, string description, bool debugOnly, bool includeInRemoteDocs)
        {
            mGuiLocation = guiLocation;
            mVariable = variable;
            mValues = values ?? new ReadOnlyCollection<string>(new string[0]);
            mLabel = label;
            mDescription = description;
            mDebugOnly = debugOnly;
            mIncludeInRemoteDocs = includeInRemoteDocs;
        }

        public string GuiLocation { get { return mGuiLocation; } }
        public string Variable { get { return mVariable; } }
        public ReadOnlyCollection<string> Values { get { return mValues; } }
        public string Label { get { return mLabel; } }
        public string Description { get { return mDescription; } }
        /// <summary>True when the variable can be changed only in debug mode.</summary>
        public bool DebugOnly { get { return mDebugOnly; } }
        /// <summary>True when the variable is public, i.e. documented for remote clients.</summary>
        public bool IncludeInRemoteDocs { get { return mIncludeInRemoteDocs; } }

        public override string ToString()
        {
            return mVariable + " = {" + string.Join(",", new List<string>(mValues).ToArray()) + "}";
        }
    }

    /// <summary>
    /// ID and name of a test the application offers.
    /// </summary>
    [Serializable]
    public class TestInfo
    {
        private readonly int mId;
        private readonly string mName;

        public TestInfo(int id, string name)
        {
            mId = id;
            mName = name;
        }

        public int ID { get { return mId; } }
        public string Name { get { return mName; } }

        /// <summary>
        /// "ID,Name" followed by a line break, so that a list of tests reads one per line.
        /// </summary>
        public override string ToString()
        {
            return mId + "," + mName + "\r\n";
        }
    }

    /// <summary>
    /// Name and kind of a limit set.
    /// </summary>
    [Serializable]
    public class LimitSetInfo
    {
        public string Name = string.Empty;
        public LimitSetType Type = LimitSetType.NONE;

        public override string ToString()
        {
            return Type + "," + Name;
        }
    }

    /// <summary>
    /// Addresses of the e-mail sent about a run.
    /// </summary>
    [Serializable]
    public class EmailInfo
    {
        public string To = string.Empty;
        public string From = string.Empty;
        public string Server = string.Empty;

        public EmailInfo()
        {
        }

        public EmailInfo(string to, string from, string server)
        {
            To = to;
            From = from;
            Server = server;
        }

        /// <summary>
        /// Throws ArgumentException unless To and From are e-mail addresses and a server is given.
        /// To may list several addresses separated by commas.
        /// </summary>
        public void Validate()
        {
            mValidateAddress("To", To);
            mValidateAddress("From", From);
            if (string.IsNullOrEmpty(Server) || Server.Trim().Length == 0)
            {
                throw new ArgumentException("Invalid e-mail settings: no server specified.");
            }
        }

        private static void mValidateAddress(string field, string address)
        {
            try
            {
                new MailAddressCollection().Add(address);
            }
            catch (Exception)
            {
                throw new ArgumentException("Invalid e-mail settings: '" + address + "' is not a valid '" + field + "' address.");
            }
        }

        public override string ToString()
        {
            return To + "," + From + "," + Server;
        }
    }

    /// <summary>
    /// The older form of the run repetition setting (StopMode).
    /// </summary>
    [Serializable]
    public class StopCondition
    {
        [Serializable]
        public enum EventType
        {
            Repetition,
            ManualStop
        }

        public EventType Event = EventType.Repetition;
        public long Count = 1;

        public override string ToString()
        {
            return Event + "," + Count;
        }
    }
}
