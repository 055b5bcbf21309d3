using System;
using System.Collections.Generic;
using TestStepLib;
using TestStepLib.Objects;

namespace ZenriVio.Events
{
	/// <summary>
	/// Hands the framework's life-cycle events to the plug-in: every public concrete class of the
	/// plug-in assembly that derives from AppEventSink or implements IHandleAppEvents gets one
	/// instance (made by CreateEventSinks, or at AppStartup if none exist yet), and each event is
	/// passed to all of them in turn.
	/// </summary>
	public class AppEventConnector
	{
		private readonly List<IHandleAppEvents> mSinks = new List<IHandleAppEvents>();
		private System.Windows.Forms.Form mTestHarness;
		private TestManager mTestManager;
		private bool mSinksCreated;

		public AppEventConnector()
		{
		}

		/// <summary>
		/// Creates the plug-in's event handlers (after dropping any earlier ones).
		/// </summary>
		public void CreateEventSinks()
		{
			DisconnectAllEventSinks();
			List<Type> types = CustomTypes.GetPluginTypes(typeof(IHandleAppEvents));
			foreach (Type t in types)
			{
				if (t.GetConstructor(Type.EmptyTypes) != null)
				{
					mSinks.Add((IHandleAppEvents)Activator.CreateInstance(t));
				}
			}
			mSinksCreated = true;
		}

		/// <summary>
		/// Adds a handler the framework made itself.
		/// </summary>
		public void AddEventSink(IHandleAppEvents sink)
		{
			if (!mSinks.Contains(sink))
			{
				mSinks.Add(sink);
			}
		}

		public void DisconnectAllEventSinks()
		{
			mSinks.Clear();
			mSinksCreated = false;
		}

		public void ConnectEvents(System.Windows.Forms.Form testHarness, TestManager testManager)
		{
			mTestHarness = testHarness;
			mTestManager = testManager;
		}

		public void DisconnectEvents(System.Windows.Forms.Form testHarness, TestManager testManager)
		{
			if (mTestHarness == testHarness)
			{
				mTestHarness = null;
			}
			if (mTestManager == testManager)
			{
				mTestManager = null;
			}
		}

		#region Life cycle
		public void AppStartup()
		{
			if (!mSinksCreated)
			{
				CreateEventSinks();
			}
			foreach (IHandleAppEvents sink in mSinks.ToArray())
			{
				sink.OnAppStartup();
			}
		}

		public void AppExit()
		{
			foreach (IHandleAppEvents sink in mSinks.ToArray())
			{
				sink.OnAppExit();
			}
		}

		// The plug-in contract (IHandleAppEvents, AppEventSink) has no handler for the next
		// points of the start-up; no plug-in code runs there.
		public void NeedUserDefinedAppInfo()
		{
		}

		public void SupportLayerLoaded()
		{
		}

		public void AppStarted()
		{
		}

		public void AppShown(bool scopeIsValid)
		{
		}

		public void SavingProject()
		{
		}
		#endregion

		#region Projects
		/// <summary>
		/// Asks every handler whether a project saved by this application version may be loaded:
		/// read and write if all agree, read only if any refuses.
		/// </summary>
		public ProjectAccess LoadingProject(Version appVersion)
		{
			foreach (IHandleAppEvents sink in mSinks.ToArray())
			{
				if (!sink.OnLoadProject(appVersion))
				{
					return ProjectAccess.ReadOnly;
				}
			}
			return ProjectAccess.ReadAndWrite;
		}

		public void ProjectLoaded()
		{
			foreach (IHandleAppEvents sink in mSinks.ToArray())
			{
				sink.OnProjectLoaded();
			}
		}
		#endregion

		#region Runs
		public void StartingRun()
		{
			foreach (IHandleAppEvents sink in mSinks.ToArray())
			{
				sink.OnStartingRun();
			}
		}

		public void StartingTrial()
		{
			foreach (IHandleAppEvents sink in mSinks.ToArray())
			{
				sink.OnStartingTrial();
			}
		}

		public void StartingPermutation()
		{
			foreach (IHandleAppEvents sink in mSinks.ToArray())
			{
				sink.OnStartingPermutation();
			}
		}
		#endregion

		#region Settings
		public void UserDebugModeChanged(bool isDebugMode)
		{
			foreach (IHandleAppEvents sink in mSinks.ToArray())
			{
				sink.OnUserDebugModeChanged(isDebugMode);
			}
		}

		/// <summary>
		/// Only AppEventSink handlers take configuration-control changes.
		/// </summary>
		public void ControlChanging(OneOfNCombo combo)
		{
			foreach (IHandleAppEvents sink in mSinks.ToArray())
			{
				AppEventSink appSink = sink as AppEventSink;
				if (appSink != null)
				{
					appSink.OnControlChanging(combo);
				}
			}
		}
		#endregion
	}
}
