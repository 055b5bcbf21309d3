using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Agilent.Velmevio.AppFW.Remote;
using Agilent.Velmevio.AppFW.Remote.Exceptions;
using AgtAppUtilClass;
using TestStepLib;
using TestStepLib.Objects;
using TestStepLib.Steps;
using ZenriVio.Events;

namespace ZenriVio
{
	/// <summary>
	/// The test executive. It runs the checked tests: prerequisites first and the order hints'
	/// groups together, after asking what to do with results that already exist; each test's
	/// steps in turn, with the connection prompts its steps ask for; as many repetitions as the
	/// run manager wants. Unavailable and aborted tests are kept in the skipped-test tracker; a
	/// stop (local, remote or a cancelled test) ends the run. The tests' results go to the
	/// compliance reporter through the test list; the images the tests report go out through
	/// ReportNewImage.
	/// </summary>
	public class TestManager : ITestRunner, IConnectionMgr, IRunStatusProvider
	{
		/// <summary>
		/// The tests that reported problems and did not complete in the last run, with the reason.
		/// </summary>
		public class SkippedTests
		{
			private readonly List<KeyValuePair<string, string>> mEntries = new List<KeyValuePair<string, string>>();

			public bool HasEntries
			{
				get { return mEntries.Count > 0; }
			}

			public void Add(Test test, string reason)
			{
				mEntries.Add(new KeyValuePair<string, string>(test.Header.Name, reason));
			}

			public void Clear()
			{
				mEntries.Clear();
			}

			public string Message
			{
				get
				{
					StringBuilder sb = new StringBuilder("The following tests did not complete:\n\n");
					foreach (KeyValuePair<string, string> entry in mEntries)
					{
						sb.Append(entry.Key).Append(":\n    ").Append(entry.Value).Append("\n");
					}
					return sb.ToString();
				}
			}

			public void DisplayMessage()
			{
				UserMsg.Tell(Message, "Tests Not Completed", UserMsg.EMsgType.Warning);
			}
		}

		private const string UNKNOWN_CONNECTION = "UNKNOWN";

		private readonly ComplianceReporter mComplianceReport;
		private readonly TestTree mTestTree;
		private readonly TreeView mTreeView;
		private readonly ISelectedTestIdsProvider mSelectedTests;
		private readonly ImageList mImages;
		private readonly Evaluator mEvaluator;
		private readonly ConnectionDefs mConnectionDefs;
		private readonly TestList mTestList;
		private readonly Form mTestHarness;
		private readonly TestOrderSuggestionGroup[] mOrderGroups;
		private readonly AppEventConnector mAppEventConnector;
		private readonly SkippedTests mSkippedTests = new SkippedTests();

		private CoreResultsManager mCoreResultsManager;
		private bool mRunning;
		private bool mStopRequested;
		private bool mHasCancelledTests;
		private Test mCurrentTest;
		private Test[] mCurrentTestList;
		private XMLWizardPage mPage;

		public event EventHandler TestingComplete;
		public event EventHandler TestCompleted;
		public event EventHandler ProjectChanged;
		public event TestStep.ReportImageHandler ReportNewImage;
		public event TestStep.ReportResultHandler NewResult;

		public TestManager(ComplianceReporter complianceReport, TestTree testTree, TreeView treeView, ISelectedTestIdsProvider selectedTests,
			ImageList images, Evaluator evaluator, ConnectionDefs connectionDefs, TestList testList, Form testHarness,
			TestOrderSuggestionGroup[] orderGroups, AppEventConnector appEventConnector)
		{
			mComplianceReport = complianceReport;
			mTestTree = testTree;
			mTreeView = treeView;
			mSelectedTests = selectedTests;
			mImages = images;
			mEvaluator = evaluator;
			mConnectionDefs = connectionDefs;
			mTestList = testList;
			mTestHarness = testHarness;
			mOrderGroups = orderGroups ?? new TestOrderSuggestionGroup[0];
			mAppEventConnector = appEventConnector;

			mTestList.NewResult += new TestStep.ReportResultHandler(mTestList_NewResult);
			foreach (Test test in mTestList.Tests)
			{
				test.ReportNewImage += new TestStep.ReportImageHandler(mTest_ReportNewImage);
				test.NeedExistingResult += new TestStep.GetExistingResultHandler(mTest_NeedExistingResult);
				test.NeedVerifyConnection += new TestStep.VerifyConnectionHandler(mTest_NeedVerifyConnection);
				test.NeedWizardForm += new TestStep.GetWizardFormHandler(mTest_NeedWizardForm);
			}
		}

