/*
 * Shows a dialog that asks the operator to change a physical connection, loads the matching HTML
 * instructions into an embedded browser and, when the host profile enables it, watches the scope's
 * trigger state on a worker thread. The constructor wires the report and the test's cancel event.
 * Load shows a wait dialog, fills in the instructions through mUpdateConnectivity, then either
 * starts DoAsyncResetAndView or enables the buttons directly. The worker reads KeepCheckingTrig
 * and mDisableRemote, which UI-thread handlers write. Each exit button sets a DialogResult, stops
 * the trigger loop through mJoinResetThread and closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Agilent.Velmevio.AppFW.Remote;
using Agilent.Velmevio.AppFW.Remote.ContextHelp;

using TestStepLib;
using TestStepLib.Steps;

using AgtAppUtilClass;

namespace ZenriVio
{
	/// <summary>
	/// Summary description for CheckConnection.
	/// </summary>
	public class CheckConnection : System.Windows.Forms.Form
	{
		/// <summary>
		/// Load shows this wait dialog and disposes it. Every disposal sets the field to null, so
		/// the later null checks in Load, Closed and Disposed skip it.
		/// </summary>
		private PleaseWaitCancelling				mPleaseWait = new PleaseWaitCancelling("Loading Connection Information");
        /// <summary>
        /// Holds the trigger-polling worker while it runs. mJoinResetThread sets it back to null,
        /// and that makes later calls to mJoinResetThread do nothing.
        /// </summary>
        private System.Threading.Thread                 mAsyncResetViewThread;
        /// <summary>
        /// mUpdateConnectivity reads this with no null check on both its success and failure paths,
        /// so the caller sets it through ConnectionDef before the form loads.
        /// </summary>
        private ConnectionDefinition				mConnection;
		private Evaluator							mEvaluator;
		private Size								mExpandedSize;
		private bool								mCollapsed = false;
		private Test								mTest;
		/// <summary>
		/// Deactivate and Activated write this on the UI thread, and the trigger loop reads it on
		/// the worker without a lock.
		/// </summary>
		private bool								mDisableRemote = false;
		private Floaticon							mFloaticon;
		private ToolTip						        mToolTip = new ToolTip();
//
//		Constructor
//
		public CheckConnection(Evaluator Eval, Test t)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mTest = t;
			mEvaluator = Eval;
			// The report drives the mWebConnect browser control. It starts with no page until
			// mUpdateConnectivity supplies a file.
			mWebReport = new WebReport(mWebConnect, mEvaluator);
			mWebReport.SetReport(null);
			if (t != null)
			{
				// A test cancellation ends the dialog with DialogResult.Cancel.
				// CheckConnection_Closed removes this handler again.
				t.Cancelled +=new TestStep.CancelTestHandler(Test_Cancelled);
			}
            // The delegate is built once so both Load and the worker can pass the same instance to
            // Invoke.
            mUpdate = new VoidDelegate(mInUIUpdate);
			mAddToolTips();
        }

		public void Test_Cancelled(object sender, TestStep.CancelTestEventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		public ConnectionDefinition	ConnectionDef
		{
			get{return mConnection;}
			set{mConnection = value;}
		}

		private void CheckConnection_Disposed(object sender, System.EventArgs e)
		{
			if (mPleaseWait != null)
			{
				mPleaseWait.Dispose();
				mPleaseWait = null;
			}
		}

		/// <summary>
		/// SetConfigVariables runs first so that SubstituteVars sees current values when it turns
		/// HtmlInstructions into a file name under ConnectivityHelpDir. Any exception falls back to
		/// pointing the operator at the manual, with no report loaded.
		/// </summary>
		private void mUpdateConnectivity()
		{
			Settings s = Settings.GetInstance();

			try
			{
				mConnection.SetConfigVariables();
				string ForObject = mEvaluator.SubstituteVars(mConnection.HtmlInstructions);
				labelTop.Text = "A change in the physical connection or setup is required.  Please follow the instructions below to setup for (" + mConnection.LongUserName + "):";
				mWebReport.SetReport(Utils.GetFile(s.ConnectivityHelpDir, ForObject));
				chkCompletedInstructions.Text = "I have completed these instructions";
				// The label grows to fit the connection name, and the top panel follows its
				// height.
				Utils.AutoHeightLabel(labelTop);
				panelTopControls.Height = labelTop.Height;
			}
			catch(Exception)
			{
				labelTop.Text = "A change in the physical connection or setup is required.  Please follow the instructions in the user manual to setup for (" + mConnection.LongUserName + "):";
				chkCompletedInstructions.Text = "I have completed these instructions";
				mWebReport.SetReport(null);
			}
			// btnNext sets mCheckChanging while it re-runs this method, so confirming refreshes
			// the settings without reloading the page or beeping again.
			if (!mCheckChanging)
			{
				mWebReport.NavigateToReport();
            
				Utils.AttentionBeep();
			}
		}

		/// <summary>
		/// The scope reset runs on a new thread while this method waits for it. When this is called
		/// on the UI thread, the cursor changes that the worker queues with BeginInvoke only run
		/// after this method returns and messages are pumped again.
		/// </summary>
		public void AsyncRunCmdFile(string filename)
		{
			Cursor = Cursors.WaitCursor;
            System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(this.AsyncResetScope));
            t.Start();
            // The calling thread is blocked until the reset finishes.
            t.Join();
			Cursor = Cursors.Default;
		}
		public void AsyncResetScope()
		{
			VoidDelegate WaitOnUI = delegate(){Cursor = Cursors.WaitCursor;};
			VoidDelegate ClearWaitOnUI = delegate(){Cursor = Cursors.Default;};
			// The cursor changes are queued to the UI thread with BeginInvoke, because this method
			// also runs on worker threads.
			this.BeginInvoke(WaitOnUI);
			try
			{
                // Exceptions from getting or resetting the scope are swallowed, so the cursor is
                // still restored afterwards.
                Sicl Scope = IOManager.I.Scope;
				Utils.DoScopeLightweightDefault(Scope);
			}
			catch(Exception){}
            this.BeginInvoke(ClearWaitOnUI);
		}

		public void ResetScope()
		{
			// This runs synchronously on the caller's thread. From DoAsyncResetAndView, that is
			// the worker.
			AsyncResetScope();
		}

		private void CheckConnection_Load(object sender, EventArgs e)
		{
			try
			{
				this.TopMost = true;
				// Ensure that this window is also on top when we have our webbrowser up.
				mFloaticon = new Floaticon(this);

				Cursor = Cursors.WaitCursor;
				// The trigger label is shown only when the host profile enables trigger checking,
				// the same flag that decides below whether the worker starts.
				lblTrig.Visible = Utils.HostHardwareProfile.CheckConnectionTriggers;
				if (mPleaseWait != null)
				{
					mPleaseWait.Show();
					mPleaseWait.Update();
				}
				// Pumping messages here lets the wait dialog paint before the blocking work that
				// follows.
				Application.DoEvents();
				// The pumped messages may have delivered a cancel, so it is checked again before
				// any scope work starts.
				if ((mTest != null) && mTest.IsCancelled())
				{
					mJoinResetThread();
					Close();
				}
				else
				{
					// The expanded size must be captured before UpdateCollapsed changes the
					// layout.
					mExpandedSize = this.ClientSize;
					UpdateCollapsed();
					Cursor = Cursors.WaitCursor;
					// The window is raised both before and after loading the report, so it comes
					// to the front again after the browser has loaded.
					Utils.RaiseWindow(this.Handle);
					this.Update();
					System.Windows.Forms.Application.DoEvents();
					mUpdateConnectivity();
					this.Update();

					if (Utils.HostHardwareProfile.CheckConnectionTriggers)
					{
						// This returns at once. The buttons stay disabled until the worker calls
						// mUpdate after its reset and waveform view.
						AsyncResetAndView();
					}
					else
					{
						// Without trigger checking no worker runs, so the buttons are enabled at
						// once. Invoke from the UI thread runs the delegate directly.
						this.Invoke(mUpdate);
					}
					Cursor = Cursors.Default;
					this.Update();

					if (mPleaseWait != null)
					{
						mPleaseWait.Hide();
						mPleaseWait.Dispose();
						mPleaseWait = null;
					}
					Utils.RaiseWindow(this.Handle);
				}
			}
			finally
			{
				// The wait dialog is disposed on every path, including the early close after a
				// cancel and any exception.
				if (mPleaseWait != null)
				{
					mPleaseWait.Dispose();
					mPleaseWait = null;
				}
				Cursor = Cursors.Default;
			}
			this.Update();
		}

		/// <summary>
		/// All four buttons share one remote hint, built for the "ConnectionPromptAction" type with
		/// the "action" property, and differ only in their help text.
		/// </summary>
		private void mAddToolTips()
		{
			// Add the tool tips for context help
			ContextHelpMgr.I.RegisterControlToolTip(this, out mToolTip);

			RemoteHint h = RemoteHintFactory.MakeSimpleSingleProperty(ContextHelpMgr.I.RemoteAteType, "ConnectionPromptAction", "action");
			ContextHelpMgr.I.SetControlContextHelp(this, this.btnCancel, "Cancel the run.", h);
			ContextHelpMgr.I.SetControlContextHelp(this, this.btnIgnore, "Ignore the prompt...I am intentionally not using this connection.", h);
			ContextHelpMgr.I.SetControlContextHelp(this, this.btnNext, "I have completed the indicated actions.", h);
			ContextHelpMgr.I.SetControlContextHelp(this, this.btnFinish, "I have completed the indicated actions; skip any further instructions.", h);
		}

		/// <summary>
		/// This is the target of mUpdate and runs on the UI thread. Next is left to the checkbox
		/// handler.
		/// </summary>
		private void mInUIUpdate()
		{
			this.Update();
			mEnableButtons();
		}

		private void mEnableButtons()
		{
			btnCancel.Enabled = true;
			btnIgnore.Enabled = true;
			chkCompletedInstructions.Enabled = true;
		}

		/// <summary>
		/// This is the worker body. It runs the scope reset, then the waveform view, then enables
		/// the buttons, then polls the trigger state until told to stop.
		/// </summary>
		private void DoAsyncResetAndView()
		{
			this.ResetScope();
			ConnectionDefinition.ViewWaveform(mConnection, mEvaluator);
			System.Threading.Thread.Sleep(500);
			// The action buttons start disabled in the designer. They are enabled only through
			// mUpdate, so here that happens after the reset, the waveform view and a 500 ms pause.
			try
			{
				// Invoke blocks the worker until the UI thread has run mUpdate. If the form is
				// already gone, Invoke throws, and the worker returns without ever polling.
				this.Invoke(mUpdate);
			}
			catch(Exception)
			{
				return;
			}

			try
			{
                // The loop ends when KeepCheckingTrig turns false or when any query throws. After
                // that the trigger label keeps its last value.
                Sicl Scope = IOManager.I.GetConnection();

				while (KeepCheckingTrig == true)
				{
                    // While the dialog is inactive, the scope is not queried. The loop only shows
                    // a waiting label and polls the flag every 100 ms.
                    if (mDisableRemote)
                    {
						mSetLblTrig("TRIG: (Waiting...)", SystemColors.Control);
                        System.Threading.Thread.Sleep(100);
                    }
                    else
                    {
                        // Two flags give the stability: triggering without auto-trigger is STABLE,
                        // both set is UNSTABLE, auto-trigger alone is NO_TRIGS, and neither is
                        // UNKNOWN.
                        bool Triggering = Scope.QueryBool(":TER?");
                        bool AutoTriggered = Scope.QueryBool(":ATER?");

                        // NO_TRIGS is the starting value, so it stays for the case of auto-trigger
                        // set without triggering. For example, Triggering true and AutoTriggered
                        // false gives STABLE, which shows a lime-green label.
                        TrigStability stability = TrigStability.NO_TRIGS;
                        if (Triggering == true)
                        {
                            if (AutoTriggered == true)
                                stability = TrigStability.UNSTABLE;
                            else
                                stability = TrigStability.STABLE;
                        }
                        else if (AutoTriggered == false)
                        {
                            stability = TrigStability.UNKNOWN;
                        }

                        switch (stability)
                        {
                            case TrigStability.NO_TRIGS:
								mSetLblTrig("TRIG: (AUTOTRIGS ONLY)", Color.Orange);
                                break;
                            case TrigStability.UNSTABLE:
								mSetLblTrig("TRIG: (UNSTABLE)", Color.Yellow);
                                break;
                            case TrigStability.STABLE:
								mSetLblTrig("TRIG: (STABLE)", Color.LimeGreen);
                                break;
                            case TrigStability.UNKNOWN:
                            default:
								mSetLblTrig("TRIG: (Checking...)", SystemColors.Control);
                                break;
                        }

                        // Each pass makes two queries and then waits 300 ms, so the label
                        // refreshes about three times a second plus the query time.
                        System.Threading.Thread.Sleep(300);
                    }
				}
            }
			catch(Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}

		delegate void VoidStringColor(string s, Color c);
		/// <summary>
		/// Both the worker and the UI thread can call this. InvokeRequired decides whether the call
		/// must be marshalled.
		/// </summary>
		private void mSetLblTrig(string label, Color backColor)
		{
			// The trigger loop calls this from its worker thread, so the update is marshalled to
			// the UI thread.
			if (this.InvokeRequired == true)
			{
				// Invoke is synchronous, so the worker waits until the label has changed before it
				// sleeps.
				this.Invoke(new VoidStringColor(mInUiSetLblTrig), label, backColor);
                return;
			}
			mInUiSetLblTrig(label, backColor);
		}

		private void mInUiSetLblTrig(string label, Color backColor)
		{
			lblTrig.Text = label;
			lblTrig.BackColor = backColor;
		}

		/// <summary>
		/// The switch maps these values to the label text and colour. UNKNOWN shares its branch
		/// with default.
		/// </summary>
		private enum TrigStability
		{
			UNKNOWN,
			NO_TRIGS,
			UNSTABLE,
			STABLE,
		}

		private void AsyncResetAndView()
		{
			// A new Thread is a foreground thread by default. It lives until the trigger loop
			// exits.
			mAsyncResetViewThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.DoAsyncResetAndView));
			mAsyncResetViewThread.Start();
		}

		/// <summary>
		/// Only mJoinResetThread writes this, and it sets it to false. Nothing sets it back to
		/// true, so once the loop stops it does not restart for this form instance.
		/// </summary>
		private bool KeepCheckingTrig = true;
		// Exposed UI deleagte for common threads use.
		public delegate void VoidDelegate();
		/// <summary>
		/// This runs mInUIUpdate. Load calls it on the UI thread, and DoAsyncResetAndView calls it
		/// from the worker.
		/// </summary>
		private VoidDelegate mUpdate;

		/// <summary>
		/// The panel colour mirrors the tick: green when checked, orange when not.
		/// </summary>
		private void chkCompletedInstructions_CheckedChanged(object sender, System.EventArgs e)
		{
			
			if (this.chkCompletedInstructions.Checked)
			{
				this.panelCompletedInstructions.BackColor = Color.LimeGreen;
			}
			else
			{
				this.panelCompletedInstructions.BackColor = Color.Orange;
			}

			// Next stays disabled until the operator ticks the checkbox.
			this.btnNext.Enabled = this.chkCompletedInstructions.Checked;
		}

		/// <summary>
		/// The buttons and the Closed handler all call this, so one exit can reach it twice. The
		/// second call finds the field null and returns.
		/// </summary>
		private void mJoinResetThread()
		{
			if (mAsyncResetViewThread != null)
			{
				AppDebug.Trace("Joining Reset Thread");
				// This stops the trigger loop by clearing its flag rather than joining the thread.
				KeepCheckingTrig = false;
				// The 350 ms wait is longer than the loop's 300 ms pause, which gives the worker a
				// chance to see the cleared flag before the dialog closes.
				System.Threading.Thread.Sleep(350);
				Cursor = Cursors.WaitCursor;
				Cursor = Cursors.Default;
				mAsyncResetViewThread = null;
			}
		}

		/// <summary>
		/// Cancel is enabled only through mUpdate, so the operator cannot press it before the
		/// buttons are enabled.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			TestStepLib.Settings s = TestStepLib.Settings.GetInstance();
			// After a cancel, the current connection is recorded as "UNKNOWN".
			s.CurrentConnnection = "UNKNOWN";
			this.DialogResult = DialogResult.Cancel;
			mJoinResetThread();
			Close();
		}

		private bool mCheckChanging;
		/// <summary>
		/// The new connection is recorded before mUpdateConnectivity runs again, which refreshes
		/// the labels under the mCheckChanging guard. The dialog then closes with OK.
		/// </summary>
		private void btnNext_Click(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			mCheckChanging = true;
			TestStepLib.Settings s = TestStepLib.Settings.GetInstance();
			// Next records the confirmed connection's Tag as current. With no connection set, it
			// records "UNKNOWN".
			if (mConnection != null)
				s.CurrentConnnection = mConnection.Tag;
			else
				s.CurrentConnnection = "UNKNOWN";

			mUpdateConnectivity();
			mCheckChanging = false;
			this.Cursor = Cursors.Default;
			this.DialogResult = DialogResult.OK;
			mJoinResetThread();
			Close();
		}

		/// <summary>
		/// Ignore leaves CurrentConnnection unchanged, unlike Cancel and Next.
		/// </summary>
		private void btnIgnore_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Ignore;
			mJoinResetThread();
			Close();
		}

		private void UpdateCollapsed()
		{
		}

		/// <summary>
		/// The designer keeps this button hidden, so the toggle is not reachable from the visible
		/// layout.
		/// </summary>
		private void btnExpandCollapse_Click(object sender, System.EventArgs e)
		{
			mCollapsed = !mCollapsed;
			UpdateCollapsed();
		}

		/// <summary>
		/// This is created in the constructor around mWebConnect and is set to null or to the
		/// loaded help file by mUpdateConnectivity.
		/// </summary>
		WebReport mWebReport;
		private System.Windows.Forms.WebBrowser mWebConnect;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Button btnFinish;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox chkCompletedInstructions;
		private System.Windows.Forms.Button btnIgnore;
		private System.Windows.Forms.Button btnExpandCollapse;
		private System.Windows.Forms.ImageList images;
		private System.Windows.Forms.Panel panelBottomButtons;
		private System.Windows.Forms.Label labelTop;
		private System.Windows.Forms.Panel panelCompleted;
		private System.Windows.Forms.Label lblTrigStability;
		private System.Windows.Forms.Label lblTrig;
		private System.Windows.Forms.Button btnShowScope;
		private System.Windows.Forms.Panel panelTopControls;
		private System.Windows.Forms.Panel panelCompletedInstructions;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container owns only the image list here. The wait dialog is disposed
			// separately in CheckConnection_Disposed.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckConnection));
			this.mWebConnect = new System.Windows.Forms.WebBrowser();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.btnFinish = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.panelBottomButtons = new System.Windows.Forms.Panel();
			this.btnIgnore = new System.Windows.Forms.Button();
			this.labelTop = new System.Windows.Forms.Label();
			this.chkCompletedInstructions = new System.Windows.Forms.CheckBox();
			this.panelCompleted = new System.Windows.Forms.Panel();
			this.panelCompletedInstructions = new System.Windows.Forms.Panel();
			this.lblTrig = new System.Windows.Forms.Label();
			this.btnExpandCollapse = new System.Windows.Forms.Button();
			this.images = new System.Windows.Forms.ImageList(this.components);
			this.lblTrigStability = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.btnShowScope = new System.Windows.Forms.Button();
			this.panelTopControls = new System.Windows.Forms.Panel();
			this.panelBottomButtons.SuspendLayout();
			this.panelCompleted.SuspendLayout();
			this.panelCompletedInstructions.SuspendLayout();
			this.panelTopControls.SuspendLayout();
			this.SuspendLayout();
			// 
			// mWebConnect
			// 
			this.mWebConnect.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mWebConnect.Location = new System.Drawing.Point(0, 32);
			this.mWebConnect.Name = "mWebConnect";
			this.mWebConnect.Size = new System.Drawing.Size(632, 343);
			this.mWebConnect.TabIndex = 2;
			// 
			// btnCancel
			// 
			this.btnCancel.Enabled = false;
			this.btnCancel.Location = new System.Drawing.Point(5, 9);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(90, 27);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnNext
			// 
			this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnNext.Enabled = false;
			this.btnNext.Location = new System.Drawing.Point(197, 9);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(90, 27);
			this.btnNext.TabIndex = 4;
			this.btnNext.Text = "Next  >";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnFinish
			// 
			this.btnFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnFinish.Enabled = false;
			this.btnFinish.Location = new System.Drawing.Point(293, 9);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Size = new System.Drawing.Size(90, 27);
			this.btnFinish.TabIndex = 5;
			this.btnFinish.Text = "Finish";
			// 
			// groupBox1
			// 
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(632, 5);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			// 
			// panelBottomButtons
			// 
			this.panelBottomButtons.Controls.Add(this.btnIgnore);
			this.panelBottomButtons.Controls.Add(this.groupBox1);
			this.panelBottomButtons.Controls.Add(this.btnCancel);
			this.panelBottomButtons.Controls.Add(this.btnNext);
			this.panelBottomButtons.Controls.Add(this.btnFinish);
			this.panelBottomButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelBottomButtons.Location = new System.Drawing.Point(0, 412);
			this.panelBottomButtons.Name = "panelBottomButtons";
			this.panelBottomButtons.Size = new System.Drawing.Size(632, 41);
			this.panelBottomButtons.TabIndex = 7;
			// 
			// btnIgnore
			// 
			this.btnIgnore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnIgnore.Enabled = false;
			this.btnIgnore.Location = new System.Drawing.Point(101, 9);
			this.btnIgnore.Name = "btnIgnore";
			this.btnIgnore.Size = new System.Drawing.Size(90, 27);
			this.btnIgnore.TabIndex = 7;
			this.btnIgnore.Text = "Ignore";
			this.btnIgnore.Click += new System.EventHandler(this.btnIgnore_Click);
			// 
			// labelTop
			// 
			this.labelTop.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelTop.Location = new System.Drawing.Point(0, 0);
			this.labelTop.Name = "labelTop";
			this.labelTop.Size = new System.Drawing.Size(579, 32);
			this.labelTop.TabIndex = 8;
			this.labelTop.Text = "A change in the physical connection or setup is required.  Please follow the instructions below:";
			// 
			// chkCompletedInstructions
			// 
			this.chkCompletedInstructions.Cursor = System.Windows.Forms.Cursors.Hand;
			this.chkCompletedInstructions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chkCompletedInstructions.Enabled = false;
			this.chkCompletedInstructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.chkCompletedInstructions.Location = new System.Drawing.Point(8, 0);
			this.chkCompletedInstructions.Name = "chkCompletedInstructions";
			this.chkCompletedInstructions.Size = new System.Drawing.Size(207, 22);
			this.chkCompletedInstructions.TabIndex = 9;
			this.chkCompletedInstructions.Text = "I have completed these instructions";
			this.chkCompletedInstructions.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.chkCompletedInstructions.MouseLeave += new System.EventHandler(this.chkCompletedInstructions_MouseLeave);
			this.chkCompletedInstructions.MouseEnter += new System.EventHandler(this.chkCompletedInstructions_MouseEnter);
			this.chkCompletedInstructions.CheckedChanged += new System.EventHandler(this.chkCompletedInstructions_CheckedChanged);
			// 
			// panelCompleted
			// 
			this.panelCompleted.Controls.Add(this.panelCompletedInstructions);
			this.panelCompleted.Controls.Add(this.lblTrig);
			this.panelCompleted.Controls.Add(this.btnExpandCollapse);
			this.panelCompleted.Controls.Add(this.lblTrigStability);
			this.panelCompleted.Controls.Add(this.label1);
			this.panelCompleted.Controls.Add(this.button1);
			this.panelCompleted.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelCompleted.Location = new System.Drawing.Point(0, 375);
			this.panelCompleted.Name = "panelCompleted";
			this.panelCompleted.Size = new System.Drawing.Size(632, 37);
			this.panelCompleted.TabIndex = 10;
			this.panelCompleted.Paint += new System.Windows.Forms.PaintEventHandler(this.panelCompleted_Paint);
			// 
			// panelCompletedInstructions
			// 
			this.panelCompletedInstructions.BackColor = System.Drawing.Color.Orange;
			this.panelCompletedInstructions.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelCompletedInstructions.Controls.Add(this.chkCompletedInstructions);
			this.panelCompletedInstructions.Location = new System.Drawing.Point(197, 6);
			this.panelCompletedInstructions.Name = "panelCompletedInstructions";
			this.panelCompletedInstructions.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
			this.panelCompletedInstructions.Size = new System.Drawing.Size(219, 26);
			this.panelCompletedInstructions.TabIndex = 13;
			// 
			// lblTrig
			// 
			this.lblTrig.AutoSize = true;
			this.lblTrig.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblTrig.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTrig.Location = new System.Drawing.Point(5, 9);
			this.lblTrig.Name = "lblTrig";
			this.lblTrig.Size = new System.Drawing.Size(120, 15);
			this.lblTrig.TabIndex = 11;
			this.lblTrig.Text = "TRIG: (Checking...)";
			this.lblTrig.Click += new System.EventHandler(this.label1_Click);
			// 
			// btnExpandCollapse
			// 
			this.btnExpandCollapse.ImageIndex = 1;
			this.btnExpandCollapse.ImageList = this.images;
			this.btnExpandCollapse.Location = new System.Drawing.Point(509, 7);
			this.btnExpandCollapse.Name = "btnExpandCollapse";
			this.btnExpandCollapse.Size = new System.Drawing.Size(90, 26);
			this.btnExpandCollapse.TabIndex = 10;
			this.btnExpandCollapse.Visible = false;
			this.btnExpandCollapse.Click += new System.EventHandler(this.btnExpandCollapse_Click);
			// 
			// images
			// 
			this.images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("images.ImageStream")));
			this.images.TransparentColor = System.Drawing.Color.Transparent;
			this.images.Images.SetKeyName(0, "");
			this.images.Images.SetKeyName(1, "");
			// 
			// lblTrigStability
			// 
			this.lblTrigStability.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblTrigStability.Location = new System.Drawing.Point(5, 14);
			this.lblTrigStability.Name = "lblTrigStability";
			this.lblTrigStability.Size = new System.Drawing.Size(77, 18);
			this.lblTrigStability.TabIndex = 12;
			this.lblTrigStability.Text = "Checking...";
			this.lblTrigStability.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.lblTrigStability.Visible = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(5, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 15);
			this.label1.TabIndex = 11;
			this.label1.Text = "TRIG: (Checking...)";
			this.label1.Visible = false;
			// 
			// button1
			// 
			this.button1.ImageIndex = 1;
			this.button1.ImageList = this.images;
			this.button1.Location = new System.Drawing.Point(509, 6);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(90, 26);
			this.button1.TabIndex = 10;
			this.button1.Visible = false;
			// 
			// btnShowScope
			// 
			this.btnShowScope.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnShowScope.Location = new System.Drawing.Point(579, 0);
			this.btnShowScope.Name = "btnShowScope";
			this.btnShowScope.Size = new System.Drawing.Size(53, 32);
			this.btnShowScope.TabIndex = 13;
			this.btnShowScope.Text = "View Scope";
			this.btnShowScope.Click += new System.EventHandler(this.btnShowScope_Click);
			// 
			// panelTopControls
			// 
			this.panelTopControls.Controls.Add(this.labelTop);
			this.panelTopControls.Controls.Add(this.btnShowScope);
			this.panelTopControls.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTopControls.Location = new System.Drawing.Point(0, 0);
			this.panelTopControls.Name = "panelTopControls";
			this.panelTopControls.Size = new System.Drawing.Size(632, 32);
			this.panelTopControls.TabIndex = 14;
			// 
			// CheckConnection
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(632, 453);
			this.Controls.Add(this.mWebConnect);
			this.Controls.Add(this.panelCompleted);
			this.Controls.Add(this.panelBottomButtons);
			this.Controls.Add(this.panelTopControls);
			this.Name = "CheckConnection";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Change Physical Connection/Setup";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Deactivate += new System.EventHandler(this.CheckConnection_Deactivate);
			this.Load += new System.EventHandler(this.CheckConnection_Load);
			this.Closed += new System.EventHandler(this.CheckConnection_Closed);
			this.Activated += new System.EventHandler(this.CheckConnection_Activated);
			this.Disposed += new System.EventHandler(this.CheckConnection_Disposed);
			this.panelBottomButtons.ResumeLayout(false);
			this.panelCompleted.ResumeLayout(false);
			this.panelCompleted.PerformLayout();
			this.panelCompletedInstructions.ResumeLayout(false);
			this.panelTopControls.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// This runs on every close path, including the window's close box, and not only after the
		/// buttons.
		/// </summary>
		private void CheckConnection_Closed(object sender, System.EventArgs e)
		{
			if (mTest != null)
			{
				// Unsubscribing stops later test cancellations from reaching a closed dialog.
				mTest.Cancelled -=new TestStep.CancelTestHandler(Test_Cancelled);
			}
			if (mPleaseWait != null)
			{
				mPleaseWait.Show();
			}
			// Closing through the window frame reaches the loop flag only here, because that path
			// bypasses the button handlers.
			mJoinResetThread();
		}

		private void panelCompleted_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		
		}

		private void label1_Click(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// RaiseScope brings the scope display forward.
		/// </summary>
		private void btnShowScope_Click(object sender, System.EventArgs e)
		{
			Utils.RaiseScope();
            // The dialog is TopMost, so it is minimized to leave the scope screen visible.
            WindowState = FormWindowState.Minimized;
        }

		private void CheckConnection_Deactivate(object sender, System.EventArgs e)
		{
			// This pauses scope queries in the trigger loop while another window has focus.
			mDisableRemote = true;	
		}

		/// <summary>
		/// Polling resumes on the next pass of the trigger loop, at most about 100 ms after
		/// activation.
		/// </summary>
		private void CheckConnection_Activated(object sender, System.EventArgs e)
		{
			mDisableRemote = false;
		}

		private void chkCompletedInstructions_MouseEnter(object sender, System.EventArgs e)
		{
			// Each hover builds a new Font from the current one with only the style replaced, so
			// size and family carry over.
			Font f = new Font(chkCompletedInstructions.Font, FontStyle.Underline);
			chkCompletedInstructions.Font = f;
		}

		private void chkCompletedInstructions_MouseLeave(object sender, System.EventArgs e)
		{
			Font f = new Font(chkCompletedInstructions.Font, FontStyle.Regular);
			chkCompletedInstructions.Font = f;
		}
	}
}
