/*
 * Hooks a private TraceListener into the process-wide Trace.Listeners collection when the window
 * is built; every Write or WriteLine goes to mAppend, which moves it onto the UI thread and
 * appends it to a read-only text box. A user close only hides the form, so the listener stays
 * registered and text keeps collecting until the form is disposed.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Reporter
{
    /// <summary>
    /// The debug output window: shows what the program writes to System.Diagnostics.Trace and
    /// Debug while it is open.
    /// </summary>
    public class DebugOutput : Form
    {
        private readonly TextBox mText = new TextBox();
        private readonly TextBoxListener mListener;

        public DebugOutput()
        {
            Text = "Debug Output";
            ClientSize = new Size(640, 400);
            mText.Multiline = true;
            mText.ReadOnly = true;
            mText.ScrollBars = ScrollBars.Both;
            mText.WordWrap = false;
            mText.Dock = DockStyle.Fill;
            mText.Font = new Font(FontFamily.GenericMonospace, 9f);
            Controls.Add(mText);
            mListener = new TextBoxListener(this);
            Trace.Listeners.Add(mListener);
            FormClosing += delegate(object sender, FormClosingEventArgs e)
            {
                // Closing only hides the window, so it can be shown again with the text kept.
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Hide();
                }
            };
        }

        protected override void Dispose(bool disposing)
        {
            // Unregistering first stops trace writes from reaching a disposed form.
            Trace.Listeners.Remove(mListener);
            base.Dispose(disposing);
        }

        private void mAppend(string text)
        {
            if (IsDisposed) return;
            // Writes from other threads are queued onto the UI thread; before a handle exists the
            // text is appended directly.
            if (InvokeRequired && IsHandleCreated)
            {
                BeginInvoke(new Action<string>(mAppend), text);
                return;
            }
            // CRLF is first collapsed to LF so it is not doubled: "a\nb\r\n" becomes "a\r\nb\r\n",
            // the line breaks a multiline TextBox needs.
            mText.AppendText(text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine));
        }

        private class TextBoxListener : TraceListener
        {
            private readonly DebugOutput mOwner;

            public TextBoxListener(DebugOutput owner)
            {
                mOwner = owner;
            }

            public override void Write(string message)
            {
                mOwner.mAppend(message);
            }

            public override void WriteLine(string message)
            {
                mOwner.mAppend(message + "\n");
            }
        }
    }
}