		#region Properties
		public CoreResultsManager CoreResultsManager
		{
			set { mCoreResultsManager = value; }
		}

		public bool IsRunning
		{
			get { return mRunning; }
		}

		public bool Running
		{
			get { return mRunning; }
		}

		public bool HasCancelledTests
		{
			get { return mHasCancelledTests; }
		}

		/// <summary>
		/// The tests of the current (or last) run, in run order; null before the first run.
		/// </summary>
		public Test[] CurrentTestList
		{
			get { return mCurrentTestList; }
		}

		public SkippedTests SkippedTestTracker
		{
			get { return mSkippedTests; }
		}

		/// <summary>
		/// The tests the user can run: shown in the tree, allowed by the test filter and available.
		/// </summary>
		public List<Test> AvailableTests
		{
			get
			{
				List<Test> tests = new List<Test>();
				foreach (int id in mTestTree.GetDisplayableTestIds())
				{
					Test test = mTestList.GetTest(id);
					if (test != null && !test.Filtered && test.Available)
					{
						tests.Add(test);
					}
				}
				return tests;
			}
		}
		#endregion

		#region Flow control
		public void InitializeFlowControlVariables()
		{
			mStopRequested = false;
			mHasCancelledTests = false;
			mSkippedTests.Clear();
		}

		/// <summary>
		/// Stops a run: the running test is cancelled and no other test starts. False when nothing
		/// runs.
		/// </summary>
		public bool RemoteStop()
		{
			if (!mRunning)
			{
				return false;
			}
			mStop();
			return true;
		}

		private void mStop()
		{
			mStopRequested = true;
			mHasCancelledTests = true;
			Test test = mCurrentTest;
			if (test != null && !test.IsCancelled())
			{
				test.CancelTest(false);
			}
		}

		/// <summary>
		/// Forgets the physical connection in place, so the next test that needs one prompts for it.
		/// </summary>
		public void ResetCurrentConnection()
		{
			Settings.GetInstance().CurrentConnnection = UNKNOWN_CONNECTION;
		}

		public List<int> GetPrereqIdsForTest(int testId)
		{
			return mTestTree.GetAllPrereqs(testId);
		}
		#endregion

		#region Running
		public void RunCheckedTests()
		{
			RunTests(mSelectedTests.GetCheckedTestList());
		}

		/// <summary>
		/// Runs the tests (IDs) with their prerequisites; returns when the run is over.
		/// </summary>
		public void RunTests(List<int> testIds)
		{
			if (mRunning)
			{
				return;
			}
			InitializeFlowControlVariables();
			List<Test> tests = mMakeRunList(testIds);
			if (tests.Count == 0)
			{
				mCurrentTestList = new Test[0];
				mRaise(TestingComplete);
				return;
			}

			HashSet<int> overwrite;
			if (!mResolveExistingResults(tests, out overwrite))
			{
				return;
			}

			mRunning = true;
			mCurrentTestList = tests.ToArray();
			// The running test's window belongs to the main window; without one (a run driven
			// from code) there is none.
			if (mTestHarness != null)
			{
				mPage = new XMLWizardPage();
				mPage.StopRequested += delegate { mStop(); };
				if (mTestHarness.Visible)
				{
					mPage.Show(mTestHarness);
				}
			}
			try
			{
				RunMgr.I.OnStartingRun();
				mAppEventConnector.StartingRun();
				bool firstTrial = true;
				do
				{
					mAppEventConnector.StartingTrial();
					foreach (Test test in tests)
					{
						if (mStopRequested)
						{
							break;
						}
						mPrepareTrial(test, firstTrial, overwrite);
						mRunTest(test);
						mRaise(TestCompleted);
					}
					firstTrial = false;
				}
				while (!mStopRequested && RunMgr.I.OnTrialComplete());
				RunMgr.I.OnRunComplete();
			}
			finally
			{
				mCurrentTest = null;
				mRunning = false;
				if (mPage != null)
				{
					mPage.Close();
					mPage.Dispose();
					mPage = null;
				}
			}
			mRaise(ProjectChanged);
			mRaise(TestingComplete);
		}

