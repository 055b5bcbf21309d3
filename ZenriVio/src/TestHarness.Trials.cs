/*
 * Handles four jobs for the test harness form: deleting trials from the results view, building
 * option-name arrays for run settings, connecting to the scope, and sending SCPI commands and
 * queries. To delete a trial, the Delete key or the menu reaches mDeleteTrial. It takes a trial
 * picked in a dialog on the summary tab, or the trial on the selected tab. mDeleteTrialImpl then
 * validates it, may offer the other results from the same trial, asks for confirmation and hands
 * the pairs to mDeleteTrials to remove, save and refresh. The SCPI methods override a shared
 * connection's timeout only for the length of one call.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ZenriVio.Forms;
using ZenriVio.Framework;
using ZenriVio.Events;
using AgtAppUtilClass;
using Agilent.Velmevio.AppFW.Remote;
using Agilent.Velmevio.AppFW.Basics;
using static AgtAppUtilClass.Utils;
using AgtAppUtilClass.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using System.Threading;
using TestStepLib;
using TestStepLib.Objects;
using TestStepLib.Customizations;


namespace ZenriVio
{
    /// <summary>
    /// Implements UI for ATE application.
    /// </summary>
    public partial class TestHarness : System.Windows.Forms.Form, IMRUClient, IFrameworkExtension, IAnalysis, ITests
    {
        private void chkRunUntilEmail_CheckedChanged(object sender, System.EventArgs e)
        {
            // Copies the checkbox state straight into the shared RunMgr singleton, so email on
            // run-until follows the UI at once.
            RunMgr.I.EmailEnabled = chkRunUntilEmail.Checked;
        }

        public string[] MakeLimitSetNames()
        {
            // ToArray gives callers a new array, so changes they make to it do not reach the limit
            // model's collection.
            string[] names = LimitModel.OfficialLimitSetNames.ToArray();
            return names;
        }

        public string[] MakeRunEventActionNames()
        {
            // The option lists belong to RunMgr; returning a new array keeps callers from editing
            // the manager's list through the result.
            List<string> names = RunMgr.I.RunEventActionOptions;
            return names.ToArray();
        }

        public string[] MakePrimaryRunEventNames()
        {
            List<string> names = RunMgr.I.PrimaryRunEventOptions;
            return names.ToArray();
        }

        public string[] MakeSecondaryRunEventNames()
        {
            List<string> names = RunMgr.I.SecondaryRunEventOptions;
            return names.ToArray();
        }

        public string[] MakeRunRepetitionNames()
        {
            List<string> names = RunMgr.I.RunUntilRepetitionOptions;            
            return names.ToArray();
        }

        public string[] MakeStoreModeNames()
        {
            List<string> names = new List<string>();
            // The array holds one entry per value returned by Enum.GetValues, each turned into
            // text with ToString, so a mode can be parsed back from its entry.
            foreach (RunMgr.StoreModeType val in Enum.GetValues(typeof(RunMgr.StoreModeType)))
            {
                names.Add(val.ToString());
            }

            return names.ToArray();
        }

        private void tabTrialDetails_KeyUp(object sender, KeyEventArgs e)
        {
            // The Delete key on the trial tabs runs the same handler as the delete menu command.
            if (e.KeyCode == Keys.Delete)
            {
                mDeleteTrial(sender, e);
            }

        }

        private void mDeleteTrial(object sender, EventArgs e)
        {
            // The summary tab shows no single trial, so the user picks one from a dialog; any
            // other tab deletes the trial it displays.
            if (tabTrialDetails.SelectedTab.Text == SUMMARY_TAB_CAPTION)
            {
                mDeleteAnyTrial(sender, e);
            }
            else
            {
                mDeleteSelectedTrial();
            }
            
        }

        private void mDeleteSelectedTrial()
        {
            // Permission and single-selection checks must come first, because SelectedIndices[0]
            // below would throw when nothing is selected.
            if (!mIsTrialDeletionAllowed())
            {
                return;
            }
            // The list item's Tag carries its ReportedTest; any other tag aborts quietly.
            ReportedTest test = lstResults.Items[lstResults.SelectedIndices[0]].Tag as ReportedTest;
            if (test == null)
            {
                return;
            }
            // A trial tab carries its ReportedTestTrial in Tag; a tab without one ends the
            // deletion here.
            ReportedTestTrial trial = tabTrialDetails.TabPages[tabTrialDetails.SelectedIndex].Tag as ReportedTestTrial;
            if (trial == null)
            {
                return;
            }

            // TrialNum is passed as the zero-based number that mDeleteTrialImpl expects.
            mDeleteTrialImpl(test, trial.TrialNum, trial);
        }

        private void mDeleteAnyTrial(object sender, EventArgs e)
        {
            DialogResult dlgres;

            if (!mIsTrialDeletionAllowed())
            {
                return;
            }
            ReportedTest test = lstResults.Items[lstResults.SelectedIndices[0]].Tag as ReportedTest;
            if (test == null)
            {
                return;
            }
            // Lists the trials of the selected test, using its reported item names as the column
            // headings.
            DeleteTrialDialog selectDialog = new DeleteTrialDialog();
            selectDialog.ColumnHeadings = mComplianceReport.GetReportedItemNames(test.TestDescription.TestID);
            selectDialog.Instructions = "Please select a single trial to delete:";
            selectDialog.NumColumns = selectDialog.ColumnHeadings.Count;
            // mFinishCoreResults rewrites TestName and ExtraValues on these entries before the
            // dialog displays them.
            List<CoreResultInfo> rawTrialInfo = mCoreResultsManager.GetResultsForTestIdCopy(test.TestDescription.TestID);
            mFinishCoreResults(rawTrialInfo);
            selectDialog.RawTrialInfo = rawTrialInfo;
            selectDialog.StartPosition = FormStartPosition.CenterParent;
            dlgres = selectDialog.ShowDialog(this);
            if (dlgres == DialogResult.Cancel)
            {
                UserMsg.Tell("Delete aborted.", UserMsg.EMsgType.Informational);
                return;
            }
            // Only the first checked entry is used, which matches the instruction to pick a single
            // trial.
            long zeroBasedTrialNumToDelete = selectDialog.CheckedTestIdTrials[0].TrialNumZeroBased;
            // The ReportedTestTrial is looked up here so mDeleteTrialImpl can apply the
            // extreme-trial rule to it.
            ReportedTestTrial trial = test.GetTrial(zeroBasedTrialNumToDelete);

            // lets the build queue catch up before we sent out an event (this is only needed for ParaTest projects...a bug)
            System.Threading.Thread.Sleep(1000);

            mDeleteTrialImpl(test, zeroBasedTrialNumToDelete, trial);
        }

        private void mFinishCoreResults(IEnumerable<CoreResultInfo> rawTrialInfo)
        {
            // For each result, sets the test name and prefixes every extra value with its item
            // name for display.
            foreach (CoreResultInfo coreResultInfo in rawTrialInfo)
            {
                Test test = mTestList.GetTest(coreResultInfo.TestId);
                coreResultInfo.TestName = test.Header.Name;
                List<string> reportedItemNames = mComplianceReport.GetReportedItemNames(test.Header.ID).ToList();
                // Item names past the common fields describe the extras. For example, if the
                // common count were 4 and there were 6 names, names[4] and names[5] would prefix
                // ExtraValues[0] and ExtraValues[1] as "name = value".
                if (reportedItemNames.Count > ComplianceReporter.NUM_COMMON_RESULT_FIELDS)
                {
                    for (int i = ComplianceReporter.NUM_COMMON_RESULT_FIELDS; i < reportedItemNames.Count; i++)
                    {
                        coreResultInfo.ExtraValues[i - ComplianceReporter.NUM_COMMON_RESULT_FIELDS] = reportedItemNames[i] + " = " + coreResultInfo.ExtraValues[i - ComplianceReporter.NUM_COMMON_RESULT_FIELDS];
                    }
                }

            }
        }

        private bool mIsTrialDeletionAllowed()
        {
            // Full (read and write) access to the project is required for deleting trials
            if (ProjectManager.Instance.Access < ProjectAccess.ReadAndWrite)
            {
                return false;
            }

            // exactly one result must be selected
            if (lstResults.SelectedIndices.Count != 1)
            {
                return false;
            }

            return true;
        }

        private void mDeleteTrialImpl(ReportedTest test, long zeroBasedTrialNumToDelete, ReportedTestTrial trialToDelete)
        {
            // Existence is checked first. The message shows a one-based number, so zero-based
            // trial 2 appears as Trial 3.
            bool exists = mCoreResultsManager.DoesResultExist(test.TestDescription.TestID, zeroBasedTrialNumToDelete);
            if (!exists)
            {
                UserMsg.Tell("Unable to delete Trial " + (zeroBasedTrialNumToDelete + 1) + "\nof test: " + test.TestDescription.TestName + "\n\nReason: The trial does not exist.", "Trial does not exist", UserMsg.EMsgType.Error);
                return;
            }

            // Refuses to delete the only extreme trial of a test whose statistics cover more than
            // one trial.
            if (trialToDelete.IsExtremeTrial && test.HasMultipleTrialsOnly1Extreme && trialToDelete != null)
            {
                UserMsg.Tell("This trial can not be deleted.\n\nReason: You cannot delete the last extreme trial of a test when its statistics hold results for more than 1 trial.", UserMsg.EMsgType.Error);
                return;
            }

            List<TestIdTrialNumPair> testIdTrialsToDelete = new List<TestIdTrialNumPair>();
            // Gathers the results, across tests, that were recorded during the same trial as the
            // selected one.
            List<CoreResultInfo> rawTrialInfo = mCoreResultsManager.GetCoincidentRawTrialInfo(test.TestDescription.TestID, zeroBasedTrialNumToDelete);
            DialogResult dlgres;

            // we know at this point we are not deleting the last extreme trial of a test that 
            // holds multiple trial statistics

            List<int> preventDeletionTestIds = new List<int>();
            // Marks every coincident test that would break the same extreme-trial rule, so the
            // dialog can refuse to check it.
            foreach (CoreResultInfo rawInfo in rawTrialInfo)
            {
                ReportedTest rt = mComplianceReport.GetReportedTest(rawInfo.TestId);
                ReportedTestTrial tr = rt.GetTrial(rawInfo.TrialNumZeroBased);
                if (tr.IsExtremeTrial && rt.HasMultipleTrialsOnly1Extreme)
                {
                    preventDeletionTestIds.Add(rawInfo.TestId);
                }
            }

            // The user chooses only when the trial produced more than one result. ForceCheckIndex
            // keeps the group that holds the selected result checked.
            if (rawTrialInfo.Count > 1)
            {
                DeleteTrialDialog selectDialog = new DeleteTrialDialog();
                selectDialog.AllowMultiCheck = true;
                selectDialog.AllowMultiSelect = true;
                // Only the common headings are given. The extra columns hold the "name = value"
                // text built by mFinishCoreResults, and the column count adds the largest number
                // of extras so every row fits.
                selectDialog.ColumnHeadings = mComplianceReport.GetReportedItemNames(test.TestDescription.TestID).GetRange(0, ComplianceReporter.NUM_COMMON_RESULT_FIELDS);
                selectDialog.ForceCheckIndex = CoreResultInfo.GetIndexOfGroupContaining(rawTrialInfo, test.TestDescription.TestID, zeroBasedTrialNumToDelete);
                selectDialog.Instructions = "The following results were generated during the same trial as the result you selected.\r\nCheck additional results to delete:";
                int maxExtras = CoreResultInfo.GetMaxNumExtraFields(rawTrialInfo);
                selectDialog.NumColumns = ComplianceReporter.NUM_COMMON_RESULT_FIELDS + maxExtras;
                mFinishCoreResults(rawTrialInfo);
                selectDialog.PreventCheckTestIDs = preventDeletionTestIds;
                selectDialog.PreventCheckMessage = "This trial can not be deleted.\n\nReason: You cannot delete the last extreme trial of a test when its statistics hold results for more than 1 trial.";
                selectDialog.RawTrialInfo = rawTrialInfo;
                selectDialog.StartPosition = FormStartPosition.CenterParent;

                dlgres = selectDialog.ShowDialog(this);
                if (dlgres == DialogResult.Cancel)
                {
                    UserMsg.Tell("Delete aborted.", UserMsg.EMsgType.Informational);
                    return;
                }
                // Replaces the list with whatever pairs the user left checked.
                testIdTrialsToDelete = selectDialog.CheckedTestIdTrials;
            }
            else
            {
			    // just the one trial
                testIdTrialsToDelete.Add(new TestIdTrialNumPair(test.TestDescription.TestID, zeroBasedTrialNumToDelete));
            }

            // Builds the confirmation text with one line per pair, using one-based trial numbers.
            string toDeleteMsg = string.Empty;
            foreach (TestIdTrialNumPair pair in testIdTrialsToDelete)
            {
                Test testToDelete = mTestList.GetTest(pair.TestId);
                String testName = testToDelete.Header.Name;
                toDeleteMsg += testName + ", Trial " + (pair.TrialNumZeroBased + 1) + "\n";
            }
            // Button2 is Cancel for OKCancel, so pressing Enter does not delete by accident.
            dlgres = UserMsg.Ask("Delete the following results:\n\n" + toDeleteMsg + "\nConfirm?", "Confirm result deletion", MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button2);
			if (dlgres == DialogResult.Cancel)
			{
				return;
			}
            // Removes the trials, saves and refreshes; see mDeleteTrials.
            mDeleteTrials(testIdTrialsToDelete);

            // Tells the user that higher trials of each affected test move down to fill the gaps.
            UserMsg.Tell("For each test that lost a trial, any 'holes' created were filled by renumbering higher trials down by 1.\n\n" +
                          "For example, you start with these 3 trials:\n" +
                          "Trial #1 (Actual Value = 100)\n" +
                          "Trial #2 (Actual Value = 200)\n" +
                          "Trial #3 (Actual Value = 300)\n\n" +
                          "Then affter deleting Trial #2, Trial #3 gets renumbered:\n\n" +
                          "Trial #1 (Actual Value = 100)\n" +
                          "Trial #2 (Actual Value = 300)", UserMsg.EMsgType.Informational);
        }

        private void mDeleteTrials(List<TestIdTrialNumPair> testIdTrialsToDelete)
        {
            // Deletes from the compliance report, saves the scratch-pad project, then refreshes
            // the result display from it.
            mComplianceReport.DeleteTrials(testIdTrialsToDelete);
            SaveScratchPadProject("Updating Results");
            UpdateTestResults();
            
            // must change the tabs back and forth in order to get rid of the deleted tab
            if (tabTrialDetails.TabPages.Count > 1)
            {
                tabTrialDetails.SelectedIndex = 1;
                tabTrialDetails.SelectedIndex = 0;
            }
        }

        //--------------FILE MENU-----------------------------------------------


        private void mnuFileConnectToScope_Click(object sender, System.EventArgs e)
        {
            mPromptToConnectToScope();
        }

        private void mPromptToConnectToScope()
        {
            bool retry = true;
            // Repeats until the connection succeeds or the user cancels the address chooser. A
            // RemoteException ends the loop silently; any other exception is shown and the user is
            // prompted again.
            while (retry)
            {
                try
                {
                    string address = IOManager.I.ChooseExternalDevice();
                    // A null or empty address means the chooser was cancelled.
                    if (string.IsNullOrEmpty(address))
                    {
                        UserMsg.Tell("Connection change aborted.", UserMsg.EMsgType.Informational);
                        break;
                    }

                    // retry stays true when ConnectToInstrument returns false, for example when
                    // the scope lacks required options.
                    retry = !ConnectToInstrument("scope", address);
                }
                catch (Agilent.Velmevio.AppFW.Remote.Exceptions.RemoteException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    string msg = "Failed to connect to scope. Reason:\n\n" + ex.Message;
                    UserMsg.Tell(msg, UserMsg.EMsgType.Error);
                }
            }
        }

        private void TestHarness_Shown(object sender, EventArgs e)
        {
            // The connection prompt appears on first show only when the SCPI interface is used and
            // localhost is not supported.
            if (HostHardwareProfile.UseScpiInterface && !HostHardwareProfile.SupportsLocalHost)
            {
                mPromptToConnectToScope();
            }

            // The scope counts as valid unless the profile asks for verification. With
            // verification on, NoScope set to true gives false, as does a missing required option.
            bool scopeIsValid = HostHardwareProfile.VerifyScopeConfiguration ?
                                !InternalSettingsMgr.I.NoScope && mScopeOptionValidator.RequiredOptionsPresent :
                                true;
            mAppEventConnector.AppShown(scopeIsValid);
        }

        public void SendScpiCommand(SendScpiCommandOptions options)
        {
            // The connection's timeout is saved, overridden for this command and restored in
            // finally, even if CheckOutput throws, so other users of the connection keep their
            // setting.
            Sicl scpiConnection = IOManager.I.GetConnection(options.Instrument);
            long timeOut = scpiConnection.Timeout;
            try
            {
                scpiConnection.Timeout = options.Timeout;
                scpiConnection.CheckOutput(options.Command);
            }
            finally
            {
                scpiConnection.Timeout = timeOut;
            }
        }


        public string SendScpiQuery(SendScpiQueryOptions options)
        {
            Sicl scpiConnection = IOManager.I.GetConnection(options.Instrument);
            long timeOut = scpiConnection.Timeout;
            try
            {
                scpiConnection.Timeout = options.Timeout;
                // The reply is captured before finally restores the original timeout.
                string ret = scpiConnection.Query(options.Query);
                return ret;
            }
            finally
            {
                scpiConnection.Timeout = timeOut;
            }
        }

        private void lnkLblResultsSkippedDetails_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            mTestManager.SkippedTestTracker.DisplayMessage();
        }

        public bool ConnectToInstrument(string deviceName, string address)
        {
            // Closes any chooser dialog still open before connecting.
            IOManager.I.CloseChooseExternalDeviceDialog();
            Sicl connection = IOManager.I.GetConnection(deviceName, address);
            
            // Only the scope has its options verified; any other device counts as connected once
            // GetConnection returns.
            bool connectedSuccessfully = deviceName == "scope" ? mVerifyScopeHasRequiredOptions() : true;

            if (connectedSuccessfully)
            {
                UserMsg.Tell("Successfully connected to " + deviceName + ".", UserMsg.EMsgType.Informational);
                // User preferences are written to file only after a successful connection.
                UserPrefs.PersistToFile();
            }
            else
            {
                // A failure can only come from the scope option check, so clearing the scope
                // connection covers every failing case.
                IOManager.I.ClearScopeConnection();
            }

            return connectedSuccessfully;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container only on an explicit dispose, then lets
            // the base form release its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
       
    }
}
