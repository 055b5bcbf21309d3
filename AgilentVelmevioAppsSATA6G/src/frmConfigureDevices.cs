/*
 * Lets the operator choose how the pulse generator is addressed, checks that it answers, and keeps
 * the choice in the current user's registry. The owner calls LoadSettings to fill the controls and
 * point the shared "pulsegen" device at the stored address; the radio buttons switch which text
 * box is live and clear any earlier test result. One RemoteConfigureDevices instance holds the
 * result of the last test, and OK either reuses it or runs a test, saving the settings only when
 * the instrument answered.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using AgtAppUtilClass;
using TestStepLib;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Pulse generator set-up: its address by LAN IP or by instrument (SICL) address, a
    /// connection test, and the choice kept in HKCU\SOFTWARE\Agilent\Infiniium Apps\SATA
    /// (AddressMode "IpAddress"/"SiclAddress", IpAddress, SiclAddress). PulseGenStatus is "true"
    /// when the dialog closes with a pulse generator that answered.
    /// </summary>
    public class frmConfigureDevices : System.Windows.Forms.Form
    {
        private const string mRegKey = @"SOFTWARE\Agilent\Infiniium Apps\SATA";

        private System.Windows.Forms.GroupBox grpPulseGen;
        private System.Windows.Forms.RadioButton rbIpAddress;
        private System.Windows.Forms.RadioButton rbSiclAddress;
        private System.Windows.Forms.TextBox txtIpAddress;
        private System.Windows.Forms.TextBox txtSiclAddress;
        private System.Windows.Forms.Button btnTestConnection;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Shared by the test button and OK, so a passed test is not repeated when OK is pressed.
        /// </summary>
        private RemoteConfigureDevices mConnection = new RemoteConfigureDevices();
        private string mPulseGenStatus = "false";

        public frmConfigureDevices()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// "true" or "false": whether a pulse generator is configured.
        /// </summary>
        public string PulseGenStatus
        {
            get { return mPulseGenStatus; }
            set { mPulseGenStatus = value; }
        }

        /// <summary>
        /// "true" after a connection test that the pulse generator answered.
        /// </summary>
        public string SucessFlag
        {
            get { return mConnection.SucessFlag; }
            set { mConnection.SucessFlag = value; }
        }

        /// <summary>
        /// Fills the dialog from the registry and points the "pulsegen" device at the address
        /// kept there.
        /// </summary>
        public void LoadSettings()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(mRegKey);
            // With no key yet, the controls keep their designer defaults: IP mode with both boxes
            // empty.
            if (key == null)
                return;
            string mode = Convert.ToString(key.GetValue("AddressMode", ""));
            txtIpAddress.Text = Convert.ToString(key.GetValue("IpAddress", ""));
            txtSiclAddress.Text = Convert.ToString(key.GetValue("SiclAddress", ""));
            key.Close();
            // Any mode other than "SiclAddress", including a missing value, selects IP mode. Each
            // change fires rbAddress_CheckedChanged, which also enables the matching text box.
            rbSiclAddress.Checked = mode == "SiclAddress";
            rbIpAddress.Checked = !rbSiclAddress.Checked;

            string address = mAddress();
            SiclDevice device = SiclDevices.GetDevice("pulsegen");
            // A blank address leaves the device's current address as it was.
            if (device != null && address.Length > 0)
                device.Address = address;
        }

        private string mAddress()
        {
            if (rbSiclAddress.Checked)
                return txtSiclAddress.Text.Trim();
            string ip = txtIpAddress.Text.Trim();
            // An IP entry is wrapped as TCPIP0::<ip>::inst0::INSTR; a blank IP gives "" rather
            // than an address with an empty host.
            return ip.Length > 0 ? RemoteConfigureDevices.IpToAddress(ip) : "";
        }

        private void mSaveSettings()
        {
            // CreateSubKey opens the key, or creates it on the first save. Both text fields are
            // stored whatever the mode, so switching modes later brings the other address back.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(mRegKey);
            key.SetValue("AddressMode", rbSiclAddress.Checked ? "SiclAddress" : "IpAddress");
            key.SetValue("IpAddress", txtIpAddress.Text.Trim());
            key.SetValue("SiclAddress", txtSiclAddress.Text.Trim());
            key.Close();
        }

        private void btnTestConnection_Click(object sender, System.EventArgs e)
        {
            // The query runs on the UI thread and blocks it, so the wait cursor is the only sign
            // of progress.
            Cursor = Cursors.WaitCursor;
            if (rbSiclAddress.Checked)
                mConnection.GetConnectionSicl(txtSiclAddress.Text.Trim());
            else
                mConnection.GetConnectionIP(txtIpAddress.Text.Trim());
            Cursor = Cursors.Default;
            // The connection call resets the flag to "false" before trying, so an empty address
            // and a failed query both show the failure text.
            lblStatus.Text = mConnection.SucessFlag == "true" ? "Pulse generator connected." : "No pulse generator answered at this address.";
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // Pressing OK without a passed test runs one now with the current entry.
            if (mConnection.SucessFlag != "true")
                btnTestConnection_Click(sender, e);
            if (mConnection.SucessFlag == "true")
            {
                mSaveSettings();
                mPulseGenStatus = "true";
            }
            else
            {
                mPulseGenStatus = "false";
            }
            // The dialog closes with OK even when nothing answered; callers must read
            // PulseGenStatus to know whether the pulse generator is usable.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void rbAddress_CheckedChanged(object sender, System.EventArgs e)
        {
            txtIpAddress.Enabled = rbIpAddress.Checked;
            txtSiclAddress.Enabled = rbSiclAddress.Checked;
            // Both radio buttons share this handler, so a switch runs it twice. Clearing the flag
            // keeps a test of the previous address from counting when OK is pressed.
            mConnection.SucessFlag = "false";
            lblStatus.Text = "";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpPulseGen = new System.Windows.Forms.GroupBox();
            this.rbIpAddress = new System.Windows.Forms.RadioButton();
            this.rbSiclAddress = new System.Windows.Forms.RadioButton();
            this.txtIpAddress = new System.Windows.Forms.TextBox();
            this.txtSiclAddress = new System.Windows.Forms.TextBox();
            this.btnTestConnection = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpPulseGen.SuspendLayout();
            this.SuspendLayout();
            //
            // grpPulseGen
            //
            this.grpPulseGen.Controls.Add(this.rbIpAddress);
            this.grpPulseGen.Controls.Add(this.txtIpAddress);
            this.grpPulseGen.Controls.Add(this.rbSiclAddress);
            this.grpPulseGen.Controls.Add(this.txtSiclAddress);
            this.grpPulseGen.Controls.Add(this.btnTestConnection);
            this.grpPulseGen.Controls.Add(this.lblStatus);
            this.grpPulseGen.Location = new System.Drawing.Point(12, 12);
            this.grpPulseGen.Name = "grpPulseGen";
            this.grpPulseGen.Size = new System.Drawing.Size(360, 150);
            this.grpPulseGen.TabIndex = 0;
            this.grpPulseGen.TabStop = false;
            this.grpPulseGen.Text = "Pulse Generator (81134A) Address";
            //
            // rbIpAddress
            //
            this.rbIpAddress.Checked = true;
            this.rbIpAddress.Location = new System.Drawing.Point(12, 24);
            this.rbIpAddress.Name = "rbIpAddress";
            this.rbIpAddress.Size = new System.Drawing.Size(110, 20);
            this.rbIpAddress.TabIndex = 0;
            this.rbIpAddress.TabStop = true;
            this.rbIpAddress.Text = "IP Address";
            this.rbIpAddress.CheckedChanged += new System.EventHandler(this.rbAddress_CheckedChanged);
            //
            // txtIpAddress
            //
            this.txtIpAddress.Location = new System.Drawing.Point(128, 24);
            this.txtIpAddress.Name = "txtIpAddress";
            this.txtIpAddress.Size = new System.Drawing.Size(220, 20);
            this.txtIpAddress.TabIndex = 1;
            //
            // rbSiclAddress
            //
            this.rbSiclAddress.Location = new System.Drawing.Point(12, 54);
            this.rbSiclAddress.Name = "rbSiclAddress";
            this.rbSiclAddress.Size = new System.Drawing.Size(110, 20);
            this.rbSiclAddress.TabIndex = 2;
            this.rbSiclAddress.Text = "SICL Address";
            this.rbSiclAddress.CheckedChanged += new System.EventHandler(this.rbAddress_CheckedChanged);
            //
            // txtSiclAddress
            //
            this.txtSiclAddress.Enabled = false;
            this.txtSiclAddress.Location = new System.Drawing.Point(128, 54);
            this.txtSiclAddress.Name = "txtSiclAddress";
            this.txtSiclAddress.Size = new System.Drawing.Size(220, 20);
            this.txtSiclAddress.TabIndex = 3;
            //
            // btnTestConnection
            //
            this.btnTestConnection.Location = new System.Drawing.Point(12, 86);
            this.btnTestConnection.Name = "btnTestConnection";
            this.btnTestConnection.Size = new System.Drawing.Size(120, 24);
            this.btnTestConnection.TabIndex = 4;
            this.btnTestConnection.Text = "Test Connection";
            this.btnTestConnection.Click += new System.EventHandler(this.btnTestConnection_Click);
            //
            // lblStatus
            //
            this.lblStatus.Location = new System.Drawing.Point(12, 118);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(336, 20);
            this.lblStatus.TabIndex = 5;
            //
            // btnOK
            //
            this.btnOK.Location = new System.Drawing.Point(216, 172);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 24);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // btnCancel
            //
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(297, 172);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 24);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            //
            // frmConfigureDevices
            //
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 208);
            this.Controls.Add(this.grpPulseGen);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConfigureDevices";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configure Devices";
            this.grpPulseGen.ResumeLayout(false);
            this.grpPulseGen.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