		/// <summary>
		/// The run order: each test after its prerequisites (those without results yet), the tests
		/// of an order-hint group together in the group's order. Tests that aren't available are
		/// skipped.
		/// </summary>
		private List<Test> mMakeRunList(List<int> testIds)
		{
			List<int> ids = new List<int>();
			foreach (int id in testIds)
			{
				foreach (int prereq in mTestTree.GetAllPrereqs(id))
				{
					if (!ids.Contains(prereq) && !testIds.Contains(prereq) && mComplianceReport.GetReportedTest(prereq) == null)
					{
						ids.Add(prereq);
					}
				}
				if (!ids.Contains(id))
				{
					ids.Add(id);
				}
			}

			foreach (TestOrderSuggestionGroup group in mOrderGroups)
			{
				List<int> members = group.TestIds.Where(id => ids.Contains(id)).ToList();
				if (members.Count < 2)
				{
					continue;
				}
				int at = members.Select(id => ids.IndexOf(id)).Min();
				ids.RemoveAll(id => members.Contains(id));
				ids.InsertRange(Math.Min(at, ids.Count), members);
			}

			List<Test> tests = new List<Test>();
			foreach (int id in ids)
			{
				Test test = mTestList.GetTest(id);
				if (test == null)
				{
					continue;
				}
				if (!test.Available)
				{
					mSkippedTests.Add(test, test.Header.DisableReason);
					continue;
				}
				tests.Add(test);
			}
			return tests;
		}

		/// <summary>
		/// For tests that already have results: the remote setting or the user decides whether the
		/// new trials replace them (the IDs in overwrite) or follow them; KeepExisting leaves those
		/// tests out. False when the user cancels the run.
		/// </summary>
		private bool mResolveExistingResults(List<Test> tests, out HashSet<int> overwrite)
		{
			overwrite = new HashSet<int>();
			List<int> existing = tests.Where(t => mComplianceReport.GetReportedTest(t.Header.ID) != null).Select(t => t.Header.ID).ToList();
			if (existing.Count == 0)
			{
				return true;
			}
			ExistingResultsAction action = RemoteTestUtils.ExistingResultsAction;
			if (action == ExistingResultsAction.DefaultResult && RemoteAppUtils.IsRemote)
			{
				action = ExistingResultsAction.KeepBoth;
			}
			switch (action)
			{
				case ExistingResultsAction.OverWrite:
					overwrite.UnionWith(existing);
					return true;
				case ExistingResultsAction.KeepBoth:
					return true;
				case ExistingResultsAction.KeepExisting:
					tests.RemoveAll(t => existing.Contains(t.Header.ID));
					return true;
				default:
					using (ExistingResults dialog = new ExistingResults(mComplianceReport, mImages))
					{
						dialog.SetResultsList(existing, new List<int>());
						if (dialog.ShowDialog(mTestHarness) != DialogResult.OK)
						{
							return false;
						}
						if (dialog.Overwrite)
						{
							overwrite.UnionWith(existing);
						}
					}
					return true;
			}
		}

