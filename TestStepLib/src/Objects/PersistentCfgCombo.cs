/*
 * A combo box whose text mirrors a Config variable. Selection changes and validation call
 * PersistSetting, which writes Text when it differs from the stored value and may then raise
 * ResetConnection. SyncWithPersistedValue goes the other way, loading the stored value, a default
 * choice or the prompt into Text; mSyncing stops the resulting events from writing it back.
 * ClearSetting empties the variable and then resyncs, and GetHeaderItem reports Text for the
 * report header.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Agilent.Velmevio.AppFW.Basics;

namespace TestStepLib.Objects
{
    /// <summary>
    /// An IPersistableControl ComboBox: the user picks one of Choices or types a value, which is
    /// kept in the Config variable ConfigVar.
    /// </summary>
    public class PersistentCfgCombo : ComboBox, IPersistableControl, IProvideReportHeaderItem
    {
        private string[] mChoices = new string[0];
        private string mConfigVar;
        private string mReportFieldName;
        /// <summary>
        /// True only while SyncWithPersistedValue sets Text; PersistSetting returns early then, so
        /// loading a value neither writes it back nor raises ResetConnection.
        /// </summary>
        private bool mSyncing;
        // The text shown before a value is chosen or typed, such as "(Select or Type)".
        private string mPrompt;

        public event EventHandler ResetConnection;

        [Category("Framework Settings")]
        public string[] Choices
        {
            get { return mChoices; }
            set
            {
                // Null becomes an empty array so mChoices is never null; RemoteChoiceList and
                // SyncWithPersistedValue read its Length.
                mChoices = value ?? new string[0];
                Items.Clear();
                Items.AddRange(mChoices);
            }
        }

        /// <summary>
        /// The Config variable holding the value; the control's Name when not set.
        /// </summary>
        [Category("Framework Settings")]
        public string ConfigVar
        {
            get { return mConfigVar ?? Name; }
            set { mConfigVar = value; }
        }

        /// <summary>
        /// The choice shown when Config holds no value (-1: the control's own text).
        /// </summary>
        [Category("Framework Settings")]
        public int DefaultChoiceIndex { get; set; }
        public bool DebugOnly { get; set; }
        public bool ResetConnectionOnChange { get; set; }
        public string RemoteLabel { get; set; }
        public string RemoteDescription { get; set; }
        public string RemoteHint { get; set; }

        public string ReportFieldName
        {
            get { return mReportFieldName ?? ConfigVar; }
            set { mReportFieldName = value; }
        }

        public string[] RemoteChoiceList
        {
            get
            {
                // One slot more than the choices: choices {"A","B"} give {"A","B", marker}, the
                // marker telling remote callers that typed text is accepted too.
                string[] list = new string[mChoices.Length + 1];
                mChoices.CopyTo(list, 0);
                list[mChoices.Length] = AteConstants.STR_ACCEPTS_USER_DEFINED_TEXT;
                return list;
            }
        }

        public bool IsValueValid(string value)
        {
            // Any non-null string passes, since the user may type any value.
            return value != null;
        }

        public void PersistSetting()
        {
            if (DesignMode || mSyncing)
                return;
            string old = Config.GetInstance().GetVariable(ConfigVar);
            // Skips unchanged text, and skips the prompt when nothing is stored, so showing the
            // prompt never saves it as a value.
            if (old == Text || (string.IsNullOrEmpty(old) && Text == mPrompt))
                return;
            Config.GetInstance().SetVariable(ConfigVar, Text);
            if (ResetConnectionOnChange && ResetConnection != null)
                ResetConnection(this, EventArgs.Empty);
        }

        public void SyncWithPersistedValue(bool initializing)
        {
            if (DesignMode)
                return;
            string value = Config.GetInstance().GetVariable(ConfigVar);
            // With nothing stored, DefaultChoiceIndex 1 and choices {"A","B"} give "B"; an index
            // out of range, such as -1, is skipped.
            if (string.IsNullOrEmpty(value) && DefaultChoiceIndex >= 0 && DefaultChoiceIndex < mChoices.Length)
                value = mChoices[DefaultChoiceIndex];
            if (string.IsNullOrEmpty(value))
            {
                // The prompt is captured from Text on the first sync that finds no value and
                // reused on later ones.
                if (mPrompt == null)
                    mPrompt = Text;
                value = mPrompt;
            }
            mSyncing = true;
            try
            {
                Text = value;
            }
            finally
            {
                mSyncing = false;
            }
        }

        public void ClearSetting()
        {
            Config.GetInstance().SetVariable(ConfigVar, string.Empty);
            // The resync after clearing shows the default choice or the prompt.
            SyncWithPersistedValue(false);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            PersistSetting();
        }

        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
            PersistSetting();
        }

        /// <summary>The report header row of the value; none when ReportFieldName was set to null.</summary>
        public ReportHeader.ReportHeaderItem GetHeaderItem()
        {
            // Tests the field, not ReportFieldName, which would fall back to ConfigVar.
            if (mReportFieldName == null)
                return null;
            return new ReportHeader.ReportHeaderItem(ReportFieldName, Text);
        }
    }
}
