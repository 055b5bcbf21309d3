using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using AgtAppUtilClass;
using Agilent.Velmevio.AppFW.Basics;
using TestStepLib;
using TestStepLib.Steps;

namespace TestStepLib.Objects
{
    /// <summary>
    /// An IPersistableControl CheckBox.  Same as standard, but with an extra property for saving config
    /// var, AcceptChanges() function.
    /// </summary>
    /// <label>PersistentCheckBox</label>
    public class PersistentCheckBox : CheckBox, IPersistableControl, IProvideReportHeaderItem
    {
        private System.ComponentModel.IContainer components;

        #region Initialization
        public PersistentCheckBox()
        {
            // Required designer variable.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region IPersistableControl Members
        /// <summary>
        /// Reset value and display of control
        /// </summary>
        public void ClearSetting()
        {
            Config.GetInstance().SetVariable(ConfigVar, mDefaultValue);
            SyncWithPersistedValue(false);
        }

        private bool mFirstTime = true;
        private bool mCancelled;
        private int mSuppressEvents = 0;

        /// <summary>
        /// If True, will reconnect users after the control value has been changed
        /// </summary>
        public event EventHandler ResetConnection;

        /// <summary>
        /// event called after the user has STICKILY(!!) changed the value.
        /// The code within has these jobs:
        /// 1) Add the user's change the the data collection
        /// 2) Check back with the user if this change causes other checkboxes to change (with optional confirmation).
        /// 3) Save it to pesistent storage.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCheckedChanged(EventArgs e)
        {
            // Re-entrant changes made while a handler runs or a change is being undone skip
            // validation, persistence and base notification.
            if (mSuppressEvents > 0)
            {
                return;
            }
            try
            {
                // Handlers may cancel; if one throws, the check state is rolled back before the
                // exception propagates.
                mCancelled = FireChoiceChanged();
            }
            catch
            {
                mCancelCheckedChanged();
                throw;
            }

            // Either user has indicated no change (mCancelled == true), or we've cascaded another change
            if (mCancelled)
            {
                // Flips the box back with events suppressed, so the revert is not persisted as a
                // new user change and does not raise CheckedChanged.
                mCancelCheckedChanged();

                return;
            }

            // Saved before base.OnCheckedChanged so that CheckedChanged subscribers read the new
            // value from the config store.
            this.PersistSetting();
            base.OnCheckedChanged(e);
            if (ResetConnectionOnChange && (ResetConnection != null))
            {
                ResetConnection(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Save the configuration value to the registry and update our display.
        /// </summary>
        public void PersistSetting()
        {
            if (DesignMode) return;

            // Nothing is written while events are suppressed or the change has been cancelled.
            if ((mSuppressEvents == 0) && !mCancelled)
            {
                // Stored as "1.0" or "0.0", the same strings as RemoteChoiceList and the default
                // value.
                Config.GetInstance().SetVariable(this.ConfigVar, this.Checked ? ("1.0") : ("0.0"));
            }
        }

        public ReportHeader.ReportHeaderItem GetHeaderItem()
        {
            // Reads the raw flag, not ShowInReport, so a missing field name falls back to
            // ConfigVar as the report label.
            if (mShowInReport)
            {
                return new ReportHeader.ReportHeaderItem(ReportFieldName, Checked ? "Yes" : "No");
            }
            return null;
        }

        public event CancelEventHandler ChoiceChanged;

        // this is the name of the configuration variable used to store the current test plan 
        private string mTestPlanConfigVar = string.Empty;

        public string TestPlanConfigVar
        {
            get
            {
                return mTestPlanConfigVar;
            }
            set
            {
                mTestPlanConfigVar = value;
            }
        }

        /// <summary>
        /// Call every time this control's value is read from the config system.  Only when 
        /// initializing or selecting a new test plan should the value saved in the registry
        /// be re-read.
        /// </summary>
        private void mSyncWithPersistedValue()
        {
            SyncWithPersistedValue(false);
        }

        bool mInSyncSetting;
        public void SyncWithPersistedValue(bool initializing)
        {
            if (mFirstTime)
            {
                mFirstTime = false;
            }

            // mInSyncSetting guards against recursion, because setting Checked below can lead back
            // into a sync through change handlers.
            if (!DesignMode && !mInSyncSetting)
            {
                try
                {
                    mInSyncSetting = true;
                    // Default behavior - Initially, the project is simply the project persisted in the registry

                    if (mDefaultValue == null)
                    {
                        // The default is taken from the check state at first sync, before the
                        // stored value is applied, and is kept afterwards.
                        mDefaultValue = Checked ? "1.0" : "0.0";
                    }

                    bool val = mDefaultValue == "1.0";
                    // val starts as the default, so if the config variable holds nothing usable
                    // (a new project) the box shows its default.
                    Config.GetInstance().GetVariable(this.ConfigVar, ref val);
                    this.Checked = val;
                }
                finally
                {
                    mInSyncSetting = false;
                }
            }
        }

        /// <summary>
        /// Retrieves the name of the Infiniium Configuration Repository variable used to persist this control's value 
        /// across reboots.
        /// </summary>        
        [Category("Framework Settings")]
        [Description("Specifies the name of a Configuration Variable (%CFG:Blah%) to use to persist the setting.")]
        public String ConfigVar
        {
            get
            {
                // Falls back to the control Name when no variable name has been set.
                return mConfigVar ?? Name;
            }
            set
            {
                mConfigVar = value;
            }
        }


        /// <ignore/>
        public bool ResetConnectionOnChange { get; set; }

        /// <ignore/>
        public string RemoteLabel { get; set; }

        /// <ignore/>
        public string RemoteDescription { get; set; }

        /// <ignore/>
        public string RemoteHint { get; set; }

        /// <ignore/>
        public string[] RemoteChoiceList
        {
            get
            {
                string[] ssSettings = { "0.0", "1.0" };
                return (ssSettings);
            }
        }

        /// <ignore/>
        public bool DebugOnly { get; set; }

        /// <ignore/>
        public bool IsValueValid(string value)
        {
            // Accepts the choices in RemoteChoiceList ("0.0", "1.0") and integer text "0" or "1".
            if (Array.IndexOf(RemoteChoiceList, value) >= 0)
            {
                return (true);
            }
            try
            {
                int intVal = int.Parse(value);
                if ((intVal == 0) || (intVal == 1))
                {
                    return (true);
                }
            }
            catch (System.FormatException)
            {
                // Do nothing.  We're just checking
            }
            return (false);
        }
        #endregion


        #region User Supplied
        protected bool FireChoiceChanged()
        {
            if ((mSuppressEvents == 0) && (ChoiceChanged != null))
            {
                System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();

                try
                {
                    // Events are suppressed while handlers run, so check changes they make do not
                    // cascade into further ChoiceChanged calls or saves.
                    mSuppressEvents++;
                    ChoiceChanged(this, e);
                }
                finally
                {
                    mSuppressEvents--;
                }

                // True means a handler cancelled the change.
                return (e.Cancel);
            }

            return (false);
        }

        /// <summary>
        /// Cancel the last checkbox value being changed, so "undo" it.
        /// This will call PersistSetting(mCancelled := false)
        /// (So, user action is canceled and notificaiton of that event is canceled.)
        /// This is used during OnCheckedChanged().
        /// </summary>
        /// <remarks>You can call FireChoiceChanged to determine when to cancel the change.</remarks>
        private void mCancelCheckedChanged()
        {
            try
            {
                mSuppressEvents++;
                // Inverts the state, which assumes the box has only two states.
                Checked = !Checked;
                // Cleared before saving so PersistSetting is not blocked by the cancel flag;
                // suppression still keeps it from writing until the counter returns to zero.
                mCancelled = false;
                PersistSetting();
            }
            finally
            {
                mSuppressEvents--;
            }
        }

        /// <summary>
        /// In the derived class, update user-display of control, et al.
        /// </summary>
        private void mUpdateUI()
        {
        }

        #endregion

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
        }

        private string mConfigVar = null;

        /// <summary>
        /// If set to true, name of HTML report field for this control.
        /// </summary>
        [Description("Specifies whether this value appears in the HTML report.")]
        [Category("Framework Settings")]
        public bool ShowInReport
        {
            get
            {
                // Shown only when the flag is set and an explicit field name exists, so unlike
                // GetHeaderItem it ignores the ConfigVar fallback.
                return mShowInReport && (mReportFieldName != null) && (mReportFieldName != string.Empty);
            }
            set
            {
                mShowInReport = value;
            }
        }

        private bool mShowInReport;

        /// <summary>
        /// If ShowInReport is set to true, name of HTML report field for this control.
        /// </summary>
        [Description("Specifies a descriptive name for this setting in the HTML report.")]
        [Category("Framework Settings")]
        public string ReportFieldName
        {
            get
            {
                return mReportFieldName ?? ConfigVar;
            }
            set
            {
                mReportFieldName = value;
            }
        }

        private string mReportFieldName;
        private string mDefaultValue;

        private ArrayList mValues = new System.Collections.ArrayList();

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }

}
