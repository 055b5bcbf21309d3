/*
 * Opens on the pulse generator's current channel-1 amplitude and the scope's FUNC4 peak-to-peak,
 * then lets + and - move the amplitude by the chosen step. Every change writes the same value to
 * both channels and takes a fresh scope acquisition before reading Vpp again, so after each change
 * the two labels show a matching pair. Both instrument sessions come from the caller; the form
 * only sends commands through them.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using AgtAppUtilClass;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Manual fine tuning of the pulse generator's amplitude after the squelch search: each click
    /// moves both channels (:SOUR:VOLT1/2:AMPL) by the chosen step, and the scope's FUNC4
    /// peak-to-peak is measured again, so the operator can settle on the smallest amplitude that
    /// keeps it at 350 mV or more.
    /// </summary>
    public class frmFineTunePulseGenAmpl : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblAmplitudeCaption;
        private System.Windows.Forms.Label lblAmplitude;
        private System.Windows.Forms.Label lblVppCaption;
        private System.Windows.Forms.Label lblVpp;
        private System.Windows.Forms.Label lblStepCaption;
        private System.Windows.Forms.ComboBox cboStep;
        private System.Windows.Forms.Button btnUp;
        private System.Windows.Forms.Button btnDown;
        private System.Windows.Forms.Button btnDone;
        private System.ComponentModel.Container components = null;

        private Sicl mScope;
        private Sicl mPulse;
        private float mAmplitude;

        public frmFineTunePulseGenAmpl(ref Sicl scope, ref Sicl pulse)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            mScope = scope;
            mPulse = pulse;
            // Index 1 is "5 mV", the default step.
            cboStep.SelectedIndex = 1;
            // The reply is stripped of trailing nul and newline characters before parsing. Only
            // channel 1 is read; the first click then sets channel 2 to the same value.
            mAmplitude = Convert.ToSingle(mPulse.Query(":SOUR:VOLT1:AMPL?").Trim('\0').Trim('\n'));
            mShow();
        }

        private void mSetAmplitude(float amplitude)
        {
            // Floor of 10 mV: from 12 mV a 5 mV step down gives 7 mV, which is raised to 10 mV.
            if (amplitude < 0.01f)
                amplitude = 0.01f;
            mAmplitude = amplitude;
            // Invariant culture keeps a decimal point in the value on any locale, e.g. 0.355
            // rather than 0,355.
            mPulse.Output(":SOUR:VOLT1:AMPL " + mAmplitude.ToString(CultureInfo.InvariantCulture));
            mPulse.Output(":SOUR:VOLT2:AMPL " + mAmplitude.ToString(CultureInfo.InvariantCulture));
            mShow();
        }

        private void mShow()
        {
            // :DIG takes an acquisition so the measurement reflects the amplitude just set; :RUN
            // restarts free-running acquisition afterwards.
            mScope.Output(":DIG");
            double vpp = mScope.QueryDouble(":MEAS:VPP? FUNC4");
            mScope.Output(":RUN");
            lblAmplitude.Text = (mAmplitude * 1000).ToString("0.0") + " mV";
            lblVpp.Text = (vpp * 1000).ToString("0.0") + " mV";
        }

        private float mStep()
        {
            // Strips the " mV" suffix and converts to volts: "5 mV" gives 5 / 1000 = 0.005.
            return Convert.ToSingle(cboStep.Text.Replace(" mV", ""), CultureInfo.InvariantCulture) / 1000f;
        }

        private void btnUp_Click(object sender, System.EventArgs e)
        {
            mSetAmplitude(mAmplitude + mStep());
        }

        private void btnDown_Click(object sender, System.EventArgs e)
        {
            mSetAmplitude(mAmplitude - mStep());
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
            this.lblAmplitudeCaption = new System.Windows.Forms.Label();
            this.lblAmplitude = new System.Windows.Forms.Label();
            this.lblVppCaption = new System.Windows.Forms.Label();
            this.lblVpp = new System.Windows.Forms.Label();
            this.lblStepCaption = new System.Windows.Forms.Label();
            this.cboStep = new System.Windows.Forms.ComboBox();
            this.btnUp = new System.Windows.Forms.Button();
            this.btnDown = new System.Windows.Forms.Button();
            this.btnDone = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // lblAmplitudeCaption
            //
            this.lblAmplitudeCaption.Location = new System.Drawing.Point(12, 14);
            this.lblAmplitudeCaption.Name = "lblAmplitudeCaption";
            this.lblAmplitudeCaption.Size = new System.Drawing.Size(170, 20);
            this.lblAmplitudeCaption.TabIndex = 0;
            this.lblAmplitudeCaption.Text = "Pulse generator amplitude:";
            //
            // lblAmplitude
            //
            this.lblAmplitude.Location = new System.Drawing.Point(190, 14);
            this.lblAmplitude.Name = "lblAmplitude";
            this.lblAmplitude.Size = new System.Drawing.Size(90, 20);
            this.lblAmplitude.TabIndex = 1;
            //
            // lblVppCaption
            //
            this.lblVppCaption.Location = new System.Drawing.Point(12, 40);
            this.lblVppCaption.Name = "lblVppCaption";
            this.lblVppCaption.Size = new System.Drawing.Size(170, 20);
            this.lblVppCaption.TabIndex = 2;
            this.lblVppCaption.Text = "Measured Vpp (FUNC4):";
            //
            // lblVpp
            //
            this.lblVpp.Location = new System.Drawing.Point(190, 40);
            this.lblVpp.Name = "lblVpp";
            this.lblVpp.Size = new System.Drawing.Size(90, 20);
            this.lblVpp.TabIndex = 3;
            //
            // lblStepCaption
            //
            this.lblStepCaption.Location = new System.Drawing.Point(12, 68);
            this.lblStepCaption.Name = "lblStepCaption";
            this.lblStepCaption.Size = new System.Drawing.Size(170, 20);
            this.lblStepCaption.TabIndex = 4;
            this.lblStepCaption.Text = "Step:";
            //
            // cboStep
            //
            this.cboStep.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboStep.Items.AddRange(new object[] {
            "1 mV",
            "5 mV",
            "10 mV"});
            this.cboStep.Location = new System.Drawing.Point(190, 66);
            this.cboStep.Name = "cboStep";
            this.cboStep.Size = new System.Drawing.Size(90, 21);
            this.cboStep.TabIndex = 5;
            //
            // btnUp
            //
            this.btnUp.Location = new System.Drawing.Point(12, 100);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(75, 24);
            this.btnUp.TabIndex = 6;
            this.btnUp.Text = "+";
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            //
            // btnDown
            //
            this.btnDown.Location = new System.Drawing.Point(93, 100);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(75, 24);
            this.btnDown.TabIndex = 7;
            this.btnDown.Text = "-";
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            //
            // btnDone
            //
            this.btnDone.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnDone.Location = new System.Drawing.Point(205, 100);
            this.btnDone.Name = "btnDone";
            this.btnDone.Size = new System.Drawing.Size(75, 24);
            this.btnDone.TabIndex = 8;
            this.btnDone.Text = "Done";
            //
            // frmFineTunePulseGenAmpl
            //
            this.AcceptButton = this.btnDone;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 136);
            this.Controls.Add(this.lblAmplitudeCaption);
            this.Controls.Add(this.lblAmplitude);
            this.Controls.Add(this.lblVppCaption);
            this.Controls.Add(this.lblVpp);
            this.Controls.Add(this.lblStepCaption);
            this.Controls.Add(this.cboStep);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnDone);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFineTunePulseGenAmpl";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Fine Tune Pulse Generator Amplitude";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