		/// <summary>
		/// Trial numbering: the first trial of a run replaces the test's results (trial 1) or
		/// follows the trials it has; every later repetition follows the previous trial.
		/// </summary>
		private void mPrepareTrial(Test test, bool firstTrial, HashSet<int> overwrite)
		{
			if (!firstTrial)
			{
				test.ContinueMultiTrial();
				return;
			}
			ReportedTest existing = mComplianceReport.GetReportedTest(test.Header.ID);
			if (existing != null && overwrite.Contains(test.Header.ID))
			{
				mComplianceReport.DeleteResultById(test.Header.ID);
				existing = null;
			}
			test.ResetMultiTrial();
			test.Reset(true);
			if (existing != null)
			{
				test.SyncToResult(existing);
				test.ContinueMultiTrial();
			}
			else
			{
				test.StartMultiTrial();
			}
		}

		/// <summary>
		/// Runs one test's steps; a failing step is retried while the test allows it. A test that
		/// aborts is recorded as skipped (and ends the run if the run manager says so); a cancel
		/// ends the run unless it asks to go on with the next test.
		/// </summary>
		private void mRunTest(Test test)
		{
			mCurrentTest = test;
			if (mPage != null)
			{
				test.StatusChanged += new TestStep.StatusHandler(mPage.Test_StatusChanged);
				mPage.StartTest(test);
			}
			try
			{
				mVerifyConnection(test);
				test.Reset();
				test.StartTest();
				TestStep step = test.CurrentStep();
				while (step != null && !test.IsCancelled())
				{
					if (mPage != null)
					{
						mPage.BeforeStep(step);
					}
					if (!step.PerformStep())
					{
						TestStep retry = test.CanRetryCurrentStep();
						if (retry != null)
						{
							step = retry;
							continue;
						}
					}
					bool last = false;
					step = test.NextStep(ref last);
					if (last)
					{
						break;
					}
				}
				if (test.IsCancelled())
				{
					mHasCancelledTests = true;
					mStopRequested = true;
				}
				test.EndTest();
			}
			catch (Test.UserCancelledTestException e)
			{
				mHasCancelledTests = true;
				if (!e.ContinueNextTest)
				{
					mStopRequested = true;
				}
				test.EndTest();
			}
			catch (Exception e)
			{
				Exception inner = e;
				while (inner.InnerException != null)
				{
					inner = inner.InnerException;
				}
				mSkippedTests.Add(test, inner.Message);
				UserMsg.WriteToLog("Test " + test.Header.Name + " did not complete: " + inner);
				if (RunMgr.I.StopRunOnTestAbort)
				{
					mStopRequested = true;
				}
				test.EndTest();
			}
			finally
			{
				if (mPage != null)
				{
					test.StatusChanged -= new TestStep.StatusHandler(mPage.Test_StatusChanged);
				}
				mCurrentTest = null;
			}
		}
		#endregion

		#region Connections
		/// <summary>
		/// A test starts in the physical connection its header names (StartingConfigTag, a tag of
		/// connections.xml). If another one is in place, the user is shown the connection's
		/// instructions: Next makes it current, Ignore goes on without it, Cancel stops the run.
		/// In a remote run the remote setting answers instead: continue takes the connection,
		/// quit cancels this test and goes on with the next, abort stops the run. A step can ask
		/// for the same check again.
		/// </summary>
		private void mVerifyConnection(Test test)
		{
			string tag = test.Header.StartingConfigTag;
			ConnectionDefinition connection = (mConnectionDefs == null || string.IsNullOrEmpty(tag)) ? null : mConnectionDefs[tag];
			if (connection == null || Settings.GetInstance().CurrentConnnection == connection.Tag)
			{
				return;
			}
			if (RemoteAppUtils.IsRemote)
			{
				switch (RemoteTestUtils.RemoteUserConnectionPromptAction)
				{
					case CustomPromptAction.Suppress:
					case CustomPromptAction.UserContinue:
						connection.SetConfigVariables();
						Settings.GetInstance().CurrentConnnection = connection.Tag;
						return;
					case CustomPromptAction.UserQuit:
						throw new Test.UserCancelledTestException(test, test.Header.Name, true);
					case CustomPromptAction.Abort:
						mStop();
						throw new Test.UserCancelledTestException(test, test.Header.Name);
				}
			}
			using (CheckConnection dialog = new CheckConnection(mEvaluator, test))
			{
				dialog.ConnectionDef = connection;
				if (dialog.ShowDialog(mTestHarness) == DialogResult.Cancel)
				{
					mStop();
					throw new Test.UserCancelledTestException(test, test.Header.Name);
				}
			}
		}

