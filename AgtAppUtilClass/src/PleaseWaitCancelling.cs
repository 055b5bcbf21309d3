/*
 * A fixed, always-on-top message box with no control box, so the user cannot close it; the code
 * that shows it must close it, and SetMessage changes the text meanwhile.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AgtAppUtilClass
{
    /// <summary>
    /// A small modeless "please wait" box shown while a long action runs.
    /// </summary>
    public class PleaseWaitCancelling : Form
    {
        private readonly Label mLabel = new Label();

        /// <summary>
        /// Uses the default "Please wait..." text.
        /// </summary>
        public PleaseWaitCancelling()
            : this("Please wait...")
        {
        }

        public PleaseWaitCancelling(string message)
        {
            Text = "Please Wait";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            ClientSize = new Size(320, 80);
            // The label fills the client area and centres the text both ways.
            mLabel.Dock = DockStyle.Fill;
            mLabel.TextAlign = ContentAlignment.MiddleCenter;
            mLabel.Text = message;
            Controls.Add(mLabel);
        }

        public void SetMessage(string message)
        {
            mLabel.Text = message;
        }
    }
}
