using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Agilent.Velmevio.AppFW.Remote.ContextHelp;
using TestStepLib.Objects;

namespace TestStepLib
{
    /// <summary>
    /// An IPersistableControl group of options, one RadioButton per choice in Choices order (so
    /// Controls[i] is the button of Choices[i]). The chosen value is kept in the Config variable
    /// ConfigVar; a ChoiceChanged handler may cancel a change, which then is undone.
    /// </summary>
    public class PersistentOptionSet : UserControl, IPersistableControl, IProvideReportHeaderItem
    {
        public enum eControlType { RadioButton }
        public enum OrientationType { Horizontal, Vertical }

        private string[] mChoices = new string[0];
        private string mConfigVar;
        private string mReportFieldName;
        private OrientationType mOrientation = OrientationType.Horizontal;
        private int mSelectedIndex = -1;
        private int mDefaultChoiceIndex;
        private int mSuppressEvents;

        /// <summary>
        /// Raised after the user (or SelectValue with notify) changes the choice; GetValueString
        /// gives the new value. Setting Cancel undoes the change.
        /// </summary>
        public event CancelEventHandler ChoiceChanged;
        public event EventHandler ResetConnection;

        [Category("Framework Settings")]
        public string[] Choices
        {
            get { return mChoices; }
            set
            {
                mChoices = value ?? new string[0];
                mBuildButtons();
            }
        }

        [Category("Framework Settings")]
        public eControlType ControlType { get; set; }

        [Category("Framework Settings")]
        public OrientationType Orientation
        {
            get { return mOrientation; }
            set { mOrientation = value; mLayoutButtons(); }
        }

        /// <summary>
        /// The values stored for the choices, by index (null: the choice texts themselves).
        /// </summary>
        [Category("Framework Settings")]
        public string[] EnumChoiceMap { get; set; }

        /// <summary>
        /// The choice taken when Config holds none; it is shown until the first sync.
        /// </summary>
        [Category("Framework Settings")]
        public int DefaultChoiceIndex
        {
            get { return mDefaultChoiceIndex; }
            set
            {
                mDefaultChoiceIndex = value;
                if (mSelectedIndex < 0 && value < mChoices.Length)
                {
                    mSelectedIndex = value;
                    mShowSelection();
                }
            }
        }

        [Category("Framework Settings")]
        public string ConfigVar
        {
            get { return mConfigVar ?? Name; }
            set { mConfigVar = value; }
        }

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

        private void mBuildButtons()
        {
            mSuppressEvents++;
            try
            {
                Controls.Clear();
                foreach (string choice in mChoices)
                {
                    RadioButton button = new RadioButton();
                    button.Text = choice;
                    button.AutoSize = true;
                    button.CheckedChanged += new EventHandler(mButton_CheckedChanged);
                    Controls.Add(button);
                }
                mLayoutButtons();
                mShowSelection();
            }
            finally
            {
                mSuppressEvents--;
            }
        }

        private void mLayoutButtons()
        {
            Point location = new Point(0, 0);
            foreach (Control button in Controls)
            {
                button.Location = location;
                // Mono sizes an AutoSize button only once it is shown: give it its size here so
                // that it doesn't cover the next one.
                button.Size = button.PreferredSize;
                if (mOrientation == OrientationType.Horizontal)
                    location.X += button.PreferredSize.Width + 4;
                else
                    location.Y += button.PreferredSize.Height;
            }
        }

        private string mValueOf(int index)
        {
            if (index < 0 || index >= mChoices.Length)
                return string.Empty;
            return (EnumChoiceMap != null && index < EnumChoiceMap.Length) ? EnumChoiceMap[index] : mChoices[index];
        }

