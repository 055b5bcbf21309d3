using System;
using System.ComponentModel;
using System.Windows.Forms;
using AgtAppUtilClass;
using Agilent.Velmevio.AppFW.Basics;

namespace TestStepLib.Objects
{
    /// <summary>
    /// An IPersistableControl TextBox.  Same as standard, but with an added AcceptChanges() function.
    /// </summary>
    /// <label>PersistentTextBox</label>
    public class PersistentTextbox : TextBox, IPersistableControl, IProvideReportHeaderItem
    {
        private Container components = null;

        private bool mValueChanged;
        #region Event code

        /// <summary>
        /// When the text changes, accept it as the official new value.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextChanged(EventArgs e)
        {
            // Flag is set before PersistSetting runs so that an empty text is normalised to ""
            // when it is saved.
            this.mValueChanged = true;
            base.OnTextChanged(e);
            // Every keystroke is written to the config store immediately; there is no separate
            // commit step.
            PersistSetting();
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
            string valueToAccept = this.Text;
            // The flag is cleared after one save, so calls without an intervening edit save the
            // text as it stands.
            if (mValueChanged)
            {
                if (this.IsEmpty())
                {
                    valueToAccept = "";
                }
                mValueChanged = false;
            }

            // The value is stored under the control's Name, so renaming the control changes which
            // config variable it uses.
            Config.GetInstance().SetVariable(ConfigVar, valueToAccept);
        }
        #endregion

        #region Remote Settings
        private bool mResetConnectionOnChange;
        private string mRemoteLabel;
        private string mRemoteDescription;
        private bool mDebugOnly;
        private string mDefaultValue;

        /// <summary>
        /// If True, will reconnect users after the control value has been changed
        /// </summary>
        public event EventHandler ResetConnection;

        private bool ResetConnectionOnChange
        {
            get
            {
                return mResetConnectionOnChange;
            }
            set
            {
                mResetConnectionOnChange = value;
            }
        }

        /// <ignore/>
        public string RemoteLabel
        {
            get
            {
                return mRemoteLabel;
            }
            set
            {
                mRemoteLabel = value;
            }
        }

        /// <ignore/>
        public string RemoteDescription
        {
            get
            {
                return mRemoteDescription;
            }
            set
            {
                mRemoteDescription = value;
            }
        }

        /// <ignore/>
        public string RemoteHint { get; set; }

        /// <ignore/>
        public string[] RemoteChoiceList
        {
            get
            {
                // Marks this control as taking free text rather than a fixed set of choices.
                return new string[] { AteConstants.STR_ACCEPTS_USER_DEFINED_TEXT };
            }
        }

        /// <summary>
        /// Determines if the control is visible only in debug builds
        /// </summary>
        public bool DebugOnly
        {
            get
            {
                return mDebugOnly;
            }
            set
            {
                mDebugOnly = value;
            }
        }

        /// <ignore/>
        public bool IsValueValid(string value)
        {
            // Any text is accepted.
            return true;
        }
        #endregion


        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public PersistentTextbox()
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
        /// Reset to default value
        /// </summary>
        public void ClearSetting()
        {
            // Setting Text raises OnTextChanged, which already persists; the explicit call below
            // makes sure the save happens even when the text is unchanged and no event fires.
            Text = mDefaultValue;
            this.PersistSetting();
        }

        string mReportHeaderName;
        /// <summary>
        /// Specifies the name of the header for reports.  This header appears in the report only if this control's value has been changed 
        /// from the default.
        /// </summary>
        [Description("Specifies the name of a Configuration Variable to use to persist the setting.")]
        [Category("Persistent Storage")]
        public string ReportHeaderName
        {
            get
            {
                return mReportHeaderName;
            }
            set
            {
                mReportHeaderName = value;
            }
        }

        /// <label>IsEmpty</label>
        public bool IsEmpty()
        {
            return (this.Text == null || this.Text == "");
        }

        public ReportHeader.ReportHeaderItem GetHeaderItem()
        {
            // The header item is produced only when there is both a value and a header name;
            // otherwise null means it is left out of the report.
            if (!IsEmpty() && (mReportHeaderName != null) && (mReportHeaderName != string.Empty))
            {
                return new ReportHeader.ReportHeaderItem(ReportHeaderName, this.Text);
            }
            return null;
        }

        /// <summary>
        /// Retrieve the current config variable value and reflect it in the associated control's UI
        /// </summary>
        public void SyncWithPersistedValue()
        {
            SyncWithPersistedValue(false);
        }

        /// <summary>
        /// Retrieve the current config variable value and reflect it in the associated control's UI
        /// </summary>
        /// <param name="initializing">
        /// True if the control is being initialized and hasn't been completely constructed. This should only be the
        /// case when called from PersistentControlsReload.Initialize.
        /// </param>
        public void SyncWithPersistedValue(bool initializing)
        {
            string strValue = Config.GetInstance().GetVariable(ConfigVar);

            // The first value read from the config store becomes the default that ClearSetting
            // restores; later syncs do not change it.
            if (mDefaultValue == null)
            {
                mDefaultValue = strValue;
            }

            // Assigning Text raises OnTextChanged, so syncing also writes the same value back to
            // the config store.
            this.Text = strValue;
            // If the value is meaningless, set to empty string
            if (IsEmpty())
            {
                this.Text = "";
            }
        }

        /// <summary>
        /// Retrieves the name of the Infiniium Configuration Repository variable used to persist this control's value across reboots.
        /// <p>This is similar to the Control.Name property.</p>
        /// </summary>
        [Description("Specifies the name of a Configuration Variable to use to persist the setting.")]
        [Category("Persistent Storage")]
        public String ConfigVar
        {
            get
            {
                return this.Name;
            }
        }
        #endregion

        #region Visual Studio .NET Generated Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
        }
        #endregion
    }
}
