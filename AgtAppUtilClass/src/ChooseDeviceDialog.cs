using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AgtAppUtilClass.Visa;

namespace AgtAppUtilClass
{
    /// <summary>
    /// Lets the user pick one of the instruments found on the I/O interfaces.
    /// </summary>
    public class ChooseDeviceDialog : Form
    {
        private readonly ListBox mList = new ListBox();
        private readonly Button mOk = new Button();

        public ChooseDeviceDialog()
        {
            Text = "Choose Device";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 220);
            mList.SetBounds(12, 12, 396, 160);
            mList.DoubleClick += delegate { if (mList.SelectedItem != null) DialogResult = DialogResult.OK; };
            mOk.Text = "OK";
            mOk.SetBounds(333, 184, 75, 25);
            mOk.DialogResult = DialogResult.OK;
            AcceptButton = mOk;
            Controls.Add(mList);
            Controls.Add(mOk);
        }

        /// <summary>The devices to choose from; the first is selected.</summary>
        public List<ExternalDeviceInfo> Devices
        {
            set
            {
                mList.Items.Clear();
                foreach (ExternalDeviceInfo info in value) mList.Items.Add(info);
                if (mList.Items.Count > 0) mList.SelectedIndex = 0;
            }
        }

        /// <summary>The device picked with OK; a dialog closed otherwise picks one with an empty address.</summary>
        public ExternalDeviceInfo SelectedDevice
        {
            get { return DialogResult == DialogResult.OK ? mList.SelectedItem as ExternalDeviceInfo : new ExternalDeviceInfo(string.Empty, string.Empty); }
        }
    }
}