		private void mTest_NeedVerifyConnection(object sender, TestStep.VerifyConnectionEventArgs e)
		{
			if (mCurrentTest != null)
			{
				mVerifyConnection(mCurrentTest);
			}
		}
		#endregion

		#region Test events
		private void mTestList_NewResult(object sender, TestStep.ReportResultArgs e)
		{
			if (NewResult != null)
			{
				NewResult(sender, e);
			}
		}

		private void mTest_ReportNewImage(object sender, TestStep.ReportImageArgs e)
		{
			if (ReportNewImage != null)
			{
				ReportNewImage(sender, e);
			}
		}

		private void mTest_NeedExistingResult(object sender, TestStep.GetExistingResultEventArgs e)
		{
			Test test = mCurrentTest;
			if (test != null)
			{
				e.Result = mComplianceReport.GetReportedTest(test.Header.ID);
			}
		}

		private void mTest_NeedWizardForm(object sender, TestStep.GetWizardFormArgs e)
		{
			e.WizardForm = mPage;
		}

		private void mRaise(EventHandler handler)
		{
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
		#endregion

		#region Export
		/// <summary>
		/// Writes every stored trial of every result as one CSV row: test ID, test name, trial,
		/// actual value, margin, result, then the test's other reported values.
		/// </summary>
		public void ExportToCsvFile(string path)
		{
			using (StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8))
			{
				sw.WriteLine("Test ID,Test Name,Trial,Actual Value,Margin,Result");
				foreach (int id in mComplianceReport.GetAllResultTestIds())
				{
					ReportedTest rt = mComplianceReport.GetReportedTest(id);
					List<string> names = mComplianceReport.GetReportedItemNames(id);
					List<string> extraNames = names.Skip(ComplianceReporter.NUM_COMMON_RESULT_FIELDS).ToList();
					if (extraNames.Count > 0)
					{
						sw.WriteLine(",,,,,," + string.Join(",", extraNames.Select(n => mCsv(n)).ToArray()));
					}
					foreach (ReportedTestTrial trial in rt.ReportedTestTrials.mWorstTrialResults.OrderBy(t => t.TrialNum))
					{
						List<string> row = new List<string>
						{
							id.ToString(),
							mCsv(rt.TestDescription.TestName),
							trial.TrialNumOneBased.ToString(),
							mCsv(trial.SummaryActualValue),
							trial.SummaryDoubleMargin.ToString(System.Globalization.CultureInfo.InvariantCulture),
							trial.SummaryPassed ? "Pass" : "Fail"
						};
						foreach (string name in extraNames)
						{
							ReportedTestTrialItem item = trial.ReportedTestTrialItems.FirstOrDefault(i => i.ActualDescriptor == name);
							row.Add(item == null ? string.Empty : mCsv(string.IsNullOrEmpty(item.ActualText) ? item.ActualValue : item.ActualText));
						}
						sw.WriteLine(string.Join(",", row.ToArray()));
					}
				}
			}
		}

		private static string mCsv(string value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			if (value.IndexOfAny(new char[] { ',', '"', '\n', '\r' }) >= 0)
			{
				return "\"" + value.Replace("\"", "\"\"") + "\"";
			}
			return value;
		}
		#endregion
	}
}