        private int mIndexOf(string value)
        {
            for (int i = 0; i < mChoices.Length; i++)
            {
                if (string.Equals(mValueOf(i), value, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(mChoices[i], value, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        public string GetValueString()
        {
            return mValueOf(mSelectedIndex);
        }

        public void SelectValue(string value)
        {
            SelectValue(value, false);
        }

        /// <summary>
        /// Chooses a value (throws ArgumentException when it is not a choice); with notify the
        /// change goes through ChoiceChanged as a user's change does.
        /// </summary>
        public void SelectValue(string value, bool notify)
        {
            int index = mIndexOf(value);
            if (index < 0)
                throw new ArgumentException("'" + value + "' is not one of the choices of " + ConfigVar + ".");
            mSelect(index, notify);
        }

        private void mButton_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton button = (RadioButton)sender;
            if (mSuppressEvents > 0 || !button.Checked)
                return;
            mSelect(Controls.IndexOf(button), true);
        }

        private void mSelect(int index, bool notify)
        {
            if (index == mSelectedIndex)
                return;
            int previous = mSelectedIndex;
            mSelectedIndex = index;
            if (notify && ChoiceChanged != null)
            {
                CancelEventArgs e = new CancelEventArgs();
                mSuppressEvents++;
                try
                {
                    ChoiceChanged(this, e);
                }
                finally
                {
                    mSuppressEvents--;
                }
                if (e.Cancel)
                {
                    mSelectedIndex = previous;
                    mShowSelection();
                    return;
                }
            }
            mShowSelection();
            PersistSetting();
            if (notify && ResetConnectionOnChange && ResetConnection != null)
                ResetConnection(this, EventArgs.Empty);
        }

        private void mShowSelection()
        {
            mSuppressEvents++;
            try
            {
                for (int i = 0; i < Controls.Count; i++)
                    ((RadioButton)Controls[i]).Checked = (i == mSelectedIndex);
            }
            finally
            {
                mSuppressEvents--;
            }
        }

        #region IPersistableControl
        public string[] RemoteChoiceList
        {
            get
            {
                string[] list = new string[mChoices.Length];
                for (int i = 0; i < list.Length; i++)
                    list[i] = mValueOf(i);
                return list;
            }
        }

        public bool IsValueValid(string value)
        {
            return mIndexOf(value) >= 0;
        }

        public void PersistSetting()
        {
            if (!DesignMode && mSelectedIndex >= 0)
                Config.GetInstance().SetVariable(ConfigVar, GetValueString());
        }

        public void SyncWithPersistedValue(bool initializing)
        {
            if (DesignMode)
                return;
            int index = mIndexOf(Config.GetInstance().GetVariable(ConfigVar));
            if (index < 0)
                index = DefaultChoiceIndex;
            if (index >= 0 && index < mChoices.Length)
            {
                // A change of a shown choice goes through ChoiceChanged, as a check box's does, so
                // that the panel follows it (e.g. its test filter).
                mSelect(index, mSelectedIndex >= 0);
                mShowSelection();
                PersistSetting();
            }
        }

        public void ClearSetting()
        {
            Config.GetInstance().SetVariable(ConfigVar, string.Empty);
            SyncWithPersistedValue(false);
        }
        #endregion

        public ReportHeader.ReportHeaderItem GetHeaderItem()
        {
            return new ReportHeader.ReportHeaderItem(ReportFieldName, Controls.Count > mSelectedIndex && mSelectedIndex >= 0 ? mChoices[mSelectedIndex] : string.Empty);
        }

        /// <summary>
        /// Gives each button the help text and remote hint of the option set.
        /// </summary>
        public void SetContextHelp(string helpText, RemoteHint hint)
        {
            ContainerControl owner = (ContainerControl)FindForm() ?? this;
            foreach (Control button in Controls)
                ContextHelpMgr.I.SetControlContextHelp(owner, button, helpText, hint);
        }

        public void SetContextHelpToolTip(string toolTipText)
        {
            foreach (Control button in Controls)
                ContextHelpMgr.I.SetControlToolTipText(ContextHelpMgr.MAIN_GUI_TYPE_NAME, button, toolTipText);
        }
    }
}
