namespace ZenriVio.Remote
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Text;
	using System.Windows.Forms;
    using AgtAppUtilClass;										// Utility Class
	using TestStepLib;									// Test Plug-In and Step Lib
    using TestStepLib.TestPlan;
    using Agilent.Velmevio.AppFW.Basics;
	using Agilent.Velmevio.AppFW.Remote;
    using RunEventActionType = TestStepLib.Objects.RunMgr.RunEventActionType;
    using Objects = TestStepLib.Objects;
    using Basics = Agilent.Velmevio.AppFW.Basics;
    using Agilent.Velmevio.AppFW.Remote.Exceptions;
    using static Agilent.Velmevio.AppFW.Basics.AteType;
    using TestInfo = Agilent.Velmevio.AppFW.Remote.TestInfo;

	/// <summary>
	/// 83490 Compliance Test Application Remote Programming Interface class. The interface implementing
	/// class for all supported remote programming protocols for this application.
	/// </summary>
    public class RemoteAte : MarshalByRefObject, IRemoteAte
	{
		#region Advanced Methods
		public static readonly Version REMOTE_INTERFACE_VERSION = new Version("1.60");

		private static IRemoteSupportLayer sSupportLayer;
		/// <summary>
		/// Gets or Sets the in-process support library interface for all advanced methods.
		/// </summary>
		public static IRemoteSupportLayer SupportLayer
		{
			set
			{
				sSupportLayer = value;
			}

			get
			{
				return sSupportLayer;
			}
		}
        /// <summary>
        /// Read the InfiniiSim settings for the specified scope channel.
        /// </summary>
        /// <returns>The current InfiniiSim settings for the specified scope channel.</returns>
        public InfiniiSimOptions GetInfiniiSimSettings(int scopeChannel)
        {
            // Every public member follows this pattern: when called from another thread it
            // marshals synchronously onto the harness UI thread, otherwise it runs inline. The
            // harness must already be set, because a null harness fails with a null reference
            // before any work is done.
            return sTestHarness.InvokeRequired
                ? sTestHarness.Invoke(new InfiniiSimOptionsIntDelegate(mInUiGetInfiniiSimSettings), scopeChannel) as InfiniiSimOptions
                : mInUiGetInfiniiSimSettings(scopeChannel); 
        }

        /// <summary>
        /// Write the InfiniiSim settings for the specified scope channel.
        /// </summary>
        public void SetInfiniiSimSettings(int scopeChannel, InfiniiSimOptions settings)
        {
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new VoidIntInfiniiSimOptionsDelegate(mInUiSetInfiniiSimSettings), scopeChannel, settings);
            else
                mInUiSetInfiniiSimSettings(scopeChannel, settings);
        }
        private static InfiniiSimOptions mInUiGetInfiniiSimSettings(int scopeChannel)
        {
            // Without a support layer the advanced InfiniiSim calls are not available and throw a
            // not-supported error.
            if (sSupportLayer == null)
                throw new NotSupportedException();

            InfiniiSimOptions opts = sSupportLayer.GetInfiniiSimSettings(scopeChannel);
            return opts;
        }
        private static void mInUiSetInfiniiSimSettings(int scopeChannel, InfiniiSimOptions settings)
        {
            if (sSupportLayer == null)
                throw new NotSupportedException();

            sSupportLayer.SetInfiniiSimSettings(scopeChannel, settings);
        }

        private static TestHarness sTestHarness;
		/// <summary>
		/// Gets or Sets the Application Interface.
		/// </summary>
		/// <remarks>
		/// The interface that is loaded by the Advanced Remote interface supporting Advanced Programming
		/// as documented in ATE_FW_RPI_51009a.doc
		/// </remarks>
		public static TestHarness TestHarness
		{
			get
			{
				return sTestHarness;
			}
			set
			{
				sTestHarness = value;
			}
		}

		/// <summary>
		/// Gets whether the application is launched and all forms other than this one are visible.
		/// </summary>
		/// <remarks>
		/// The Measly application is automatically started by ComponentManager when the
		/// Application Object (this class) is instantiated.
		/// </remarks>
        public bool Launched
        {
            get
            {
                return sTestHarness.InvokeRequired
                    ? (bool)sTestHarness.Invoke(new AteDelegate.BoolVoid(mInUiLaunched_get), null)
                    : mInUiLaunched_get();
            }
        }

        /// <summary>
        /// Retrieves an infotaining array of objects. Using RunOptions
        /// </summary>
        /// <remarks>
        /// never returns null.
        /// </remarks>
        public ConfigInfo[] ConfigsInfo
        {
            get
            {
                return sTestHarness.InvokeRequired
                    ? (ConfigInfo[])sTestHarness.Invoke(new ConfigInfoArrayVoidDelegate(mInUiConfigsInfo_get), null)
                    : mInUiConfigsInfo_get();
            }
        }

		/// <summary>
        /// Gets or Sets the action to take when there is an existing result for a test.
        /// </summary>
        /// <remarks>
        /// Prompt        The prompt dialog will pop up to ask user every time.
        /// OverWrite     Will overwrite the existing result.
        /// KeepBoth      Will keep both existing and new results.
        /// KeepExisting  Will keep the existing result and discard the new result.
        /// </remarks>
        public ExistingResultsAction ExistingResultsAction
		{
			get 
			{
                return sTestHarness.InvokeRequired
                    ? (ExistingResultsAction)sTestHarness.Invoke(new ExistingResultsActionVoidDelegate(mInUiExistingResultsAction_get), null)
                    : mInUiExistingResultsAction_get();
			}
			set 
			{
                if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new VoidExistingResultsActionDelegate(mInUiExistingResultsAction_set), value);
                else
                    mInUiExistingResultsAction_set(value);
			}
		}

		/// <summary>
        /// Gets or sets the action to take when the application fails a signal check.
		/// </summary>
        /// <remarks>
        /// Prompt            The prompt dialog will pop-up to ask user every time.
        /// UserContinue      Takes no action, the application will prompt the user to continue or quit the test.
        /// UserQuit          Does not prompt user and terminates the test.
        /// </remarks>
        public CustomPromptAction SignalCheckFailAction
		{
			get 
			{
				return sTestHarness.InvokeRequired
                    ? (CustomPromptAction)sTestHarness.Invoke(new CustomPromptActionVoidDelegate(mInUiSignalCheckFailAction_get), null)
                    : mInUiSignalCheckFailAction_get();
			}
			set 
			{
				if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new VoidCustomPromptActionDelegate(mInUiSignalCheckFailAction_set), value);
				else
                    mInUiSignalCheckFailAction_set(value);
			}
		}

		/// <summary>
		/// Gets or sets the action to take when the application encounters a connection failure.
		/// </summary>
        /// <remarks>
        /// Prompt            The prompt dialog will pop-up to ask user every time.
        /// UserContinue      Takes no action, the application will prompt the user to continue or quit the test.
        /// UserQuit          Does not prompt user and terminates the test.
		/// </remarks>
        public CustomPromptAction ConnectionPromptAction
		{
			get 
			{
				return sTestHarness.InvokeRequired
                    ? (CustomPromptAction)sTestHarness.Invoke(new CustomPromptActionVoidDelegate(mInUiConnectionPromptAction_get), null)
                    : mInUiConnectionPromptAction_get();
			}
			set 
			{
				if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new VoidCustomPromptActionDelegate(mInUiConnectionPromptAction_set), value);
                else
                    mInUiConnectionPromptAction_set(value);
			}
		}

		/// <summary>
		/// Returns the . Clients can use this to detect if incompatible versions are running.
		/// </summary>
		/// <remarks>
		/// You should check Major and Minor versions only, as Build versions are never incremented and
		/// always remain at ordinal zero, and Revision versions can be incremented for hotfixes, and should
		/// not break compatibility.
		/// </remarks>
        public Version RemoteInterfaceVersion
		{
			get 
			{
                return sTestHarness.InvokeRequired
                    ? (Version)sTestHarness.Invoke(new VersionVoidDelegate(mInUiRemoteInterface_get), null)
                    : mInUiRemoteInterface_get();
			}
		}

        /// <summary>
        /// Returns the release version of the measurement application.
        /// </summary>
        /// <remarks>
        /// This property indicates which application version is targeted by this remote programming
        /// interface.
        /// You should check Major and Minor versions to ensure that the categories of remote commands
        /// and properties you expect to use are fully supported by the targeted application.  The Build
        /// and Revision components of this version are always zero (0.0) indicating that no specific
        /// target version is targeted and the application does not guarantee that all supported remote
        /// commands and properties are implemented.
        /// </remarks>
        public Version ApplicationVersion
		{
			get 
			{
                return sTestHarness.InvokeRequired
                    ? (Version)sTestHarness.Invoke(new VersionVoidDelegate(mInUiApplicationVersion_get), null)
                    : mInUiApplicationVersion_get();
			}
		}

        /// <summary>
        /// Returns the literal application name, as specified in the .hdr file for the application:
        /// Application.Name
        /// </summary>
        /// <remarks>
        /// Typical values would be "83490 Compliance Application", "83490 Characterization Application",
        /// etc.
        /// </remarks>
        public string ApplicationName
		{
			get 
			{
                return sTestHarness.InvokeRequired
                    ? sTestHarness.Invoke(new AteDelegate.StringVoid(mInUiApplicationName_get), null).ToString()
                    : mInUiApplicationName_get() ;
			}
		}

        /// <summary>
        /// Returns the information of all the tests that are currently selected to run.
        /// </summary>
        /// <remarks>
        /// Will never return null.
        /// </remarks>
        public TestInfo[] AvailableTests
		{
			get 
			{
                return sTestHarness.InvokeRequired
                    ? (TestInfo[])sTestHarness.Invoke(new TestInfoArrayVoidDelegate(mInUiAvailableTests_get), null)
                    : mInUiAvailableTests_get();
			}
		}

        /// <summary>
        /// StopMode is deprecated.  Please use RunUntil instead.
        /// </summary>
        [Obsolete("This property is obsolete and will be deprecated shortly.  Use RunRepetition and/or RunEventAction instead.")]
        public StopCondition StopMode
		{
			get 
			{
                return sTestHarness.InvokeRequired
                    ? (StopCondition)sTestHarness.Invoke(new StopModeVoidDelegate(mInUiObsoleteStopMode_get), null)
                    : mInUiObsoleteStopMode_get();
			}
			set 
			{
				if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new VoidStopModeDelegate(mInUiObsoleteStopMode_set), value);
                else
                    mInUiObsoleteStopMode_set(value);
			}
		}

		/// <summary>
		/// Gets a list containing all the Run Repetition names.
		/// </summary>
        public string[] AvailableRunUntilConditions
        {
            get
            {
                return sTestHarness.InvokeRequired
                    ? (string[])sTestHarness.Invoke(new AteDelegate.StringArrayVoid(mInUiAvailableRunUntilConditions_get), null)
                    : mInUiAvailableRunUntilConditions_get();
            }
        }

        public string RunRepetition
        {
            get
            {
                return sTestHarness.InvokeRequired
                ? sTestHarness.Invoke(new AteDelegate.StringVoid(mInUiRunRepetition_get), null).ToString()
                : mInUiRunRepetition_get();
            }
            set
            {
                if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new AteDelegate.VoidString(mInUiRunRepetition_set), value);
                else
                    mInUiRunRepetition_set(value);
            }
        }

        public string RunEventAction
        {
            get
            {
                return sTestHarness.InvokeRequired
                ? sTestHarness.Invoke(new AteDelegate.StringVoid(mInUiRunEventAction_get), null).ToString()
                : mInUiRunEventAction_get();
            }
            set
            {
                if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new AteDelegate.VoidString(mInUiRunEventAction_set), value);
                else
                    mInUiRunEventAction_set(value);
            }
        }

        public string[] AvailableStoreModes
        {
            get
            {
                return sTestHarness.InvokeRequired
                    ? (string[])sTestHarness.Invoke(new AteDelegate.StringArrayVoid(mInUiAvailableStoreModes_get), null)
                    : mInUiAvailableStoreModes_get();
            }
        }

        public string StoreMode
        {
            get
            {
                return sTestHarness.InvokeRequired
                    ? sTestHarness.Invoke(new AteDelegate.StringVoid(mInUiStoreMode_get), null).ToString()
                    : mInUiStoreMode_get();
            }
            set
            {
                if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new AteDelegate.VoidString(mInUiStoreMode_set), value);
                else
                    mInUiStoreMode_set(value);
            }
        }

        /// <summary>
        /// Returns true if the application is currently executing tests, false otherwise.
        /// </summary>
		public bool Running
		{
			get 
			{
                return sTestHarness.InvokeRequired
                    ? (bool)sTestHarness.Invoke(new AteDelegate.BoolVoid(mInUiRunning_get), null)
                    : mInUiRunning_get();
			}
		}

		/// <summary>
		/// Gets or sets the information pertaining the Limit Set to be used for measurement evaluation.
		/// </summary>
		/// <remarks>
		/// Never returns null, but when Invalid = True, Default = true, Path = null and Name is "Temporary Limits"
		/// it indicates that limits have not been set and the application will use its internal defaults.
		/// </remarks>
        public LimitSetInfo LimitSet
		{
			get 
			{
				LimitSetInfo limitSetInfo;
				if (sTestHarness.InvokeRequired)
                    limitSetInfo = (LimitSetInfo)sTestHarness.Invoke(new LimitSetInfoVoidDelegate(mInUiLimitSet_get), null);
				else
                    limitSetInfo = mInUiLimitSet_get();
				return limitSetInfo;
			}
			set 
			{
				if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new VoidLimitSetInfoDelegate(mInUiLimitSet_set), value);
                else
                    mInUiLimitSet_set(value);
			}
		}

		/// <summary>
		/// Gets or sets SuppressMessages. When true all UI messages (except ApplicationErrorEvent) are suppressed.
		/// </summary>
		public bool SuppressMessages
		{
			get 
			{
				return sTestHarness.InvokeRequired
                    ? (bool)sTestHarness.Invoke(new AteDelegate.BoolVoid(mInUiSuppressMessages_get), null)
                    : mInUiSuppressMessages_get();
			}
			set 
			{
				if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new AteDelegate.VoidBool(mInUiSuppressMessages_set), value);
                else
                    mInUiSuppressMessages_set(value);
			}
		}

		/// <summary>
		/// Gets or sets SuppressSimpleMessages. When true all UI messages within the application, but
		/// excluding error messages modal dialogs, and MessageEvents is true.
		/// </summary>
		public bool SuppressSimpleMessages
		{
			get 
			{
				return sTestHarness.InvokeRequired
                    ? (bool)sTestHarness.Invoke(new AteDelegate.BoolVoid(mInUiSuppressSimpleMessages_get), null)
                    : mInUiSuppressSimpleMessages_get();
			}
			set 
			{
				if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new AteDelegate.VoidBool(mInUiSuppressSimpleMessages_set), value);
                else
                    mInUiSuppressSimpleMessages_set(value);
			}
		}

		/// <summary>
		/// Gets or sets SuppressDataInputMessages. When true if the advanced client attempts an invalid action, 
		/// such as connecting to the scope while running a test, the method is aborted without any modal dialogs
	    /// invoked. In either case, an exception is thrown.
		/// </summary>
		public bool SuppressDataInputMessages
		{
			get 
			{
				return sTestHarness.InvokeRequired
                    ? (bool)sTestHarness.Invoke(new AteDelegate.BoolVoid(mInUiSuppressDataInputMessages_get), null)
                    : mInUiSuppressDataInputMessages_get();
			}
			set 
			{
				if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new AteDelegate.VoidBool(mInUiSuppressDataInputMessages_set), value);
                else
                    mInUiSuppressDataInputMessages_set(value);
			}
		}
		
		/// <summary>
		/// Gets a list of all messages suppressed by the application and will be displayed when SuppressMessages = false
		/// </summary>
		/// <returns>Array of FrameworkMessages. May be null if no messages stored</returns>
		public MessageEventArgs[] SuppressedMessages
		{
			get 
			{
				return sTestHarness.InvokeRequired
                    ? (MessageEventArgs[])sTestHarness.Invoke(new MessageEventArgsArrayVoidDelegate(mInUiSuppressedMessages_get), null)
                    : mInUiSuppressedMessages_get();
			}
		}

        /// <summary>
        /// Returns the full path to the currently selected or existing project.
        /// </summary>
        public string ProjectPath
        {
            get
            {
                return sTestHarness.InvokeRequired
                    ? sTestHarness.Invoke(new AteDelegate.StringVoid(mInUiProjectPath_get), null).ToString()
                    : mInUiProjectPath_get();
            }
            set
            {
                if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new AteDelegate.VoidString(mInUiProjectPath_set), value);
                else
                    mInUiProjectPath_set(value);
            }
        }

		/// <summary>
		/// Gets or sets whether Debug-Only controls and features are exposed.
		/// </summary>
		public bool DebugMode
		{
			get	
			{
                return sTestHarness.InvokeRequired
                    ? (bool)sTestHarness.Invoke(new AteDelegate.BoolVoid(mInUiDebugMode_get), null)
                    : mInUiDebugMode_get();
			}
			set	
			{
                if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new AteDelegate.VoidBool(mInUiDebugMode_set), value);
                else
                    mInUiDebugMode_set(value);
			}
		}

        /// <summary>
        /// Gets or sets an array of index ints into AvailableTests indicating which test(s) are to be run next.
        /// </summary>
        public int[] SelectedTests
        {
            get
            {
                return sTestHarness.InvokeRequired
                    ? (int[])sTestHarness.Invoke(new AteDelegate.IntArrayVoid(mInUiSelectedTests_get), null)
                    : mInUiSelectedTests_get();
            }
            set
            {
                if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new AteDelegate.VoidIntArray(mInUiSelectedTests_set), value);
                else
                    mInUiSelectedTests_set(value);
            }
        }

		/// <summary>
		/// Gets or sets the count of how many times the run will be executed if StopMode is rs_Count, otherwise the count is ignored.
		/// </summary>
		/// <remarks>
		/// A count of zero or less sets StopMode to rs_Once.
		/// </remarks>
        public int NumRuns
        {
            get
            {
                return sTestHarness.InvokeRequired
                    ? (int)sTestHarness.Invoke(new AteDelegate.IntVoid(mInUiNumRuns_get), null)
                    : mInUiNumRuns_get();
            }
            set
            {
                if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new AteDelegate.VoidInt(mInUiNumRuns_set), value);
                else
                    mInUiNumRuns_set(value);
            }
        }

        /// <summary>
        /// Gets or sets Repetition Pause. This enables the app to go into pause mode at the start of the next repetition.
        /// </summary>
        public bool RepetitionPause
        {
            get
            {
                return sTestHarness.InvokeRequired
                    ? (bool)sTestHarness.Invoke(new AteDelegate.BoolVoid(mInUiRepetitionPause_get), null)
                    : mInUiRepetitionPause_get();
            }
            set
            {
                if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new AteDelegate.VoidBool(mInUiRepetitionPause_set), value);
                else
                    mInUiRepetitionPause_set(value);
            }
        }
        /// <summary>
        /// Gets or sets the email information to be used.
        /// </summary>
        public EmailInfo RunEmail
        {
            get
            {
                return sTestHarness.InvokeRequired
                    ? (EmailInfo)sTestHarness.Invoke(new EmailInfoVoidDelegate(mInUiRunEmail_get), null)
                    : mInUiRunEmail_get();
            }
            set
            {
                if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new VoidEmailInfoDelegate(mInUiRunEmail_set), value);
                else
                    mInUiRunEmail_set(value);
            }
        }

        /// <summary>
        /// Gets or sets the email information to be used.
        /// </summary>
        public bool RunEmailEnabled
        {
            get
            {
                return sTestHarness.InvokeRequired
                    ? (bool)sTestHarness.Invoke(new AteDelegate.BoolVoid(mInUiRunEmailEnabled_get), null)
                    : mInUiRunEmailEnabled_get();
            }
            set
            {
                if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new AteDelegate.VoidBool(mInUiRunEmailEnabled_set), value);
                else
                    mInUiRunEmailEnabled_set(value);
            }
        }


        /// <summary>
        /// Gets or sets the test plan options.
        /// </summary>
        public TestPlanOptions TestPlanSettings
        {
            get
            {
                return sTestHarness.InvokeRequired
                    ? (TestPlanOptions)sTestHarness.Invoke(new TestPlanOptionsVoidDelegate(mInUiTestPlanSettings_get), null)
                    : mInUiTestPlanSettings_get();
            }
            set
            {
                if (sTestHarness.InvokeRequired)
                    sTestHarness.Invoke(new VoidTestPlanOptionsDelegate(mInUiTestPlanSettings_set), value);
                else
                    mInUiTestPlanSettings_set(value);
            }
        }




        #endregion Advanced Methods

        #region Events
        /// <summary>
        /// Invoked by clients to determine if server is running the same application and version.
        /// </summary>
        public event EventHandler<RemoteAteEventArgs> ValidateClientsEvent
        {
            // Subscriptions are forwarded straight to the harness's events. Handlers are stored on
            // the harness, not on this object.
            add { sTestHarness.ValidateClientsEvent += value; }
            remove { sTestHarness.ValidateClientsEvent -= value; }
        }

        /// <summary>
        /// Invoked by clients to ping the remote application.
        /// </summary>
        /// <remarks>
        /// The arguments will be null in both directions, but can be subscribed to trigger user actions.
        /// </remarks>
        public event EventHandler<RemoteAteEventArgs> PingEvent
        {
            add { sTestHarness.PingEvent += value; }
            remove { sTestHarness.PingEvent -= value; }
        }

        /// <summary>
        /// Invoked anytime the application uses the AgtAppUtilClass API.
        /// </summary>
        /// <remarks>
        /// Never invoked if client subscribes and the AgtAppUtilClass MessageEvent is handled by the application.
        /// Multiple messages are stored when client is busy as documented in ATE_FW_RPI_51009a.doc.
        /// </remarks>
        public event EventHandler<MessageEventArgs> MessageEvent
        {
            add { sTestHarness.AppMessageEvent += value; }
            remove { sTestHarness.AppMessageEvent -= value; }
        }

        /// <summary>
        /// Invoked by the application when an external client has altered the list of available tests.
        /// </summary>
        /// <remarks>
        /// Client should check the ReadyToRun and Retain properties to determine if the application is
        /// ready to run a test, and if residual results are retained.
        /// </remarks>
        public event EventHandler<TestListChangedEventArgs> TestListChangedEvent
        {
            add { sTestHarness.TestListChangedEvent += value; }
            remove { sTestHarness.TestListChangedEvent -= value; }
        }
        
        /// <summary>
        /// Invoked by the application when a measurement result changes.
        /// </summary>
        public event EventHandler ResultsChangedEvent
        {
            add		{ sTestHarness.ResultsChangedEvent += value; }
            remove	{ sTestHarness.ResultsChangedEvent -= value; }
        }

        /// <summary>
        /// Invoked by the application when it is about to cease executing a test due to a RunStop
        /// command.
        /// </summary>
        /// <remarks>
        /// Note that the event arguments CancelType property may be Default if all measurements have
        /// completed. Note also, that the client must not issue further remote commands from the event
        /// handler for this event.
        /// </remarks>
        public event EventHandler<RemoteAteEventArgs> RunStoppingEvent
        {
            add { sTestHarness.RunStoppingEvent += value; }
            remove { sTestHarness.RunStoppingEvent -= value; }
        }

        /// <summary>
        /// Invoked by the application when it is about to close.
        /// </summary>
        /// <remarks>
        /// Client must not issue further remote commands and should prepare to release the remote object.
        /// </remarks>
        public event EventHandler<RemoteAteEventArgs> ClosingEvent
        {
            add { sTestHarness.AppClosingEvent += value; }
            remove { sTestHarness.AppClosingEvent -= value; }
        }
		#endregion Events

		#region Methods
		/// <summary>
		/// Invoked by clients to determine if server is running the same application and version.
		/// </summary>
		/// <remarks>
		/// Not typically used since ComponentManger handles this automatically, provided for backwards compatibility.
		/// </remarks>
		public void Ping()
		{
			sTestHarness.Ping();
		}
        
        /// <summary>
        /// Causes the application to disconnect from any previously connected instrument then
        /// connect to the instrument at the indicated address.
        /// </summary>
        /// <param name="address">The IP address or visa address of the instrument to connect to</param>
        public void ConnectAppToInstrument(string address)
        {
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new AteDelegate.VoidString(mInUiConnectToInstrument), address);
            else
                mInUiConnectToInstrument(address);
        }

        /// <summary>
        /// Causes the application to disconnect from any previously connected instrument then
        /// connect to the instrument at the indicated address.
        /// </summary>
        /// <param name="options">A container holding named instrument addresses.</param>
        /// <remarks>
        /// A future version of this method will allow connections to multiple instruments the
        /// way the application normally does. In addition to proper operation, this error-proofs
        /// existing client software against such a change.
        /// 
        /// For now, the only supported value for options.InstrumentName is "scope", so in effect
        /// this is equivalent to the one-argument version of this method.
        /// </remarks>
        public void ConnectAppToInstrumentCustom(ConnectOptions options)
        {
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new VoidConnectOptionsDelegate(mInUiConnectToInstrumentCustom), options);
            else
                mInUiConnectToInstrumentCustom(options);
        }

        /// <summary>
        /// Returns all the available options for a requested element category.
        /// </summary>
        /// <param name="elementName">
        /// The category of elements to retrieve. Supported categories are:
        /// ConfigsInfo, LimitSetNames, RunEventActionNames, RunEventNames, RunRepetitionNamesm, StoreModeNames.
        /// </param>
        /// <returns>An array fo the requested elements.</returns>
        public object[] GetAllOptions(string elementName)
        {
            return sTestHarness.InvokeRequired
                ? (object[])sTestHarness.Invoke(new AteDelegate.ObjectArrayString(mInUiGetAllOptions), elementName)
                : mInUiGetAllOptions(elementName);
        }

        /// <summary>
        /// Returns all the available options for the member of a requested element category.
        /// </summary>
        /// <param name="elementGroupName">
        /// The category of elements to retrieve. Supported categories are:
        /// ConfigValues.
        /// </param>
        /// <param name="memberName">
        /// For memberGroupName = ConfigValues, the name of the config..
        /// </param>
        /// <returns>An array of the requested elements.</returns>
        public object[] GetAllOptionsForMember(string elementGroupName, string memberName)
        {
            // We'll package members of an element group the same way we package options for a single element;
            // this ensures all return types are managed strings and decouples the application
            // implementation from the remote interface. 
            return sTestHarness.InvokeRequired
                ? (object[])sTestHarness.Invoke(new AteDelegate.ObjectArray2Strings(mInUiGetAllOptionsForMember), elementGroupName, memberName)
                : mInUiGetAllOptionsForMember(elementGroupName, memberName);
        }
 
        /// <summary>
        /// Returns the options that are currently available for a requested element category.
        /// </summary>
        /// <param name="elementName">
        /// The category of elements to retrieve. Supported categories are:
        /// RunConfigInfo, RunEventActionNames, RunEventNames, RunRepetitionNames, StoreModeNames.
        /// </param>
        /// <returns>An array of the requested elements.</returns>
        /// <remarks>
        /// Similar to GetAllOptions, but returns only the options that are availble with the current 
        /// settings.
        /// </remarks>
        public object[] GetCurrentOptions(string elementName)
        {
            
            return sTestHarness.InvokeRequired
                ? (object[])sTestHarness.Invoke(new AteDelegate.ObjectArrayString(mInUiGetCurrentOptions), elementName)
                : mInUiGetCurrentOptions(elementName);
        }

        /// <summary>
        /// Return the test ids of the tests that must run before the indicated test is permittted to run.
        /// </summary>
        /// <param name="testId">The is of the test of interest.</param>
        /// <returns>An array of te test id's of all the prerquisites.</returns>
        public int[] GetPrereqIdsForTest(int testId)
        {
            return sTestHarness.InvokeRequired
                ? (int[])sTestHarness.Invoke(new AteDelegate.IntArrayInt(mInUiGetPrereqIdsForTest), testId)
                : mInUiGetPrereqIdsForTest(testId);
        }

        /// <summary>
        /// Return the current settings (typically the choice value) of whatever control would be shown on
        /// on the Setup tab for the indicated config variable.
        /// </summary>
        /// <param name="configVariable">The config variable of interest.</param>
        /// <returns>
        /// The set of valid config variables for this application instance. This array will include all names
        /// as seen in the App UI, and will include both legacy names and framework internal names.
        /// </returns>
        public string GetConfig(string configVariable)
        {
            return sTestHarness.InvokeRequired
                ? sTestHarness.Invoke(new AteDelegate.StringString(mInUiGetConfig), configVariable).ToString()
                : mInUiGetConfig(configVariable);
        }

        /// <summary>
        /// Set the current settings (typically the choice value) of whatever control would be shown on
        /// on the Setup tab for the indicated config variable.
        /// </summary>
        /// <param name="configVariable">The config variable of interest.</param>
        /// <param name="configValue">The value assigned to the variable.</param>
        public void SetConfig(string configVariable, string configValue)
        {
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new AteDelegate.Void2Strings(mInUiSetConfig), configVariable, configValue);
            else
                mInUiSetConfig(configVariable, configValue);
        }
		
		/// <summary>
		/// Runs the selected tests using the current SelectedTests property. At the end of the run process
		/// returns to the same state as locally (manually) starting a test run, regardless of the state of the
		/// remote object when Run is invoked.
		/// </summary>
        /// <remarks>
        /// The Run() method performs these operations.
        ///     
        ///     Launches an operating instance of the application if it is not already running.
		///     Invokes RemoteUtils prior to test run (Init and CreateTestStepLog)
		///     Runs the test(s) (ACQ, Report and LogTest)
        ///     Invokes RemoteUtils after test run (AutoRecover measurement data via TestPoint, close log, unregister events)
        ///     Returns to the previous state before starting the run.  For example, brings
        ///     the front panel to the fore if it wasn't already there before the run.  If the
        ///     run was stopped due to a setup problem, brings the app to the fore so the
        ///     user can see relevant information and make corrections.
        /// </remarks>
		public void Run()
		{
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new AteDelegate.VoidVoid(mInUiRun), null);
            else
                mInUiRun();
        }

        /// <summary>
        /// Runs the selected tests using the current SelectedTests property. At the end of the run process
        /// returns to the same state as locally (manually) starting a test run, regardless of the state of the
        /// remote object when Run is invoked.
        /// </summary>
        /// <remarks>
        /// The Run() method performs these operations.
        ///     
        ///     Launches an operating instance of the application if it is not already running.
        ///     Invokes RemoteUtils prior to test run (Init and CreateTestStepLog)
        ///     Runs the test(s) (ACQ, Report and LogTest)
        ///     Invokes RemoteUtils after test run (AutoRecover measurement data via TestPoint, close log, unregister events)
        ///     Returns to the previous state before starting the run.  For example, brings
        ///     the front panel to the fore if it wasn't already there before the run.  If the
        ///     run was stopped due to a setup problem, brings the app to the fore so the
        ///     user can see relevant information and make corrections.
        /// </remarks>
        public void RunCustom(RunOptions options)
        {
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new VoidRunSpecificationDelegate(mInUiRunCustom), options);
            else
                mInUiRunCustom(options);
        }

		/// <summary>
		/// Stops all running tests.
		/// </summary>
		/// <returns>True if test running was stopped by this call, False if not, such as stop was already in progress.</returns>
        public bool Stop()
        {
            return sTestHarness.InvokeRequired
                ? (bool)sTestHarness.Invoke(new AteDelegate.BoolVoid(mInUiStop), null)
                : mInUiStop();
        }

		/// <summary>
		/// Returns the contents of the given file as a stream.
		/// </summary>
		/// <param name="remoteFileFullPath">Full path to the file, with all subdirectories specified</param>
		/// <returns>The filestream for the given file.</returns>
		public FileStream GetRemoteFile(String remoteFileFullPath)
		{
            return sTestHarness.InvokeRequired
                ? (FileStream)sTestHarness.Invoke(new AteDelegate.FileStreamString(mInUiGetRemoteFile), remoteFileFullPath)
                : mInUiGetRemoteFile(remoteFileFullPath);
		}

        /// <summary>
        /// Returns the test results.  Synonymous with GetResultsCustom(new ResultOptions()).
        /// </summary>
        public ResultContainer GetResults()
        {
            return GetResultsCustom(new ResultOptions());
        }

        /// <summary>
        /// Returns the test results as requested by the options parameter.
        /// </summary>
        /// <param name="options">The test result properties of interest.</param>
        /// <returns></returns>
        public ResultContainer GetResultsCustom(ResultOptions options)
        {
            return sTestHarness.InvokeRequired
                ? (ResultContainer)sTestHarness.Invoke(new ResultContainerResultSpecificationDelegate(mInUiGetResultsCustom), options)
                : mInUiGetResultsCustom(options);
        }

        /// <summary>
        /// Clears all test results from the application.
        /// </summary>
        public void ClearAllResults()
        {
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new AteDelegate.VoidVoid(mInUiClearAllResults), null);
            else
                mInUiClearAllResults();
        }

        /// <summary>
        /// Save the project currently loaded using the given base filename and path.
        /// </summary>
        /// <param name="projectName">The base name of the project to be saved.</param>
        /// <returns>A string containing the full path to the project file name that was saved.</returns>
        /// <remarks>
        /// All the same support files are saved and the "Save to same directory" setting is maintained.
        /// </remarks>
        public string SaveProject(string projectName)
        {
            return sTestHarness.InvokeRequired
                ? sTestHarness.Invoke(new AteDelegate.StringString(mInUiSaveProject), projectName).ToString()
                : mInUiSaveProject(projectName);
        }

        /// <summary>
        /// Save the project currently loaded using the path specified in the options parameter.
        /// </summary>
        /// <param name="options">The remote interface save project options.</param>
        /// <returns>A string containing the full path to the project file name that was saved.</returns>
        /// <remarks>
        /// All the same support files are saved and the "Save to same directory" setting is maintained.
        /// </remarks>
        public string SaveProjectCustom(SaveProjectOptions options)
        {
            return sTestHarness.InvokeRequired
                ? sTestHarness.Invoke(new StringSaveProjectOptionsDelegate(mInUiSaveProjectCustom), options).ToString()
                : mInUiSaveProjectCustom(options);
        }

		/// <summary>
		/// Open the specified project, loading all the settings needed for this application.
		/// </summary>
		/// <param name="projectName">The filename of the project to be opened</param>
		/// <remarks>Results are not loaded by this method</remarks>
        public void OpenProject(string projectName)
		{
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new AteDelegate.VoidString(mInUiOpenProject), projectName);
            else
                mInUiOpenProject(projectName);
		}

        /// <summary>
        /// Open the project described in the options object
        /// </summary>
        public void OpenProjectCustom(OpenProjectOptions options)
        {
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new VoidOpenProjectOptionsDelegate(mInUiOpenProjectCustom), options);
            else
                mInUiOpenProjectCustom(options);
        }

        /// <summary>
        /// Closes any current project and starts a new project with default settings.
        /// </summary>
        /// <param name="discardUnsavedSettingsAndResults">
        /// Setting this to true discards all unsaved changes quietly. Setting it to false will prompt
        /// the user with a dialog asking whether to save or discard changes.
        /// </param>
        public void NewProject(bool discardUnsavedSettingsAndResults)
		{
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new AteDelegate.VoidBool(mInUiNewProject), discardUnsavedSettingsAndResults);
            else
                mInUiNewProject(discardUnsavedSettingsAndResults);
		}

        /// <summary>
		/// Exits the application, closing all project loaded, and restoring defaults in the configuration file.
		/// </summary>
        public void Exit(bool discardUnsavedChangesAndResults, bool restorePreviousScopeSetup)
		{
			if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new AteDelegate.VoidBoolBool(mInUiExit), discardUnsavedChangesAndResults, restorePreviousScopeSetup);
            else
                mInUiExit(discardUnsavedChangesAndResults, restorePreviousScopeSetup);
        }

        /// <summary>
        /// Activates a project custom limit set.
        /// </summary>
        public void ActivateLimitSetCustom(ActivateLimitSetOptions options)
        {
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new VoidActivateLimitSetOptions(mInUiActivateLimitSetCustom), options);
            else
                mInUiActivateLimitSetCustom(options);
        }

        /// <summary>
        /// Selects a store mode.
        /// </summary>
        public void SelectStoreModeCustom(SelectStoreModeOptions options)
        {
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new VoidSelectStoreModeOptions(mInUiSelectStoreModeCustom), options);
            else
                mInUiSelectStoreModeCustom(options);
        }

        /// <summary>
        /// Send the requested command to the instrument.
        /// </summary>
        /// <param name="command">A string holding the SCPI command text.</param>
        /// <remarks>
        /// The instrument will return to local (front-panel) control mode after the remote programming session 
        /// ends and no other clients are connected.
        /// </remarks>
        public void SendScpiCommand(string command)
        {
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new AteDelegate.VoidString(mInUiSendScpiCommand), command);
            else
                mInUiSendScpiCommand(command);
        }

        /// <summary>
        /// Send the requested command to the instrument.
        /// </summary>
        /// <param name="options">The text of the SCPI command in the Command property.</param>
        /// <remarks>
        /// The instrument will return to local (front-panel) control mode after the remote programming session 
        /// ends and no other clients are connected.
        /// </remarks>
        public void SendScpiCommandCustom(SendScpiCommandOptions options)
        {
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new VoidSendScpiCommandOptionsDelegate(mInUiSendScpiCommandCustom), options);
            else
                mInUiSendScpiCommandCustom(options);
        }

        /// <summary>
        /// Send the requested query to the instrument and return the text from the instrument's crepy.
        /// </summary>
        /// <param name="query">A string holding the SCPI query text.</param>
        /// <remarks>
        /// The instrument will return to local (front-panel) control mode after the remote programming session 
        /// ends and no other clients are connected.
        /// </remarks>
        public string SendScpiQuery(string query)
        {
            return sTestHarness.InvokeRequired
                ? sTestHarness.Invoke(new AteDelegate.StringString(mInUiSendScpiQuery), query).ToString()
                : mInUiSendScpiQuery(query);
        }

        /// <summary>
        /// Send the requested query to the instrument and return the text from the instrument's crepy.
        /// </summary>
        /// <param name="options">The text of the SCPI query in the Query property.</param>
        /// <remarks>
        /// The instrument will return to local (front-panel) control mode after the remote programming session 
        /// ends and no other clients are connected.
        /// </remarks>
        public string SendScpiQueryCustom(SendScpiQueryOptions options)
        {
            return sTestHarness.InvokeRequired
                ? sTestHarness.Invoke(new StringSendScpiQueryOptionsDelegate(mInUiSendScpiQueryCustom), options).ToString()
                : mInUiSendScpiQueryCustom(options);
        }

        /// <summary>
        /// Minimizeds the application, hiding it and all subwindows.
        /// </summary>
        public void Hide()
        {
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new AteDelegate.VoidVoid(mInUiHide), null);
            else
                mInUiHide();
        }

        /// <summary>
        /// Restores the application from the minimized state.
        /// </summary>
        public void Show()
        {
            if (sTestHarness.InvokeRequired)
                sTestHarness.Invoke(new AteDelegate.VoidVoid(mInUiShow), null);
            else
                mInUiShow();
        }

        /// <summary>
        /// Passes a response from the remote client back to the pending user message.
        /// </summary>
        public void ReceiveRemoteResponse(MessageEventArgs args)
        {
            // The remote flag is raised only for the length of the hand-off, and finally always
            // clears it.
            RemoteAppUtils.IsRemote = true;
            try
            {
                UserMsg.ReceiveRemoteResponse(args);
            }
            finally
            {
                RemoteAppUtils.IsRemote = false;
            }
        }

        #region ARSL Support

		/// <summary>
		/// Entry point for text commands. The command line is parsed and its name matched, ignoring
		/// case, first against this class's public properties, then its public methods, then
		/// methods published by framework plug-ins, then those published by application plug-ins.
		/// Whatever the command returns is flattened into one line of text. A command with no name
		/// returns an empty string.
		/// </summary>
		public string ExecuteArsl(string commandLine)
		{
			// Handle the communication test.
			if (commandLine.ToLower() == "ping")
			{
				Ping();
				return String.Empty;
			}

            ArslParser arslParser = new ArslParser();
            arslParser.Parse(commandLine);
            // A blank or comment-only line parses to no command. It returns an empty reply rather
            // than failing with an unknown-command error.
            if (string.IsNullOrEmpty(arslParser.Command))
            {
                return string.Empty;
            }

            // Get the sequence number before logging--but after the ping since
            // that's not real activity.
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "ExecuteArsl " + commandLine);
                
                string output;
                // Properties are tried before methods. A name that exists as both a property and a
                // method always resolves to the property.
                if (mIsProperty(arslParser.Command))
                {
                    output = mExecutePropertyAction(arslParser);
                    output = mMakeString(output);
                    // The reply body is not repeated in the log here. Properties and methods of
                    // this class log their own value when they run, and plug-in members log it
                    // inside the UI-thread wrapper.
                    mLogResponse(sequenceNumber, "<>");
                    return output;
                }
                else if (mIsMethod(arslParser.Command))
                {
                    output = mExecuteMethodAction(arslParser);
                    output = mMakeString(output);
                    mLogResponse(sequenceNumber, "<>");
                    return output;
                }

                // Reached only when no property or method of any kind matched the name.
                throw new ArslCommandException("Unknown command: " + arslParser.Command);
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);

                // Hide our boilerplate code for the ume user. For system exceptions,
                // we use the wrapped exception messages which have their own information
                // and don't begin with "Exception has been thrown". So, we can test for
                // that boilerplate and extract the actual error message out of it.

                // If it is a "system" exception (not user space)
                if (e.Message.StartsWith(GENERIC_EXCEPTION_PREFIX))
                {
                    throw new ArslCommandException(StringUtils.ReplaceLineBreaksWithSpaces(e.InnerException.Message));
                }
                // Any other exception, including the command errors raised above, is rethrown
                // unchanged so its own type and message reach the caller.
                throw;
            }
        }

        /// <summary>
        /// Lookup order decides precedence: this class's own members win over framework plug-ins,
        /// and framework plug-ins win over application plug-ins. The owner and method-info lookups
        /// below must keep this same order, or a name could resolve to one owner and a different
        /// member.
        /// </summary>
        private bool mIsMethod(string command)
        {
            // Overloads share a name, so the first public method whose name matches is the one
            // that counts. The same first-match rule applies in the lookups below.
            foreach (MethodInfo method in GetType().GetMethods())
            {
                if (method.Name.ToLower() == command.ToLower())
                {
                    return true;
                }
            }

            foreach (PluginMethodInfo methodInfo in RemoteMgr.I.FwPluginMethods)
            {
                if (methodInfo.PublishedName.ToLower() == command.ToLower())
                {
                    return true;
                }
            }

            foreach (PluginMethodInfo methodInfo in RemoteMgr.I.AppPluginMethods)
            {
                if (methodInfo.PublishedName.ToLower() == command.ToLower())
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Returns this instance for the class's own methods and the delegate target for plug-in
        /// methods. The caller compares the result with this to decide whether the call must go
        /// through the plug-in logging wrapper.
        /// </summary>
        private object mGetMethodOwner(string command)
        {
            foreach (MethodInfo method in GetType().GetMethods())
            {
                if (method.Name.ToLower() == command.ToLower())
                {
                    return this;
                }
            }

            foreach (PluginMethodInfo methodInfo in RemoteMgr.I.FwPluginMethods)
            {
                if (methodInfo.PublishedName.ToLower() == command.ToLower())
                {
                    return methodInfo.Method.Target;
                }
            }

            foreach (PluginMethodInfo methodInfo in RemoteMgr.I.AppPluginMethods)
            {
                if (methodInfo.PublishedName.ToLower() == command.ToLower())
                {
                    return methodInfo.Method.Target;
                }
            }

            return null;
        }
        /// <summary>
        /// Must resolve the same entry as the owner lookup for the same name, so the method is
        /// never invoked on an object of another type.
        /// </summary>
        private MethodInfo mGetMethodInfo(string command)
        {
            foreach (MethodInfo method in GetType().GetMethods())
            {
                if (method.Name.ToLower() == command.ToLower())
                {
                    return method;
                }
            }

            foreach (PluginMethodInfo methodInfo in RemoteMgr.I.FwPluginMethods)
            {
                if (methodInfo.PublishedName.ToLower() == command.ToLower())
                {
                    return methodInfo.Method.Method;
                }
            }

            foreach (PluginMethodInfo methodInfo in RemoteMgr.I.AppPluginMethods)
            {
                if (methodInfo.PublishedName.ToLower() == command.ToLower())
                {
                    return methodInfo.Method.Method;
                }
            }

            return null;
        }

        /// <summary>
        /// Turns the parsed text parameters into the types the target method expects, then calls
        /// it. The class's own methods are called directly, because they already marshal to the UI
        /// thread and log themselves. Plug-in methods are called through the UI-thread logging
        /// wrapper.
        /// </summary>
        private string mExecuteMethodAction(ArslParser arslParser)
        {
            object methodOwner = mGetMethodOwner(arslParser.Command);
            MethodInfo methodInfo = mGetMethodInfo(arslParser.Command);

            object[] convertedParameters;
            // "DoInternalCommand" takes a fixed first argument followed by a variable list. The
            // first text parameter is passed as is, and all remaining ones are packed into a
            // single object array. For example, the parameters a, b, c become { "a", new object[]
            // { "b", "c" } }. No type conversion is done on this path.
            if (arslParser.Command.ToLower() == "dointernalcommand")
            {
                convertedParameters = new object[2];
                convertedParameters[0] = arslParser.Parameters[0];
                // This path reads the first parameter without a count check, so at least one
                // parameter must be supplied.
                object[] subParams = new object[arslParser.Parameters.Count - 1];
                for (int j = 1; j < arslParser.Parameters.Count; j++)
                {
                    subParams[j-1] = arslParser.Parameters[j];
                }
                convertedParameters[1] = subParams;
            }
            else
            {
                // Make sure we have the right number of parameters
                ParameterInfo[] parameterInfos = methodInfo.GetParameters();
                // Only too few parameters is rejected. Extra parameters are tolerated, and slots
                // beyond the method's parameter count stay null in the argument array.
                if (arslParser.Parameters.Count < parameterInfos.Length)
                {
                    // The message counts both sides and uses the singular form for a count of one.
                    // For example: "2 parameters required but 1 parameter provided."
                    string message = "Cannot execute method " + methodInfo.Name + ". Reason: ";
                    message += parameterInfos.Length;
                    message += " parameter" + (parameterInfos.Length == 1 ? string.Empty : "s");
                    message += " required but ";
                    message += arslParser.Parameters.Count;
                    message += " parameter" + (arslParser.Parameters.Count == 1 ? string.Empty : "s");
                    message += " provided.";
                    throw new ArslCommandException(message);
                }

                // Convert the parameters into the correct types
                convertedParameters = new object[arslParser.Parameters.Count];

                // The loop runs over the method's declared parameters, not over the supplied ones,
                // so any extra text parameters are never converted.
                for (int i = 0; i < parameterInfos.Length; i++)
                {
                    try
                    {
                        convertedParameters[i] = mConvertParameter(arslParser.Parameters[i], parameterInfos[i].ParameterType);
                    }
                    catch (Exception e)
                    {
                        string message = string.Format(BAD_TYPE, arslParser.Parameters[i], parameterInfos[i].ParameterType);
                        // The converter's own message is appended only when it adds something. A
                        // reflection wrapper message, recognised by its fixed prefix, carries no
                        // useful detail and is left out.
                        if (!string.IsNullOrEmpty(e.Message) && !e.Message.StartsWith(GENERIC_EXCEPTION_PREFIX))
                        {
                            message += "\nDetails: " + e.Message;
                        }
                        throw new ArslCommandException(message);
                    }
                }
            }

            // we'll algorithmically wrap the plug-in in boilerplate code to handle *any* action through
            // ARSL, the same as if the plug-in published it's action itself.
            // In actuality, boilerplate code is only invoked for plug-ins so all other actions
            // go straight to platform method invocation for efficiency.
            object result;
            // Reference comparison against this. Anything else came from a plug-in table and needs
            // the enter/exit bracketing and the logging done by the wrapper.
            if (methodOwner == this)
            {
                // platform action (no boilerplate needed)
                result = methodInfo.Invoke(methodOwner, convertedParameters);
            }
            else
            {
                // plugin action - log and cross threads
                result = sTestHarness.InvokeRequired
                    ? sTestHarness.Invoke(new AteDelegate.ObjectObjectMethodInfoObjectArray(mInUiWrapPluginMethodInBoilerplateCode), methodOwner, methodInfo, convertedParameters)
                    : mInUiWrapPluginMethodInBoilerplateCode(methodOwner, methodInfo, convertedParameters);
            }

            // We don't need to log the response here, since it was already logged on the UI thread.
            string response = string.Empty;
            // A null result, such as from a void method, becomes an empty reply rather than the
            // text "null".
            if (result != null)
            {
                response = mMakeString(result);
            }

            return response;
        }

        /// <summary>
        /// Plug-in entries count as properties only when they actually carry property metadata. An
        /// entry without it would fail when read or written, so it is not matched here.
        /// </summary>
        private bool mIsProperty(string command)
        {
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                if (property.Name.ToLower() == command.ToLower())
                {
                    return true;
                }
            }

            foreach (PluginPropertyInfo propertyInfo in RemoteMgr.I.FwPluginProperties)
            {
                if (propertyInfo.PublishedName.ToLower() == command.ToLower() && propertyInfo.Property != null)
                {
                    return true;
                }
            }

            foreach (PluginPropertyInfo propertyInfo in RemoteMgr.I.AppPluginProperties)
            {
                if (propertyInfo.PublishedName.ToLower() == command.ToLower() && propertyInfo.Property != null)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Same search order and same non-null filter as the match test above, so the owner found
        /// always corresponds to the property that made the name match.
        /// </summary>
        private object mGetPropertyOwner(string command)
        {
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                if (property.Name.ToLower() == command.ToLower())
                {
                    return this;
                }
            }

            foreach (PluginPropertyInfo propertyInfo in RemoteMgr.I.FwPluginProperties)
            {
                if (propertyInfo.PublishedName.ToLower() == command.ToLower() && propertyInfo.Property != null)
                {
                    return propertyInfo.Owner;
                }
            }

            foreach (PluginPropertyInfo propertyInfo in RemoteMgr.I.AppPluginProperties)
            {
                if (propertyInfo.PublishedName.ToLower() == command.ToLower() && propertyInfo.Property != null)
                {
                    return propertyInfo.Owner;
                }
            }

            return null;
            
        }
        /// <summary>
        /// Must return the property from the same entry that supplied the owner, so GetValue and
        /// SetValue are called on an instance of the declaring type.
        /// </summary>
        private PropertyInfo mGetPropertyInfo(string command)
        {
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                if (property.Name.ToLower() == command.ToLower())
                {
                    return property;
                }
            }

            foreach (PluginPropertyInfo propertyInfo in RemoteMgr.I.FwPluginProperties)
            {
                if (propertyInfo.PublishedName.ToLower() == command.ToLower() && propertyInfo.Property != null)
                {
                    return propertyInfo.Property;
                }
            }

            foreach (PluginPropertyInfo propertyInfo in RemoteMgr.I.AppPluginProperties)
            {
                if (propertyInfo.PublishedName.ToLower() == command.ToLower() && propertyInfo.Property != null)
                {
                    return propertyInfo.Property;
                }
            }

            return null;
        }
        /// <summary>
        /// A query reads the property and returns its text form. Otherwise the first parameter is
        /// converted and written. A set always replies with an empty string.
        /// </summary>
        private string mExecutePropertyAction(ArslParser arslParser)
        {
            object propertyOwner = mGetPropertyOwner(arslParser.Command);
            PropertyInfo propertyInfo = mGetPropertyInfo(arslParser.Command);

            object result;
            if (arslParser.IsQuery)
            {
                string answer = string.Empty;
                if (propertyOwner == this)
                {
                    result = propertyInfo.GetValue(propertyOwner, null);
                }
                else
                {
                    // For plug-in properties the wrapper already returns text, so the formatting
                    // below turns that text into text once more.
                    result = sTestHarness.InvokeRequired
                     ? sTestHarness.Invoke(new AteDelegate.ObjectObjectPropertyInfo(mInUiWrapPluginPropertyGetInBoilerplateCode),propertyOwner, propertyInfo)
                     : mInUiWrapPluginPropertyGetInBoilerplateCode(propertyOwner, propertyInfo);
                }
                
                if (result != null)
                {
                    answer = mMakeString(result);
                }
                return answer;
            }

            // If we're here, this is a "SET" action
            if (!propertyInfo.CanWrite)
            {
                throw new ArslCommandException("Cannot set read-only property '" + arslParser.Command + "'");
            }
            // A set needs a value. Parameters after the first are ignored.
            if (arslParser.Parameters.Count < 1)
            {
                throw new ArslCommandException("Cannot set property " + propertyInfo.Name + ". Reason: No value specified.");
            }

            // Convert the parameters into the correct types
            object[] convertedParameters = new object[arslParser.Parameters.Count];
            Type propertyType = propertyInfo.PropertyType;

            try
            {
                convertedParameters[0] = mConvertParameter(arslParser.Parameters[0], propertyType);
            }
            catch (Exception e)
            {
                string message = string.Format(BAD_TYPE, arslParser.Parameters[0], propertyType);
                // Unlike the method path, this path appends any non-empty detail, including
                // wrapper messages.
                if (!string.IsNullOrEmpty(e.Message))
                {
                    message += "\n Details: " + e.Message;
                }
                throw new ArslCommandException(message);
            }

            // we'll algorithmically wrap the plug-in in boilerplate code to handle *any* action through
            // ARSL, the same as if the plug-in published it's action itself.
            // In actuality, boilerplate code is only invoked for plug-ins so all other actions
            // go straight to platform method invocation for efficiency.
            if (propertyOwner == this)
            {
                // platform action - be efficient
                propertyInfo.SetValue(propertyOwner, convertedParameters[0], null);
            }
            else
            {
                // plugin action - wrap it
                if (sTestHarness.InvokeRequired)
                {
                    // The argument order here is property, owner, value, which differs from the
                    // getter wrapper's owner-first order. It must match the delegate's signature.
                    sTestHarness.Invoke(new AteDelegate.VoidPropertyInfoObjectObject(mWrapPluginPropertySetInBoilerplateCode), propertyInfo, propertyOwner, convertedParameters[0]);
                }
                else
                {
                    mWrapPluginPropertySetInBoilerplateCode(propertyInfo, propertyOwner, convertedParameters[0]);
                }
            }

            // We don't need to log the response here, since it was already logged on the UI thread.
            return string.Empty;
        }

        /// <summary>
        /// Runs on the UI thread for plug-in methods called through text commands. It gives them
        /// the same bracketing, numbering and call/response logging that the class's own members
        /// have.
        /// </summary>
        private static object mInUiWrapPluginMethodInBoilerplateCode(object methodOwner, MethodInfo methodInfo, object[] convertedParameters)
        {
            // The enter and exit calls are paired through finally, so every exit path restores the
            // harness state, including a throw from the invoked method.
            sTestHarness.RemoteActionEnter();
            // A new sequence number, separate from the one used for the outer text command. A
            // single command therefore produces two numbered log pairs.
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                string message = "Execute plug-in method via ARSL: " + methodOwner + "." + methodInfo.Name + "(";
                foreach(object param in convertedParameters)
                {
                    message += param + ",";
                }
                // The trailing comma is trimmed before the parenthesis is closed. For example,
                // (1,2,) becomes (1,2), and with no arguments the text is just ().
                message = message.TrimEnd(',') + ")"; 
                mLogCall(sequenceNumber, message);

                // Exceptions thrown inside the method arrive wrapped by reflection. The text
                // command entry point recognises that wrapper by its message prefix.
                object result = methodInfo.Invoke(methodOwner, convertedParameters);
                
                string response = string.Empty;
                if (result != null)
                {
                    response = mMakeString(result);
                }
                mLogResponse(sequenceNumber, "<" + response + ">");
                return result;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }

        private static object mInUiWrapPluginPropertyGetInBoilerplateCode(object propertyOwner, PropertyInfo propertyInfo)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                string message = "Execute plug-in property_get via ARSL: " + propertyOwner + "." + propertyInfo.Name + "?";
                mLogCall(sequenceNumber, message);

                object result = propertyInfo.GetValue(propertyOwner, null);

                string response = string.Empty;
                if (result != null)
                {
                    response = mMakeString(result);
                }
                mLogResponse(sequenceNumber, "<" + response + ">");
                // Returns the formatted text, not the raw value, so plug-in property queries
                // always reach the caller as strings.
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }

        private static void mWrapPluginPropertySetInBoilerplateCode(PropertyInfo propertyInfo, object propertyOwner, object value)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                string message = "Execute plug-in property_set via ARSL: " + propertyOwner + "." + propertyInfo.Name + "=" + value;
                mLogCall(sequenceNumber, message);

                propertyInfo.SetValue(propertyOwner, value, null);

                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }

        /// <summary>
        /// The shared converter is tried first. Only when it rejects the type with an argument
        /// error does a local fallback apply, and that fallback handles one type: a list of
        /// permutation terms.
        /// </summary>
        private static object mConvertParameter(object parameter, Type parameterType)
        {
            try
            {
                return RemoteAteUtilities.ConvertParameter(parameter, parameterType);
            }
            catch (ArgumentException)
            {
                if (parameterType == typeof(List<PermutationTerm>))
                {
                    // The list is written flat, as comma-separated variable,value pairs. For
                    // example, "a,1,b,2" gives two terms, (a,1) and (b,2), while "a,1,b" has three
                    // items and is rejected.
                    string[] pairs = parameter.ToString().Split(',');
                    if (pairs.Length % 2 > 0)
                    {
                        throw new ArgumentException("List<Permutation> argument requires variable,value pairs.");
                    }
                    List<PermutationTerm> permutationTerms = new List<PermutationTerm>();
                    for (int i = 0; i < pairs.Length; i += 2)
                    {
                        PermutationTerm point = new PermutationTerm(pairs[i], pairs[i + 1]);
                        permutationTerms.Add(point);
                    }
                    return permutationTerms;
                }

                // Every other type that the shared converter refused is rethrown unchanged.
                throw;
            }
        }
        #endregion ARSL Support
        #endregion Methods

        #region Member functions that acquire the UI thread
        /// <summary>
        /// Each UI-thread handler brackets its work with enter/exit calls to the harness, logs the
        /// call with a fresh sequence number, and logs either the result or the exception under
        /// that same number before rethrowing.
        /// </summary>
        private static bool mInUiLaunched_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try { 
                mLogCall(sequenceNumber, "Launched?");
                bool launched = Settings.GetInstance().TestHarnessLoaded;
                mLogResponse(sequenceNumber, "<" + launched + ">");
                return launched;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static ConfigInfo[] mInUiConfigsInfo_get()
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "ConfigsInfo?");
                #region Execute command

                ConfigInfo[] result = sTestHarness.MakeConfigInfo(true);

                #endregion

                mLogResponse(sequenceNumber, "<" + mICollectionConfigInfoToString(result) + ">");
                return result;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static ExistingResultsAction mInUiExistingResultsAction_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "ExistingResultsAction?");
                #region Execute command
                ExistingResultsAction response = RemoteTestUtils.ExistingResultsAction;
                #endregion
                mLogResponse(sequenceNumber, "<" + response + ">");
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiExistingResultsAction_set(ExistingResultsAction value)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "ExistingResultsAction \"" + value + "\"");
                #region Execute command
                RemoteTestUtils.ExistingResultsAction = value;
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static CustomPromptAction mInUiSignalCheckFailAction_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "SignalCheckFailAction?");
                #region Execute command
                CustomPromptAction response = RemoteTestUtils.RemoteUserSignalCheckFailAction;
                #endregion
                mLogResponse(sequenceNumber, "<" + response + ">");
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiSignalCheckFailAction_set(CustomPromptAction value)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "SignalCheckFailAction \"" + value + "\"");
                #region Execute command
                RemoteTestUtils.RemoteUserSignalCheckFailAction = value;
                // Choosing to continue also sets the evaluator's skip flag to "1". Any other
                // choice sets it to "0".
                Evaluator.Instance.SetVar("SkipSignalCheck", value == CustomPromptAction.UserContinue ? "1" : "0");
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static CustomPromptAction mInUiConnectionPromptAction_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "ConnectionPromptAction?");
                #region Execute command
                CustomPromptAction response = RemoteTestUtils.RemoteUserConnectionPromptAction;
                #endregion
                mLogResponse(sequenceNumber, "<" + response + ">");
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiConnectionPromptAction_set(CustomPromptAction value)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "ConnectionPromptAction \"" + value + "\"");
                #region Execute command
                RemoteTestUtils.RemoteUserConnectionPromptAction = value;
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static Version mInUiApplicationVersion_get()
        {
            UInt64 sequenceNumber = mNextSequenceNumber();
            sTestHarness.RemoteActionEnter();
            try
            {
                mLogCall(sequenceNumber, "ApplicationVersion?");
                #region Execute command
                Version result = sTestHarness.ApplicationVersion;
                #endregion
                mLogResponse(sequenceNumber, "<" + result + ">");
                return result;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static Version mInUiRemoteInterface_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "RemoteInterfaceVersion?");
                #region Execute command
                Version result = REMOTE_INTERFACE_VERSION;
                #endregion
                mLogResponse(sequenceNumber, "<" + result + ">");
                return result;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static string mInUiApplicationName_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "ApplicationName?");
                #region Execute command
                string result = sTestHarness.ApplicationName;
                #endregion
                mLogResponse(sequenceNumber, "<" + result + ">");
                return result;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static LimitSetInfo mInUiLimitSet_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "LimitSet?");
                #region Execute command
                LimitSetInfo limitSetInfo = sTestHarness.ActiveLimitSetInfo;
                #endregion
                mLogResponse(sequenceNumber, "<" + limitSetInfo + ">");
                return limitSetInfo;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private void mInUiLimitSet_set(LimitSetInfo value)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "LimitSet " + value); 
                #region Execute command
                // The limit set is resolved relative to the current project path.
                ActivateLimitSetOptions options = new ActivateLimitSetOptions(value);
                options.Path = ProjectPath;
                sTestHarness.ActivateLimitSet(options);
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static TestInfo[] mInUiAvailableTests_get()
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "AvailableTests?");
                #region Execute command
                TestInfo[] infos = sTestHarness.AvailableTests;
                #endregion
                mLogResponse(sequenceNumber, "<" + mArrayTestInfoToString(infos) + ">");
                return infos;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
		}
        private static StopCondition mInUiObsoleteStopMode_get()
        {
            // this is a temporary solution until StopMode is entirely removed
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "StopCondition?");
                #region Execute command & get response
                StopCondition response = new StopCondition();

                // Maps the newer run-repetition setting back onto the older stop condition. "Once"
                // reports a count of 1, "N times" reports the stored run count, and "manual stop"
                // reports a very large count.
                if (Objects.RunMgr.I.RunEvent.RepetitionDefinition.Name == AteConstants.RUN_UNTIL_ONCE)
                {
                    response.Event = StopCondition.EventType.Repetition;
                    response.Count = 1;
                }
                else if (Objects.RunMgr.I.RunEvent.RepetitionDefinition.Name == AteConstants.RUN_UNTIL_N_TIMES)
                {
                    response.Event = StopCondition.EventType.Repetition;
                    try
                    {
                        // A run count that does not parse as a number is reported as 0 instead of
                        // failing the query.
                        response.Count = long.Parse(Objects.RunMgr.I.GetConfig("RunRep_N Times_NumRuns"));
                    }
                    catch (FormatException)
                    {
                        response.Count = 0;
                    }
                }
                else if (Objects.RunMgr.I.RunEvent.RepetitionDefinition.Name == AteConstants.RUN_UNTIL_MANUAL_STOP)
                {
                    response.Event = StopCondition.EventType.ManualStop;
                    response.Count = 1000000000; // no definition for infinity
                }
                #endregion
                mLogResponse(sequenceNumber, "<" + response + ">");
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiObsoleteStopMode_set(StopCondition value)
        {
            // this is a temporary solution until StopMode is entirely removed
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "StopCondition \"" + value + "\"");
                #region Execute command
                // Any other event type falls through both branches, so the call logs success
                // without changing anything.
                if (value.Event == StopCondition.EventType.Repetition)
                {
                    // Negative counts are clamped to zero first. Zero and one both then select
                    // "run once", so the stored run count is only written for counts of two or
                    // more.
                    if (value.Count < 0)
                        value.Count = 0;

                    if (value.Count <= 1)
                        Objects.RunMgr.I.ActivateRunRepetition(AteConstants.RUN_UNTIL_ONCE);
                    else
                    {
                        // The repetition mode is activated before the count is written.
                        Objects.RunMgr.I.ActivateRunRepetition(AteConstants.RUN_UNTIL_N_TIMES);
                        Objects.RunMgr.I.SetConfig("RunRep_N Times_NumRuns", value.Count.ToString());
                    }
                }
                else if (value.Event == StopCondition.EventType.ManualStop)
                {
                    Objects.RunMgr.I.ActivateRunRepetition(AteConstants.RUN_UNTIL_MANUAL_STOP);
                }
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static string[] mInUiAvailableRunUntilConditions_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "AvailableRunUntilConditions?");
                #region Execute command
                string[] responses = Objects.RunMgr.I.AvailableRunEventOptions.ToArray();
                #endregion
                mLogResponse(sequenceNumber, "<" + responses + ">");
                return responses;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static string mInUiRunRepetition_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "RunRepetition ?");
                #region Execute command
                string response = Objects.RunMgr.I.RunEvent.RepetitionDefinition.Name;
                #endregion
                mLogResponse(sequenceNumber, "<" + response + ">");
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiRunRepetition_set(string value)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "RunRepetition \"" + value + "\"");
                #region Execute command
                Objects.RunMgr.I.ActivateRunRepetition(value);
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static string mInUiRunEventAction_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "RunEventAction ?");
                #region Execute command
                // When run-event actions are disabled, "None" is reported regardless of the stored
                // action, so a client always reads back the state it last set.
                string response = Objects.RunMgr.I.RunEventActionEnabled
                                                         ? Objects.RunMgr.I.RunEventAction.ToString()
                                                         : RunEventActionType.None.ToString();
                #endregion
                mLogResponse(sequenceNumber, "<" + response + ">");
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiRunEventAction_set(string value)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "RunEventAction \"" + value + "\"");
                #region Execute command
                Objects.RunMgr.I.RunEventAction = Objects.RunMgr.I.RunEventActionFromString(value);
                // The enabled flag is derived from the action just parsed. Setting "None"
                // therefore disables actions, and any other value enables them. The setter above
                // then reads back the same value.
                Objects.RunMgr.I.RunEventActionEnabled = Objects.RunMgr.I.RunEventAction != RunEventActionType.None;
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static string[] mInUiAvailableStoreModes_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "AvailableStoreModes?");
                #region Execute command
                List<string> storeModeOptions = new List<string>();
                // The names offered are exactly the store mode enum's names, and their order
                // follows the enum's declared values.
                foreach (Objects.RunMgr.StoreModeType storeMode in Enum.GetValues(typeof(Objects.RunMgr.StoreModeType)))
                {
                    storeModeOptions.Add(storeMode.ToString());

                }
                string[] storeModeOptionArray = storeModeOptions.ToArray();
                #endregion
                mLogResponse(sequenceNumber, "<" + storeModeOptionArray + ">");
                return storeModeOptionArray;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static string mInUiStoreMode_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "StoreMode?");
                #region Execute command
               string response = Objects.RunMgr.I.StoreMode.ToString();
                #endregion
                mLogResponse(sequenceNumber, "<" + response + ">");
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiStoreMode_set(string value)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "StoreMode \"" + value + "\"");
                #region Execute command
                // The name is trimmed before matching. Matching then ignores letter case, so "
                // keepall " and "KeepAll" select the same mode.
                mSelectStoreMode(new SelectStoreModeOptions() { Name = value.Trim() });
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }

        /// <summary>
        /// Finds the store mode whose enum name matches the requested name, ignoring case, and
        /// applies it together with the discard-unsaved flag. At most one mode is set.
        /// </summary>
        private static void mSelectStoreMode(SelectStoreModeOptions options)
        {
            bool storeModeFound = false;
            foreach (Objects.RunMgr.StoreModeType storeModeType in Enum.GetValues(typeof(Objects.RunMgr.StoreModeType)))
            {
                if (storeModeType.ToString().ToLower() == options.Name.ToLower())
                {
                    Objects.RunMgr.I.SetStoreMode(storeModeType, options.DiscardUnsaved);
                    storeModeFound = true;
                    break;
                }
            }
            // An unknown name throws an argument error, and nothing is changed.
            if (!storeModeFound)
            {
                throw new ArgumentException("Store Mode '" + options + "' does not exist.");
            }
        }
        private static bool mInUiRunning_get()
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "Running?");
                #region Execute command
                bool running = sTestHarness.Running;
                #endregion
                mLogResponse(sequenceNumber, "<" + running + ">");
                return running;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
		}
        private static bool mInUiSuppressMessages_get()
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "SuppressMessages?");
                #region Execute command
                bool suppress = UserMsg.RemoteSuppressAllMessages;
                #endregion
                mLogResponse(sequenceNumber, "<" + suppress + ">");
                return suppress;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
		}
        private static void mInUiSuppressMessages_set(bool value)
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "SuppressMessages \"" + value + "\"");
                #region Execute command
                UserMsg.RemoteSuppressAllMessages = value;
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static bool mInUiSuppressSimpleMessages_get()
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "SuppressSimpleMessages?");
                #region Execute command
                bool suppress = UserMsg.RemoteSuppressSimpleMessages;
                #endregion
                mLogResponse(sequenceNumber, "<" + suppress + ">");
                return suppress;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiSuppressSimpleMessages_set(bool value)
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "SuppressSimpleMessages \"" + value + "\"");
                #region Execute command
                UserMsg.RemoteSuppressSimpleMessages = value;
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
		}
        private static void mInUiSuppressDataInputMessages_set(bool value)
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "SuppressDataInputMessages \"" + value + "\"");
                #region Execute command
                UserMsg.RemoteSuppressDataInputMessages = value;
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
		}
        private static bool mInUiSuppressDataInputMessages_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "SuppressDataInputMessages?");
                #region Execute command
                bool suppress = UserMsg.RemoteSuppressDataInputMessages;
                #endregion
                mLogResponse(sequenceNumber, "<" + suppress + ">");
                return suppress;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static MessageEventArgs[] mInUiSuppressedMessages_get()
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "SuppressedMessages?");
                #region Execute command
                MessageEventArgs[] messages = UserMsg.SuppressedMessages;
                #endregion
                mLogResponse(sequenceNumber, "<" + mArrayMessageEventArgsToString(messages) + ">");
                return messages;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
		}
        private static string mInUiProjectPath_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "ProjectPath?");
                #region Execute command
                string projectPath = ProjectManager.Instance.ProjectPath;
                #endregion
                mLogResponse(sequenceNumber, "<" + projectPath + ">");
                return projectPath;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiProjectPath_set(string value)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "ProjectPath \"" + value + "\"");
                #region Execute command
                // Writing this property changes the base directory for user projects. Reading it
                // returns the current project path, which can differ, so a set followed by a get
                // need not return the same string.
                Settings.GetInstance().UserProjectBaseDir = value;
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static bool mInUiDebugMode_get()
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "DebugMode?");
                #region Execute command
                bool isDebug = sTestHarness.UserDebugMode;
                #endregion
                mLogResponse(sequenceNumber, "<" + isDebug + ">");
                return isDebug;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
		}
        private static void mInUiDebugMode_set(bool value)
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "DebugMode \"" + value + "\"");
                #region Execute command
                sTestHarness.UserDebugMode = value;
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
		}
        private static TestPlanOptions mInUiTestPlanSettings_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "TestPlanSettings?");
                #region Execute command
                // Both reading and writing fail when the application has no test plan capability.
                if (!TestPlanMgr.I.CapabilityEnabled)
                    throw new InvalidTestPlanActionException("The target application does not support test plans.");
                TestPlanOptions response = new TestPlanOptions();
                response.TestPlanRunEnabled = TestPlanMgr.I.TestPlanRunEnabled;
                response.SkipCompletedPermutations = TestPlanMgr.I.SkipCompletedPermutations;
                #endregion
                mLogResponse(sequenceNumber, "<" + response + ">");
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiTestPlanSettings_set(TestPlanOptions options)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "TestPlanRunEnabled \"" + options + "\"");
                #region Execute command
                if (!TestPlanMgr.I.CapabilityEnabled)
                    throw new InvalidTestPlanActionException("The target application does not support test plans.");
                TestPlanMgr.I.TestPlanRunEnabled = options.TestPlanRunEnabled;
                TestPlanMgr.I.SkipCompletedPermutations = options.SkipCompletedPermutations;
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiConnectToInstrument(string address)
        {
            // The single-address form is the custom form with the instrument name fixed to
            // "scope".
            mInUiConnectToInstrumentCustom(new ConnectOptions()
                                               {InstrumentName = "scope", InstrumentAddress = address});
        }

        private static void mInUiConnectToInstrumentCustom(ConnectOptions options)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "ConnectToInstrument \"" + options.InstrumentName + "\"\"" + options.InstrumentAddress + "\"");
                #region Execute command
                // There's an assumption built into this right now that the only instrument supported
                // is the primary scope and the only message is Connect.
                sTestHarness.ConnectToInstrument(options.InstrumentName, options.InstrumentAddress);
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static object[] mInUiGetAllOptions(string elementName)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "GetAllOptions " + elementName);
                #region Execute command
                // Element names are compared in trimmed lower case, so client spelling differences
                // in case and surrounding spaces do not matter.
                elementName = elementName.Trim().ToLower();
                // The helper writes the response log entry itself, so nothing more is logged here
                // on success.
                object[] response = mGetAllOptions(sequenceNumber, elementName);
                #endregion
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static object[] mInUiGetAllOptionsForMember(string elementGroupName, string memberName)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "mInUiGetAllOptionsForMember " + elementGroupName + ", " + memberName);
                object[] responses = null;

                #region Execute command
                elementGroupName = elementGroupName.Trim().ToLower();
                if (elementGroupName == "configvalues")
                {
                    string[] options = new string[0];
                    // Run-manager settings are checked first. Only names unknown to the run
                    // manager fall back to the setup-tab config list, which is matched in trimmed
                    // lower case.
                    if (Objects.RunMgr.I.ConfigExists(memberName))
                    {
                        options = Objects.RunMgr.I.GetConfigOptions(memberName);
                    }
                    else
                    {
                        ConfigInfo[] configInfos = sTestHarness.MakeConfigInfo(true);
                        // No break: if several configs match, the last one wins. A name that
                        // matches nothing yields an empty array, not an error.
                        foreach (ConfigInfo configInfo in configInfos)
                        {
                            if (configInfo.Variable.ToLower() == memberName.Trim().ToLower())
                            {
                                options = new string[configInfo.Values.Count];
                                configInfo.Values.CopyTo(options, 0);
                            }
                        }
                    }
                    #endregion

                    mLogResponse(sequenceNumber, "<" + mMakeString(options) + ">");
                    responses = options;
                }
                else
                {
                    throw new ArgumentException("'" + elementGroupName + "' is not a supported element group name for GetAllOptionsMember()");
                }

                return responses;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
                 
        }
        private static object[] mInUiGetCurrentOptions(string elementName)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "GetCurrentOptions " + elementName);
                object[] responses;
                #region Execute command
                elementName = elementName.Trim().ToLower();
                // The run-config-info category answers the same as the "configsinfo" category of
                // GetAllOptions. The other categories here answer the same as GetAllOptions.
                if (elementName == "runconfigsinfo" || elementName == "runconfiginfo")
                {
                    responses = mGetAllOptions(sequenceNumber, "configsinfo");
                }
                else if (elementName == "runeventactionnames" || elementName == "runrepetitionnames" || elementName=="storemodenames")
                {
                    responses = mGetAllOptions(sequenceNumber, elementName);
                }
                else if (elementName == "runeventnames")
                {
                    responses = mGetAllOptions(sequenceNumber, elementName);
                    List<string> primaryAndSecondaryRunEvents = new List<string>((string[])responses);
                    foreach(string secondaryRunEvent in sTestHarness.MakeSecondaryRunEventNames())
                    {
                        // Secondary run events follow the primary list with a "[2]" prefix. For
                        // example, a secondary event "Timer" appears as "[2]Timer".
                        primaryAndSecondaryRunEvents.Add("[2]" + secondaryRunEvent);
                    }
                    responses = primaryAndSecondaryRunEvents.ToArray();
                }
                else if (elementName == "testsinfo")
                {
                    TestInfo[] testInfos = sTestHarness.AvailableTests;

                    string messageResponse = mMakeString(testInfos);
                    mLogResponse(sequenceNumber, "<" + messageResponse + ">");
                    
                    responses = testInfos;
                }
                else
                {
                    throw new ArgumentException("'" + elementName + "' is not a supported element name for GetCurrentOptions()");
                }
                #endregion
                return responses;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }

        }
        /// <summary>
        /// Shared by GetAllOptions and GetCurrentOptions. Each branch logs its own response under
        /// the caller's sequence number, so callers must not log the success response again.
        /// </summary>
        private static object[] mGetAllOptions(UInt64 sequenceNumber, string elementName)
        {
            if (elementName == "configsinfo")
            {
                ConfigInfo[] result = sTestHarness.MakeConfigInfo(true);
                mLogResponse(sequenceNumber, "<" + mICollectionConfigInfoToString(result) + ">");
                return result;
            }
            if (elementName == "officiallimitsetnames")
            {
                string[] result = sTestHarness.MakeLimitSetNames();
                mLogResponse(sequenceNumber, "<" + mMakeString(result) + ">");
                return result;
            }
            if (elementName == "runeventactionnames")
            {
                string[] result = sTestHarness.MakeRunEventActionNames();
                mLogResponse(sequenceNumber, "<" + mMakeString(result) + ">");
                return result;
            }
            if (elementName == "runeventnames")
            {
                string[] result = sTestHarness.MakePrimaryRunEventNames();
                mLogResponse(sequenceNumber, "<" + mMakeString(result) + ">");
                return result;
            }
            if (elementName == "runrepetitionnames")
            {
                string[] result = sTestHarness.MakeRunRepetitionNames();
                mLogResponse(sequenceNumber, "<" + mMakeString(result) + ">");
                return result;
            }
            if (elementName == "storemodenames")
            {
                string[] result = sTestHarness.MakeStoreModeNames();
                mLogResponse(sequenceNumber, "<" + mMakeString(result) + ">");
                return result;
            }

            throw new ArgumentException("'" + elementName + "' is not a supported element name for GetAllOptions()");
        }

        private static int[] mInUiGetPrereqIdsForTest(int testId)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "GetPrereqIdsForTest \"" + testId + "\"");
                #region Execute command
                int[] response = sTestHarness.GetPrereqIdsForTest(testId);
                #endregion
                mLogResponse(sequenceNumber, "<" + mArrayIntToString(response) + ">");
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        /// <summary>
        /// Gathers the worst-case results for one test. When test plans are enabled, a script's
        /// results are stored under its child step ids, so those child ids are searched instead of
        /// the script id itself.
        /// </summary>
        private static MeasurementResult[] mGetResultsForOneTestId(int testId, int maxTrialResults)
        {
            // If a test is composed of a script with child test steps, the measurements generated will have the
            // step's id and not the script's id. In this scenario, we will need to search the database again to retrieve all
            // results of the script's children. 

            // gather all the test ids we'll need to search under
            List<int> testIds = new List<int>();
            if (TestPlanMgr.I.CapabilityEnabled)
            {
                // This replaces the list and does not add to it. With test plans enabled, the
                // parent id is searched only if it is among the children returned.
                testIds = TestPlanMgr.I.GetChildTestIdsForParent(testId);
            }
            else
            {
                testIds.Add(testId);
            }

            List<MeasurementResult> results = new List<MeasurementResult>();
            foreach (int id in testIds)
            {
                // There may be multiple results for testId (post-test steps), return all measurements for this test
                // id in one request.
                results.AddRange(sTestHarness.GetExtremeResults(id, maxTrialResults));
            }

            return results.ToArray();
        }

        /// <summary>
        /// Return the current settings (typically the choice value) of whatever control would be shown on
        /// on the Setup tab for the indicated config variable.
        /// </summary>
        private static string mInUiGetConfig(string configVariable)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "GetConfig \"" + configVariable + "\"");
                #region Execute command
                string response = mGetConfig(configVariable);
                #endregion
                mLogResponse(sequenceNumber, "<" + response + ">");
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
       
        /// <summary>
        /// Set the current settings (typically the choice value) of whatever control would be shown on
        /// on the Setup tab for the indicated config variable.
        /// </summary>
        private static void mInUiSetConfig(string configVariable, string choiceValue)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "SetConfig \"" + configVariable + "\"\"" + choiceValue + "\"");
                #region Execute command
                mSetConfig(configVariable, choiceValue);
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }

        /// <summary>
        /// Lookup order: the special "runevent" name, then run-manager settings, then global config
        /// variables that appear as a config-panel combo or as a setup-tab entry. When internal
        /// variables are exposed, any existing global variable can also be read.
        /// </summary>
        private static string mGetConfig(string configVariable)
        {
            // "runevent" is matched ignoring case. All other names are matched as given.
            if (configVariable.ToLower() == "runevent")
            {
                return Objects.RunMgr.I.RunEvent.ToString();
            }
            if (Objects.RunMgr.I.ConfigExists(configVariable))
            {
               return Objects.RunMgr.I.GetConfig(configVariable);
            }
        
            string badVariableMessage = "The requested variable: '" + configVariable + "'does not exist.";
            // The empty-name check comes after the run-manager lookup, so an empty name reaches
            // that lookup before it is rejected here.
            if (String.IsNullOrEmpty(configVariable))
            {
                throw new InvalidConfigActionException("Variable not specified.");
            }

            // The variable must exist in the global config even if it is then read from the setup
            // tab.
            if (!Config.GetInstance().VariableExists(configVariable))
            {
                throw new InvalidConfigActionException(badVariableMessage);
            }

            bool foundVariable = false;
            OneOfNCombo selectConfigCombo = UserConfigs.GetInstance().GetConfig(configVariable);

            if (selectConfigCombo == null)
            {
                // currently RemoteAte only supports legacy one of n combos, no custom controls.
                // if we don't find the variable in the config panel, we need to look in the setup tab.
                // RemoteAte does not support querying values in setup tab cutom controls.
                foreach (ConfigInfo configInfo in sTestHarness.GetSetupTabConfigInfo(false))
                {
                    if (configInfo.Variable == configVariable)
                    {
                        foundVariable = true;
                        break;
                    }
                }
            }
            else
            {
                // found in the config panel with a legacy combo.
                foundVariable = true;
            }

            string choiceValue;
            // Both sources are read from the global config value, whether the variable was found
            // in a config-panel combo or on the setup tab.
            if (foundVariable || Basics.InternalSettingsMgr.I.ExposeInternalVariables)
            {
                //get value in packages (no need to worry about IR or PlugIn preceences here)
                choiceValue = Config.GetInstance().GetVariable(configVariable);
            }
            else
            {
                throw new InvalidConfigActionException(badVariableMessage);
            }



            return choiceValue;
        }

        /// <summary>
        /// Write counterpart of mGetConfig, with the same lookup order. It also checks debug-only
        /// status and allowed values before writing, and refreshes the custom controls afterwards.
        /// </summary>
        private static void mSetConfig(string configVariable, string choiceValue)
        {
            #region Flat out support for special commands

            if (configVariable.ToLower() == "runevent")
            {
                // The value for "runevent" is "primary[,secondary]". For example, "A,B" activates
                // A as the primary event and B as the secondary one, and anything after a second
                // comma is ignored.
                string[] parts = choiceValue.Split(',');
                Objects.RunMgr.I.ActivatePrimaryRunEvent(parts[0]);
                if (parts.Length > 1)
                {
                    Objects.RunMgr.I.ActivateSecondaryRunEvent(parts[1]);
                }
                return;
            }

            
            if (Objects.RunMgr.I.ConfigExists(configVariable))
            {
                Objects.RunMgr.I.SetConfig(configVariable, choiceValue);
                // Run-manager settings return early, before any debug-mode or value validation and
                // without a control refresh.
                return;
            }
        


            #endregion

            #region Set Setup tab panel controls
            // In 83490, the only control in the Setup Tab is the limit set dropdown list, and it is always
            // displayed, so we just check it to make sure the command is valid, and always perform the
            // command regardless.  When we add more controls to the setup tab, 
            // we will need to add code here to check for controls within the
            // setup tab which are disabled, due, for example, to being hidden 
            // by the advanced configuration panel.
            // However, at that time we will need a means to query the custom setup tab panel from within this class.
            if (string.IsNullOrEmpty(configVariable))
            {
                throw new InvalidConfigActionException("Variable not specified.");
            }
            string badVariableMessage = "The requested variable: '" + configVariable + "'does not exist.";

            if (!Config.GetInstance().VariableExists(configVariable))
            {
                throw new InvalidConfigActionException(badVariableMessage);
            }

            OneOfNCombo control = UserConfigs.GetInstance().GetConfig(configVariable);


            if (control == null)
            {
                // See if the control exists in our list of more native controls on the setup tab.
                // If so we need to verify the choiceValue, and write to it to the
                // real variable directly, and then update the config panel

                bool isSetupTabVariable = false;
                ConfigInfo configInfo = null;
                foreach (ConfigInfo info in sTestHarness.GetSetupTabConfigInfo(false))
                {
                    if (info.Variable == configVariable)
                    {
                        isSetupTabVariable = true;
                        configInfo = info;
                        break;
                    }
                }

                if (!isSetupTabVariable)
                {
                    // as long as "Expose Internal Variables" is checked in the configuration panel,
                    // we can set even "hidden" variables (including system variables maintained in
                    // the framework).
                    if (Basics.InternalSettingsMgr.I.ExposeInternalVariables)
                    {
                        // A hidden variable is written unvalidated and returns before the control
                        // refresh.
                        Config.GetInstance().SetVariable(configVariable, choiceValue);
                        return;
                    }

                    throw new InvalidConfigActionException(badVariableMessage);
                }

                // Debug-only setup-tab variables can be changed only while debug mode is on.
                if (configInfo.DebugOnly && !sTestHarness.UserDebugMode)
                {
                    mThrowCantSetDebugInCompliance(configVariable);
                }

                bool foundMatch = false;
                foreach (string s in configInfo.Values)
                {
                    // A numeric match of a different spelling replaces the requested value with
                    // the listed spelling. For example, "1.0" is stored as "1" when "1" is the
                    // listed value. No break follows, so a later numeric match can replace it
                    // again.
                    bool? compareEqual = StringUtils.CompareNumerically(s, choiceValue);

                    if (compareEqual == true)
                    {
                        // replace fuzzy value with exact target value
                        choiceValue = s;
                    }

                    // A value list containing the user-defined-text marker accepts any value, and
                    // the loop stops at the marker. A marker placed after an earlier value means
                    // only the values before it were compared.
                    if (s == Basics.AteConstants.STR_ACCEPTS_USER_DEFINED_TEXT)
                    {
                        foundMatch = true;
                        break;
                    }

                    if (s == choiceValue)
                    {
                        foundMatch = true;
                        break;
                    }
                }
                if (!foundMatch)
                {
                    mThrowBadConfigValue(configVariable, choiceValue, Basics.AteConstants.STR_DOESNT_ACCEPT_USER_DEFINED_TEXT);
                }

                // set value in global config (packages)
                Config.GetInstance().SetVariable(configVariable, choiceValue);
            }
            else
            {
                if (!sTestHarness.UserDebugMode)
                {
                    // we can't set debug variables in compliance
                    if (control.DebugOnly)
                    {
                        mThrowCantSetDebugInCompliance(configVariable);

                    }
                }
                try
                {
                    // The combo does its own validation, and its argument error is reported as a
                    // bad config value with the combo's reason attached.
                    control.SetValue(choiceValue);
                }
                catch(ArgumentException e)
                {
                    mThrowBadConfigValue(configVariable, choiceValue, e.Message);
                }
            }

            // Reached by both the setup-tab path and the combo path, so the UI shows the newly
            // written value.
            sTestHarness.RefreshCustomControls();
            #endregion
        }
        
        /// <summary>
        /// 0ne or more indices that together will cause the successful selection of every test into InfiniiScan to run.
        /// </summary>
        private static int[] mInUiSelectedTests_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "SelectedTests?");
                #region Execute command
                // Returns the ids of the selected tests.
                int[] response = sTestHarness.SelectedTestIDs.ToArray();
                #endregion
                mLogResponse(sequenceNumber, "<" + mMakeString(response) + ">");
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiSelectedTests_set(int[] value)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "SelectedTests " + mIEnumerableIntToString(value));
                #region Execute command
                // The array is copied into a new list, so later changes the client makes to its
                // array do not affect the selection.
                sTestHarness.SelectTests(new List<int>(value));
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static int mInUiNumRuns_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "NumRuns?");
                #region Execute command
                // Reads the stored count even when the repetition mode is not "N times". A
                // non-numeric stored value throws back to the client.
                int response = int.Parse(Objects.RunMgr.I.GetConfig("RunRep_N Times_NumRuns"));
                #endregion
                mLogResponse(sequenceNumber, "<" + response + ">");
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiNumRuns_set(int value)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "NumRuns " + value);
                #region Execute command
                // Only the stored count changes. The repetition mode stays as it was.
                Objects.RunMgr.I.SetConfig("RunRep_N Times_NumRuns", value.ToString());
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static bool mInUiRepetitionPause_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "RepetitionPause?");
                #region Execute command
                bool response = Objects.RunMgr.I.RepetitionPause;
                #endregion
                mLogResponse(sequenceNumber, "<" + response + ">");
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiRepetitionPause_set(bool value)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "RepetitionPause " + value);
                #region Execute command
                Objects.RunMgr.I.SetConfig("RunRep_N Times_RepetitionPause", value.ToString());
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static EmailInfo mInUiRunEmail_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "Email?");
                #region Execute command
                EmailInfo info = Objects.RunMgr.I.Email;
                #endregion
                mLogResponse(sequenceNumber, "<" + info + ">");
                return info;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiRunEmail_set(EmailInfo value)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "Email " + value);
                #region Execute command
                // Validation runs before anything is stored. An invalid address set therefore
                // leaves the earlier email settings untouched.
                value.Validate();
                Objects.RunMgr.I.ConfigureEmail(value.To, value.From, value.Server);
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static bool mInUiRunEmailEnabled_get()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "EmailEnabled?");
                #region Execute command
                bool response = Objects.RunMgr.I.EmailEnabled;
                #endregion
                mLogResponse(sequenceNumber, "<" + response + ">");
                return response;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiRunEmailEnabled_set(bool value)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "EmailEnabled " + value);
                #region Execute command
                Objects.RunMgr.I.EmailEnabled = value;
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiRun()
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "Run");
                #region Execute command
                // An empty selection is rejected here so a run never starts with no tests.
                if (sTestHarness.SelectedTestIDs.Count == 0)
                {
                    throw new InvalidConfigurationException("No tests selected. Set the SelectedTests property before running.");
                }
                sTestHarness.RunSelectedTests();
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiRunCustom(RunOptions options)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            // These three global settings are overridden only for this run. They are captured
            // before the try block so that finally can restore them even when the run throws.
            bool wasInverted = Utils.InvertScreenShots;
            bool oldStopOnAbort = Objects.RunMgr.I.StopRunOnTestAbort;
            AutoRecoveryType saveAutoRecoveryDataMode = Settings.GetInstance().AutoRecoveryDataMode;
            try
            {
                mLogCall(sequenceNumber, "RunCustom \"" + options + "\"");
                #region Execute command
                // Failure conditions trump results
                if (sTestHarness.SelectedTestIDs.Count == 0)
                {
                    throw new InvalidConfigurationException("No tests selected. Set the SelectedTests property before running.");
                }

                // The overrides are applied after the selection check. A rejected run therefore
                // never changes them, and the restore in finally is then a no-op.
                Utils.InvertScreenShots = options.InvertScopeDisplay;
                Objects.RunMgr.I.StopRunOnTestAbort = options.StopRunIfTestAborts;
                Settings.GetInstance().AutoRecoveryDataMode = options.AutoRecoverySave;
                sTestHarness.RunSelectedTests();
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                Objects.RunMgr.I.StopRunOnTestAbort = oldStopOnAbort;
                Utils.InvertScreenShots = wasInverted;
                Settings.GetInstance().AutoRecoveryDataMode = saveAutoRecoveryDataMode;

                sTestHarness.RemoteActionExit();
            }
        }
        private static bool mInUiStop()
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "Stop");
                #region Execute command
                bool stopping = sTestHarness.Stop();
                #endregion
                mLogResponse(sequenceNumber, "<" + stopping + ">");
                return stopping;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
		}
        private static FileStream mInUiGetRemoteFile(String remoteFileFullPath)
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "GetRemoteFile \"" + remoteFileFullPath + "\"");
                #region Execute command
                // Paths are resolved against the project directory. Files that do not resolve, or
                // that resolve outside that directory, are refused before any file is opened.
                string projectDir = Settings.GetInstance().ProjectDir;
                string localFile = Utils.GetFile(projectDir, remoteFileFullPath);

                if (localFile == null)
                {
                    throw new ArgumentException("The file: " + remoteFileFullPath + "\r\ndoes not exist.");
                }
                if (!mIsInsideDirectory(projectDir, localFile))
                {
                    throw new ArgumentException("The file: " + remoteFileFullPath + "\r\nis outside the project directory.");
                }
                // The stream belongs to the caller, who must close it. Read sharing leaves the
                // file readable by the application while the stream is open.
                FileStream contents = new FileStream(localFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                #endregion
                // Logging reads the entire stream into text and then rewinds it to position 0, so
                // the caller still receives the stream from the start.
                mLogResponse(sequenceNumber, "<" + mMakeString(contents) + ">");
                return contents;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
		}

        private static ResultContainer mInUiGetResultsCustom(ResultOptions options)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "GetResultsCustom \"" + options + "\"");
                #region Execute command
                ResultContainer container = new ResultContainer();
                List<MeasurementResult> testIdResults = new List<MeasurementResult>();

                //All tests get results
                bool haveTestIds = options.TestIds.Length > 0;
                if (!haveTestIds)
                {
                    options.TestIds = sTestHarness.GetAllResultTestIds().ToArray();
                }
                //Either all tests or specific testIds.
                foreach (int testId in options.TestIds)
                {
                    MeasurementResult[] testResults = mGetResultsForOneTestId(testId, options.MaxTrialsPerTest);
                    foreach (MeasurementResult result in testResults)
                    {
                        testIdResults.Add(result);
                    }
                }
                container.mWorstResults = testIdResults.ToArray();
                if (options.IncludeCsvData)
                {
                    //Generate container csv subset based on TestID search criteria:
                    if (haveTestIds)
                    {
                        StringBuilder testIdResultsCsv = new StringBuilder();
                        List<int> testIdsList = new List<int>(options.TestIds);
                        // The CSV text is split on newlines. Rows whose first column is not an
                        // integer, such as the header or blank lines, are skipped through the
                        // format exception.
                        string[] csvRows = sTestHarness.GetCsvResults().Split('\n');
                        foreach (string csvRow in csvRows)
                        {
                            string[] csvCols = csvRow.Split(',');
                            try
                            {
                                int rowId = int.Parse(csvCols[0]);

                                // If a test is composed of a script with child test steps, the measurements generated will have the
                                // step's id and not the script's id. In this scenario, we'll need to search the CSV rows for the script's
                                // children ids, not the script's id.
                                if (TestPlanMgr.I.CapabilityEnabled)
                                {
                                    // With test plans enabled, each row's step id is mapped to its
                                    // parent script id so that rows match the ids the client asked
                                    // for.
                                    rowId = TestPlanMgr.I.GetParentIdForChild(rowId);
                                }
                                if (testIdsList.Contains(rowId))
                                {
                                    // Kept rows are trimmed and rejoined with CRLF line endings.
                                    testIdResultsCsv.Append(csvRow.Trim() + "\r\n");
                                }
                            }
                            catch (FormatException)
                            {
                                //Empty line or row header.  Do nothing with it.
                            }
                        }
                        container.mCsvResults = testIdResultsCsv.ToString();
                    }
                        // Just give them the CSV data.
                    else
                        container.mCsvResults = sTestHarness.GetCsvResults();
                }

                if (options.IncludeXmlData) container.mXmlResults = sTestHarness.ResultsXML;
                #endregion
                mLogResponse(sequenceNumber, "<" + container + ">");
                return container;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiClearAllResults()
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "ClearAllResults");
                #region Execute command
                sTestHarness.ClearAllResults();
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
		}

        /// <summary>
        /// The current project path is used as the base directory. The new project is therefore
        /// saved next to the current one.
        /// </summary>
        private static string mInUiSaveProject(string projectName)
        {
            // use the current project path as the base dir;
            // this maintains the old API behavior.
            return mInUiSaveProjectCustom(
                new SaveProjectOptions(){Name = projectName, BaseDirectory = ProjectManager.Instance.ProjectPath});
        }
        
        private static string mInUiSaveProjectCustom(SaveProjectOptions options)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                // The name is required. A missing base directory defaults to the current project
                // path. Both checks run before the call is logged, so the log shows the defaults
                // already filled in.
                if (String.IsNullOrEmpty(options.Name)) throw new ArgumentException("SaveProject aborted. Reason: You must specify a name for the project.");
                if (String.IsNullOrEmpty(options.BaseDirectory)) options.BaseDirectory = ProjectManager.Instance.ProjectPath;
                mLogCall(sequenceNumber, "SaveProject \"" + options + "\"");
                #region Execute command
                string projectSaveDir = Path.GetDirectoryName(options.FullPath);

                // an existing directory other than the current project directory may only be overwritten on request
                if (Directory.Exists(projectSaveDir)
                    && projectSaveDir != Settings.GetInstance().UserProjectDir
                    && !options.OverwriteExisting)
                {
                    throw new InvalidConfigurationException(
                        "The project directory: " + projectSaveDir +
                        " already exists. Use another name or use SaveProjectCustom to enable overwriting existing projects.");
                }

                // The three settings tell the harness where and under what name to save. They must
                // be set before SaveProject is called.
                Settings.GetInstance().UserProjectBaseDir = options.BaseDirectory;
                Settings.GetInstance().UserProjectDir = Path.GetDirectoryName(options.FullPath);
                Settings.GetInstance().UserProjectName = options.Name;

                sTestHarness.SaveProject();

                // Success is judged by the presence of the project file afterwards, not by the
                // harness call.
                if (!File.Exists(options.FullPath))
                {
                    throw new InvalidConfigurationException("Failed to save project: " + options.FullPath + ".");
                }

                string result = options.FullPath;
                #endregion
                mLogResponse(sequenceNumber, "<" + result + ">");
                return result;
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiOpenProject(string projectName)
        {
            // construct the "ate project" object, calculate the project dir implied when myProject.proj was saved.
            string fullPath = Path.Combine(Path.Combine(ProjectManager.Instance.ProjectPath, projectName), projectName);
            mInUiOpenProjectCustom(new OpenProjectOptions() { FullPath = fullPath});
        }
        private static void mInUiOpenProjectCustom(OpenProjectOptions options)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            
            // override setting to prevent prompting user.
            bool restoreSelectionSetting = ProjectManager.Instance.RestoreSavedTestSelection;
            try
            {
                mLogCall(sequenceNumber, "OpenProjectCustom \"" + options + "\"");
                #region Execute command

                if (String.IsNullOrEmpty(options.FullPath)) throw new ArgumentException("OpenProject aborted. Reason: You must specify the full path to the main project file (.proj).");

                // Overridden for this open only, so the client decides whether the saved test
                // selection is restored instead of being prompted.
                ProjectManager.Instance.RestoreSavedTestSelection = options.UseSavedTestSelection;

                // A false return from the harness becomes an exception, so the client always
                // learns that the open failed.
                bool wasLoaded = sTestHarness.OpenProject(options.FullPath, options.DiscardUnsaved);
                if (!wasLoaded)
                {
                    throw new InvalidConfigurationException("Failed to open project: " + options.FullPath );
                }
                #endregion
                mLogResponse(sequenceNumber, "<>");
                
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                ProjectManager.Instance.RestoreSavedTestSelection = restoreSelectionSetting; 
                sTestHarness.RemoteActionExit();
            }
        }
        private static void mInUiNewProject(bool discardUnsavedSettingsAndResults)
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            // Saved and restored around the new-project call in the same way as the open path.
            bool restoreSelectionSetting = ProjectManager.Instance.RestoreSavedTestSelection;

            try
            {
                mLogCall(sequenceNumber, "NewProject " + discardUnsavedSettingsAndResults);
                #region Execute command
                sTestHarness.CreateNewDevice(discardUnsavedSettingsAndResults);
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                ProjectManager.Instance.RestoreSavedTestSelection = restoreSelectionSetting;
                sTestHarness.RemoteActionExit();
            }
		}

        private static void mInUiActivateLimitSetCustom(ActivateLimitSetOptions options)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "ActivateLimitSetCustom " + options);
                #region Execute command
                sTestHarness.ActivateLimitSet(options);
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }

        private static void mInUiSelectStoreModeCustom(SelectStoreModeOptions options)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "SelectStoreModeCustom \"" + options + "\"");
                #region Execute command
                mSelectStoreMode(options);
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }

        private static void mInUiSendScpiCommand(string command)
        {
            mInUiSendScpiCommandCustom(new SendScpiCommandOptions() { Command = command });
        }

        private static void mInUiSendScpiCommandCustom(SendScpiCommandOptions options)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "SendScpiCommandCustom \"" + options + "\"");
                #region Execute command
                // An empty command is rejected before anything is sent to the instrument.
                if (String.IsNullOrEmpty(options.Command)) throw new ArgumentException("SendScpiCommand aborted. Reason: You must specify the command to send.");
                sTestHarness.SendScpiCommand(options);
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }

        private static string mInUiSendScpiQuery(string Query)
        {
            string response = mInUiSendScpiQueryCustom(new SendScpiQueryOptions() { Query = Query });
            return response;
        }

        private static string mInUiSendScpiQueryCustom(SendScpiQueryOptions options)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "SendScpiQueryCustom \"" + options + "\"");
                #region Execute command
                if (String.IsNullOrEmpty(options.Query)) throw new ArgumentException("SendScpiQuery aborted. Reason: You must specify the Query to send.");
                string response = sTestHarness.SendScpiQuery(options);
                #endregion
                // The query reply is not written to the log. Only completion is logged.
                mLogResponse(sequenceNumber, "<>");

                return response;
                
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }

		private static void mInUiHide()
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "Hide");
                #region Execute command
                // Hiding minimizes the main window rather than making it invisible. Show restores
                // it to its normal state.
                sTestHarness.WindowState = FormWindowState.Minimized;
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
		}

		private static void mInUiShow()
		{
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "Show");
                #region Execute command
                sTestHarness.WindowState = FormWindowState.Normal;
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
		}

        private static void mInUiExit(bool discardUnsavedChangesAndResults, bool restorePreviousScopeSetup)
        {
            sTestHarness.RemoteActionEnter();
            UInt64 sequenceNumber = mNextSequenceNumber();
            try
            {
                mLogCall(sequenceNumber, "Exit");
                #region Execute command
                sTestHarness.ExitApp(discardUnsavedChangesAndResults, restorePreviousScopeSetup);
                #endregion
                mLogResponse(sequenceNumber, "<>");
            }
            catch (Exception e)
            {
                mLogResponse(sequenceNumber, "Threw exception: " + e);
                throw;
            }
            finally
            {
                sTestHarness.RemoteActionExit();
            }
        }
        #endregion Member functions that acquire the UI thread

        #region Error checking methods

        private static void mThrowCantSetDebugInCompliance(string configName)
        {
            string ex = "You may not set debug-only variable: '" + configName + "' while in Compliance mode";
            throw new InvalidConfigActionException(ex);
        }

        private static void mThrowBadConfigValue(string configName, string choiceValue, string reason)
        {
            string ex;
            ex = "The requested value: '" + choiceValue + "' is not valid for variable: '" + configName + "'.";

            if (!String.IsNullOrEmpty(reason))
            {
                ex += "\n" + reason;
            }

            throw new InvalidConfigActionException(ex);
        }

        /// <summary>
        /// Placeholder {0} is the raw parameter text and {1} is the target type.
        /// </summary>
        private const string BAD_TYPE = "Bad input parameter: '{0}' cannot be converted to type '{1}'.";
        /// <summary>
        /// Message prefix of reflection's wrapper exception. It is used to detect wrapped errors
        /// and unwrap them for text clients.
        /// </summary>
        private const string GENERIC_EXCEPTION_PREFIX = "Exception has been thrown";
        #endregion Error checking methods

        #region Logging RPI method
        private static UInt64 sRpiSequenceNumber = 0;
        /// <summary>
        /// Numbers start at 1 and increase by one for each logged request, which pairs each call
        /// line with its response line in the log. All callers run on the UI thread, or call in
        /// from there.
        /// </summary>
        private static UInt64 mNextSequenceNumber()
        {
            return ++sRpiSequenceNumber;
        }
        private static void mLogCall(UInt64 sequenceNumber, string action)
        {
            mLog(UserMsg.LOG_CODE_REMOTE_PROGRAMMING_INTERFACE_CALL, sequenceNumber, action);
        }
        private static void mLogResponse(UInt64 sequenceNumber, string action)
        {
            mLog(UserMsg.LOG_CODE_REMOTE_PROGRAMMING_INTERFACE_RESPONSE, sequenceNumber, action);
        }
        private static void mLog(string logCode, UInt64 sequenceNumber, string action)
        {
            // Log line format: "<code> <sequence> <text>". For example, "<call code> 7 Running?"
            // is later answered by "<response code> 7 <True>".
            UserMsg.WriteToLog(logCode + " " + sequenceNumber + " " + action);
        }
        #endregion Logging RPI method

        #region Support Methods
        /// <summary>
        /// Both paths are made absolute and compared by prefix, ignoring case. A trailing separator
        /// is forced onto the base so that a sibling such as "C:\ProjX" is not treated as inside
        /// "C:\Proj". An empty base means the current directory.
        /// </summary>
        private static bool mIsInsideDirectory(string baseDir, string path)
        {
            string basePath = Path.GetFullPath(String.IsNullOrEmpty(baseDir) ? "." : baseDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        #region mArrayToString
        private static string mArrayStringToString(IEnumerable<string> strings)
        {
            if (strings == null)
            {
                return string.Empty;
            }

            string message = string.Empty;
            foreach (string element in strings)
            {
                message += element + ",";
            }
            message = message.TrimEnd(',');
            if (String.IsNullOrEmpty(message)) message = "<none>";
            return message;

        }
        private static string mArrayIntToString(IEnumerable<int> ints)
        {
            if (ints == null)
            {
                return string.Empty;
            }

            string message = string.Empty;
            foreach (int element in ints)
            {
                message += element + ",";
            }
            message = message.TrimEnd(',');
            if (String.IsNullOrEmpty(message)) message = "<none>";
            return message;

        }
        private static string mArrayMessageEventArgsToString(IEnumerable<MessageEventArgs> args)
        {
            if (args == null)
            {
                return string.Empty;
            }

            string message = string.Empty;
            foreach (MessageEventArgs args1 in args)
            {
                message += args1 + " ";
            }
            message = message.TrimEnd();
            if (String.IsNullOrEmpty(message)) message = "<none>";
            return message;
        }
        private static string mArrayMeasurementResultToString(IEnumerable<MeasurementResult> collection)
        {
            if (collection == null)
            {
                return string.Empty;
            }

            string message = string.Empty;
            foreach (MeasurementResult result in collection)
            {
                message += result + "; ";
            }
            message = message.TrimEnd('\n');
            message = message.TrimEnd('\r');
            if (String.IsNullOrEmpty(message)) message = "<none>";
            return message;
        }
        private static string mArrayTestInfoToString(IEnumerable<TestInfo> collection)
        {
            if (collection == null)
            {
                return string.Empty;
            }

            string message = string.Empty;
            foreach (TestInfo element in collection)
            {
                message += element;
            }
            message = message.TrimEnd('\n');
            message = message.TrimEnd('\r');
            if (String.IsNullOrEmpty(message)) message = "<none>";
            return message;

        }
        private static string mICollectionConfigInfoToString(IEnumerable<ConfigInfo> collection)
        {
            if (collection == null)
            {
                return string.Empty;
            }

            string message = string.Empty;
            foreach (ConfigInfo element in collection)
            {
                message += element + "\r\n";
            }
            message = StringUtils.TrimEnd(message, "\r\n");
            if (String.IsNullOrEmpty(message)) message = "<none>";
            return message;

        }
        private static string mICollectionPermutationTermToString(ICollection<PermutationTerm> collection)
        {
            if (collection == null)
            {
                return string.Empty;
            }

            string message = string.Empty;
            foreach (PermutationTerm pteElement in collection)
            {
                message += pteElement + ",";
                message = message.TrimEnd(',');
            }
            if (String.IsNullOrEmpty(message)) message = "<none>";
            return message;
            
        }
        /// <summary>
        /// Flattens a reply value into one line. Known collection types are joined element by
        /// element. A file stream is read in full and rewound. Any other value uses its ToString.
        /// </summary>
        private static string mMakeString(object obj)
        {
            string output;
            if (obj is MeasurementResult[])
            {
                output = mArrayMeasurementResultToString(obj as MeasurementResult[]);
            }
            else if (obj is string[])
            {
                output = mArrayStringToString(obj as string[]);
            }
            else if (obj is ReadOnlyCollection<int>)
            {
                output = mArrayIntToString(obj as ReadOnlyCollection<int>);
            }
            else if (obj is ConfigInfo[])
            {
                output = mICollectionConfigInfoToString(obj as ConfigInfo[]);
            }
            else if (obj is TestInfo[])
            {
                output = mArrayTestInfoToString(obj as TestInfo[]);
            }
            else if (obj is ReadOnlyCollection<MessageEventArgs>)
            {
                output = mArrayMessageEventArgsToString(obj as MessageEventArgs[]);
            }
            else if (obj is FileStream)
            {
                // BeginVisuals is an entire report file
                FileStream stream = obj as FileStream;
                StreamReader sr = new StreamReader(stream);
                output = sr.ReadToEnd();
                // The stream is rewound after reading so the caller receives it from the start.
                stream.Position = 0;
            }
            else if (obj is ICollection<PermutationTerm>)
            {
                output = mICollectionPermutationTermToString(obj as ICollection<PermutationTerm>);
            }
            else if (obj is int[])
            {
                output = mIEnumerableIntToString(obj as int[]);
            }
            else
            {
                output = obj.ToString();
            }
            // replace newline characters with carets
            output = StringUtils.ReplaceLineBreaksWithSpaces(output);
            return output;

        }
        private static string mIEnumerableIntToString(IEnumerable<int> ints)
        {
            string output = string.Empty;
            foreach (int i in ints)
            {
                output += i + ",";
            }

            output = output.TrimEnd(',');
            return output;
        }
        #endregion mArrayToString
        #endregion Support Methods

        #region Delegates
        private delegate ConfigInfo[] ConfigInfoArrayVoidDelegate();
        private delegate CustomPromptAction CustomPromptActionVoidDelegate();
        private delegate EmailInfo EmailInfoVoidDelegate();
        private delegate ExistingResultsAction ExistingResultsActionVoidDelegate();
        private delegate InfiniiSimOptions InfiniiSimOptionsIntDelegate(int scopeChannel);
        private delegate LimitSetInfo LimitSetInfoVoidDelegate();
        private delegate MessageEventArgs[] MessageEventArgsArrayVoidDelegate();
        private delegate ResultContainer ResultContainerResultSpecificationDelegate(ResultOptions options);
        private delegate StopCondition StopModeVoidDelegate();
        private delegate string StringSaveProjectOptionsDelegate(SaveProjectOptions options);
        private delegate string StringSendScpiQueryOptionsDelegate(SendScpiQueryOptions options);
        private delegate TestInfo[] TestInfoArrayVoidDelegate();
        private delegate TestPlanOptions TestPlanOptionsVoidDelegate();
        private delegate Version VersionVoidDelegate();
        private delegate void VoidActivateLimitSetOptions(ActivateLimitSetOptions options);
        private delegate void VoidConnectOptionsDelegate(ConnectOptions options);
        private delegate void VoidCustomPromptActionDelegate(CustomPromptAction action);
        private delegate void VoidEmailInfoDelegate(EmailInfo info);
        private delegate void VoidExistingResultsActionDelegate(ExistingResultsAction action);
        private delegate void VoidIntInfiniiSimOptionsDelegate(int scopeChannel, InfiniiSimOptions settings);
        private delegate void VoidLimitSetInfoDelegate(LimitSetInfo info);
        private delegate void VoidOpenProjectOptionsDelegate(OpenProjectOptions options);
        private delegate void VoidRunSpecificationDelegate(RunOptions options);
        private delegate void VoidSelectStoreModeOptions(SelectStoreModeOptions options);
        private delegate void VoidSendScpiCommandOptionsDelegate(SendScpiCommandOptions options);
        private delegate void VoidStopModeDelegate(StopCondition stopCondition);
        private delegate void VoidTestPlanOptionsDelegate(TestPlanOptions options);
        #endregion Delegates
       
    }
}

namespace ZenriVio
{
    using System;
    using System.Reflection;
    using System.Runtime.ExceptionServices;

    public partial class TestHarness
    {
        /// <summary>
        /// Runs a call on the window's thread, as every RemoteAte member does. Mono's Control.Invoke
        /// wraps what the call throws in a TargetInvocationException, where .NET throws the call's own
        /// exception; this throws the call's own exception, so that a remote client receives it.
        /// </summary>
        public new object Invoke(Delegate method, params object[] args)
        {
            try
            {
                return base.Invoke(method, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
