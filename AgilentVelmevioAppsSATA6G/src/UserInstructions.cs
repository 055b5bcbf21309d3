/*
 * Displays a local HTML page in a docked web browser above a button strip; the OK button carries
 * DialogResult.OK and is also the accept button, so Enter or a click ends a modal showing.
 */
using System;
using System.Windows.Forms;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Shows an HTML instructions file (e.g. a connection diagram) until the operator presses OK.
    /// </summary>
    public class UserInstructions : System.Windows.Forms.Form
    {
        private System.Windows.Forms.WebBrowser webInstructions;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Button btnOK;
        private System.ComponentModel.Container components = null;

        public UserInstructions(string htmlFile)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // With a null or empty path the browser stays blank; otherwise the path is resolved
            // against the current directory, because a Uri needs an absolute path to form a file
            // URI.
            if (!string.IsNullOrEmpty(htmlFile))
                webInstructions.Navigate(new Uri(System.IO.Path.GetFullPath(htmlFile)));
        }

        /// <summary>
        /// The window title.
        /// </summary>
        public string SetTitle
        {
            // Write-only; it replaces the default title "Test Instructions" set in
            // InitializeComponent.
            set { Text = value; }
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
            this.webInstructions = new System.Windows.Forms.WebBrowser();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnOK = new System.Windows.Forms.Button();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            //
            // webInstructions
            //
            this.webInstructions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webInstructions.Location = new System.Drawing.Point(0, 0);
            this.webInstructions.Name = "webInstructions";
            this.webInstructions.Size = new System.Drawing.Size(640, 440);
            this.webInstructions.TabIndex = 0;
            //
            // pnlButtons
            //
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 440);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(640, 40);
            this.pnlButtons.TabIndex = 1;
            //
            // btnOK
            //
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(553, 8);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 24);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            //
            // UserInstructions
            //
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.Controls.Add(this.webInstructions);
            this.Controls.Add(this.pnlButtons);
            this.Name = "UserInstructions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Test Instructions";
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
