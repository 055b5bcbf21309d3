/*
 * Edits the run's e-mail recipient, sender and SMTP server, prefilled from the run manager's
 * current e-mail set-up when it has one. OK builds a new EmailInfo from the trimmed fields and
 * keeps it in Info only if its validation passes. Otherwise the error is shown and the dialog
 * stays open.
 */
using System;
using System.Windows.Forms;
using Agilent.Velmevio.AppFW.Remote;
using AgtAppUtilClass;
using TestStepLib.Objects;

namespace ZenriVio.Forms
{
	/// <summary>
	/// The e-mail sent at the end of a run: recipient, sender and SMTP server, starting from the
	/// run manager's current set-up. OK is taken only when the three are valid.
	/// </summary>
	public class EmailDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTo;
		private System.Windows.Forms.TextBox txtTo;
		private System.Windows.Forms.Label lblFrom;
		private System.Windows.Forms.TextBox txtFrom;
		private System.Windows.Forms.Label lblServer;
		private System.Windows.Forms.TextBox txtServer;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Stays a new, empty EmailInfo until OK succeeds, so a cancelled dialog leaves Info empty
		/// rather than holding the run manager's values.
		/// </summary>
		private EmailInfo mInfo = new EmailInfo();

		public EmailDialog(Form owner)
		{
			InitializeComponent();
			EmailInfo current = RunMgr.I.Email;
			if (current != null)
			{
				txtTo.Text = current.To;
				txtFrom.Text = current.From;
				txtServer.Text = current.Server;
			}
		}

		public EmailInfo Info
		{
			get { return mInfo; }
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			EmailInfo info = new EmailInfo();
			info.To = txtTo.Text.Trim();
			info.From = txtFrom.Text.Trim();
			info.Server = txtServer.Text.Trim();
			try
			{
				// Validate reports a bad field by throwing; its message is shown and the return
				// keeps the dialog open with the user's text.
				info.Validate();
			}
			catch (Exception ex)
			{
				UserMsg.Tell(ex.Message, UserMsg.EMsgType.Error);
				return;
			}
			mInfo = info;
			DialogResult = DialogResult.OK;
			Close();
		}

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
		private void InitializeComponent()
		{
			this.lblTo = new System.Windows.Forms.Label();
			this.txtTo = new System.Windows.Forms.TextBox();
			this.lblFrom = new System.Windows.Forms.Label();
			this.txtFrom = new System.Windows.Forms.TextBox();
			this.lblServer = new System.Windows.Forms.Label();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblTo
			// 
			this.lblTo.Location = new System.Drawing.Point(12, 12);
			this.lblTo.Name = "lblTo";
			this.lblTo.Size = new System.Drawing.Size(90, 20);
			this.lblTo.Text = "To:";
			// 
			// txtTo
			// 
			this.txtTo.Location = new System.Drawing.Point(108, 10);
			this.txtTo.Name = "txtTo";
			this.txtTo.Size = new System.Drawing.Size(264, 20);
			this.txtTo.TabIndex = 0;
			// 
			// lblFrom
			// 
			this.lblFrom.Location = new System.Drawing.Point(12, 40);
			this.lblFrom.Name = "lblFrom";
			this.lblFrom.Size = new System.Drawing.Size(90, 20);
			this.lblFrom.Text = "From:";
			// 
			// txtFrom
			// 
			this.txtFrom.Location = new System.Drawing.Point(108, 38);
			this.txtFrom.Name = "txtFrom";
			this.txtFrom.Size = new System.Drawing.Size(264, 20);
			this.txtFrom.TabIndex = 1;
			// 
			// lblServer
			// 
			this.lblServer.Location = new System.Drawing.Point(12, 68);
			this.lblServer.Name = "lblServer";
			this.lblServer.Size = new System.Drawing.Size(90, 20);
			this.lblServer.Text = "SMTP server:";
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(108, 66);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(264, 20);
			this.txtServer.TabIndex = 2;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(216, 100);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(297, 100);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// EmailDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 135);
			this.Controls.Add(this.lblTo);
			this.Controls.Add(this.txtTo);
			this.Controls.Add(this.lblFrom);
			this.Controls.Add(this.txtFrom);
			this.Controls.Add(this.lblServer);
			this.Controls.Add(this.txtServer);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EmailDialog";
			this.ShowInTaskbar = false;
			this.Text = "Run E-mail";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
