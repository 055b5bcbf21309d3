/*
 * Builds the settings tree, applies limit sets and loads the configuration, connectivity and
 * device files for the test harness form, and serves its remote-control members. A limit set is
 * applied in stages: its file is checked for stored results that conflict with it, those results
 * are deleted if allowed, then each test's last compliance step is rewritten and the file is
 * copied into the project directory. Remote calls that touch the UI are passed to the form's
 * thread with Invoke, and remote events keep a single handler each in static slots on
 * RemoteAppUtils. Results are returned as MeasurementResult objects built from the extreme stored
 * trials, with limits resolved through the evaluator. Startup arguments pick the hardware profile
 * and base directories before the path settings are derived, and an encrypted object file is read
 * with a key built from a password.
 */
using System;
using System.Windows.Forms;
using AgtAppUtilClass;
using System.Timers;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using Microsoft.Win32;
using System.Xml;
using Agilent.Velmevio.AppFW.Remote;
using Agilent.Velmevio.AppFW.Remote.Exceptions;
using Agilent.Velmevio.AppFW.Basics;
using TestStepLib;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO.IsolatedStorage;
using System.Linq;
using ZenriVio.Remote;

namespace ZenriVio
{
    public partial class TestHarness : System.Windows.Forms.Form, IMRUClient, TestStepLib.Customizations.IFrameworkExtension, ZenriVio.Framework.IAnalysis, ZenriVio.Framework.ITests
    {
        /// <summary>
        /// Fills ParentNode with one node per config named in the group and one child node per
        /// subgroup, recursing into each subgroup. It returns true when any visible config node
        /// exists anywhere in this subtree, and the caller uses that to decide whether to keep the
        /// subgroup node.
        /// </summary>
        private bool UpdateSettingsTree(TestGroup ConfigGroup, TreeNode ParentNode, UserConfigs Configs)
        {
            TreeNode groupTreeNode;
            char[] Splitter = { ',' };
            String[] Vars;
            // Every config node in the tree gets this same image, whatever its group or depth.
            int TreeViewIndex = SETTING_IMAGE_INDEX;
            bool atLeastOneControl = false;
            groupTreeNode = new TreeNode(ConfigGroup.LongName);
            // When no parent is given, the group's own node becomes the parent that receives the
            // children, so top-level calls can pass null.
            if(ParentNode == null)
            {
                ParentNode = groupTreeNode;
            }

            ParentNode.Tag = ConfigGroup; // allows locating the group from an index

            if(ConfigGroup.ConfigVars != null)
            {
                //
                // this case allows comma separated lists
                //
                Vars = ConfigGroup.ConfigVars.Split(Splitter);

                // Names are passed to GetConfig exactly as split, so spaces are kept: "A, B" looks
                // up "A" and " B".
                foreach(String varname in Vars)
                {
                    //
                    // get specified config
                    //
                    OneOfNCombo Config = Configs.GetConfig(varname);
                    //
                    // skip configs that are DebugOnly when not in debug mode
                    //
                    bool skipIt = !UserDebugMode && Config.DebugOnly;
                    // A skipped config does not set atLeastOneControl, so outside debug mode a
                    // group that holds only debug-only configs counts as empty and is pruned
                    // below.
                    if(skipIt)
                    {
                        continue;
                    }
                    atLeastOneControl = true;
                    //
                    //find the associated label and plug into tree
                    //
                    TreeNode treeNode = new TreeNode(Config.LabelString + " (" + Config.GetCombo().Text + ")");
                    treeNode.Tag = Config;
                    Config.TreeNode = treeNode; // allows locating the tree node from the config
                    treeNode.ImageIndex = treeNode.SelectedImageIndex = TreeViewIndex;
                    ParentNode.Nodes.Add(treeNode);
                }
            }

            if(ConfigGroup != null && ConfigGroup.SubGroups != null)
            {
                foreach(TestGroup SubGroup in ConfigGroup.SubGroups)
                {
                    //
                    // now recursively call this to update subnodes
                    //
                    TreeNode subG = new TreeNode(SubGroup.LongName);
                    // The subgroup node is attached before the recursive call so that its Parent
                    // is set, which the pruning step inside that call needs in order to remove it.
                    ParentNode.Nodes.Add(subG);
                    if(UpdateSettingsTree(SubGroup, subG, Configs))
                    {
                        atLeastOneControl = true;
                    }
                }
            }

            // A node is removed only when its subtree has no visible config, it has a parent (so
            // the root is always kept) and no child nodes are left. Pruned subgroups have already
            // left Nodes, so a group whose subgroups were all pruned reaches a count of zero and
            // is removed in turn.
            if(!atLeastOneControl && ParentNode.Parent != null && ParentNode.Nodes.Count == 0)
            {
                ParentNode.Parent.Nodes.Remove(ParentNode);
            }
            // Returning the flag lets the calling level count a kept subgroup toward its own
            // atLeastOneControl.
            return atLeastOneControl;
        }

        /// <summary>
        /// If the user defined a default LimitSet, it will be activated here.
        /// This gets called after connectivity has been initialized.
        /// </summary>
        private void mActivateDefaultLimitSet()
        {
            // No default set configured leaves the current limits unchanged.
            if (string.IsNullOrEmpty(mAppInfo.DefaultLimitSet))
            {
                return;
            }
            // The name is taken as relative to the limit set directory; the ".lim" extension is
            // added later by mActivateLimitSet if it is missing.
            string defaultLimitSetFile = Path.Combine(TestStepLib.Settings.GetInstance().LimitSetDir, mAppInfo.DefaultLimitSet);
            // Passing false means a conflict with stored results brings up the delete prompt
            // instead of deleting silently.
            mActivateLimitSet(defaultLimitSetFile, false);
        }

        /// <summary>
        /// Activates a limit set file: checks for stored results that conflict with it and removes
        /// them (after a prompt unless discardConflictingResults is true), rewrites the test
        /// definitions, records the set as active, marks the project dirty and copies the file into
        /// the project directory. A missing file raises ArgumentException, while an invalid set or
        /// a declined prompt returns with nothing changed.
        /// </summary>
        private void mActivateLimitSet(string fullPath, bool discardConflictingResults)
        {
            // When user-defined limits are disabled, every activation, including the default one,
            // is a no-op.
            if (InternalSettingsMgr.I.DisableUserDefinedLimits)
            {
                return;
            }
            if (string.IsNullOrEmpty(fullPath))
            {
                return;
            }
            // The check is case-sensitive, so "set.LIM" becomes "set.LIM.lim".
            if (Path.GetExtension(fullPath) != ".lim")
            {
                fullPath = fullPath + ".lim";
            }
            if (!System.IO.File.Exists(fullPath))
            {
                throw new ArgumentException("The limit set file does not exist:\n" + fullPath);
            }
            TestStepLib.Objects.TestLimitSet testLimitsToActivate = LimitModel.GetLimitSet(fullPath);
            // An invalid set is dropped without any message, and the current active set stays in
            // place.
            if (!testLimitsToActivate.IsValid)
            {
                return;
            }
            List<TestStepLib.Objects.TestIdLimitsPair> testIdAndLimitsInReport = mComplianceReport.GetTestIdsAndLimits();
            // The conflicts are results already in the compliance report whose stored limits don't
            // fit the new set; they are worked out before anything is changed.
            List<int> conflictIds = LimitModel.GetTestIdsOfIncompatibleResults(testIdAndLimitsInReport, testLimitsToActivate);
            if (conflictIds.Count > 0)
            {
                DialogResult doDelete;
                if (discardConflictingResults)
                {
                    doDelete = DialogResult.OK;
                }
                else
                {
                    doDelete = mPromptToDeleteConflictingResults(testLimitsToActivate, conflictIds);
                }
                // Only OK goes on to delete. Any other answer returns before the report, the test
                // limits or the active set are touched.
                if (doDelete == DialogResult.OK)
                {
                    foreach (int id in conflictIds)
                    {
                        mComplianceReport.DeleteResultById(id);
                    }
                }
                else
                {
                    return;
                }
            }
            
            // Conflicting results are deleted before the definitions change, so the report never
            // keeps results judged under the old limits next to the new ones.
            mUpdateTestDefinitionLimits(testLimitsToActivate);
            mActiveLimitSet = testLimitsToActivate;
            lblActiveLimitSet.Text = ActiveLimitSetInfo.Name;
            Dirty = true;
            TestStepLib.Settings.LimitSetName = mActiveLimitSet.Name;
            // The project keeps its own copy of the active set under a standard file name in the
            // project directory.
            string pathToCopy = Path.Combine(TestStepLib.Settings.GetInstance().ProjectDir, LimitModel.ACTIVE_LIMITSET_STANDARD_FILENAME);
            // When the standard copy itself is being activated, the path is the same and the file
            // is not copied onto itself; the comparison is an exact string match.
            if (fullPath != pathToCopy)
            {
                System.IO.File.Copy(fullPath, pathToCopy, true);
                // File.Copy carries the source attributes over, so a read-only source would leave
                // a read-only copy that a later activation could not overwrite.
                Utils.ClearReadOnlyFlag(pathToCopy);
            }
        }

        /// <summary>
        /// Writes the pass limits, precision and reference of each matching TestLimit into each
        /// test's last compliance step. Tests whose step lookup throws or returns null are skipped.
        /// When several TestLimits cover the same test ID, the last one in the set wins, and a
        /// TestLimit with OverwriteLimits false changes nothing.
        /// </summary>
        private void mUpdateTestDefinitionLimits(TestStepLib.Objects.TestLimitSet limitSetToActivate)
        {
            TestStepLib.Steps.ComplianceStep lastComplianceStep;
            foreach (Test theTest in mTestList.Tests)
            {
                lastComplianceStep = null;
                try
                {
                    // A lookup failure is treated the same as having no compliance step.
                    lastComplianceStep = theTest.GetLastComplianceStep();
                }
                catch (Exception)
                {
                }
                if (lastComplianceStep != null)
                {
                    foreach (TestStepLib.Objects.TestLimit testLimit in limitSetToActivate.TestLimits)
                    {
                        if (testLimit.CoversId(theTest.Header.ID))
                        {
                            if (testLimit.OverwriteLimits)
                            {
                                lastComplianceStep.PassLimits = testLimit.PassLimits;
                                // An empty precision level keeps the step's existing precision,
                                // while pass limits are always replaced.
                                if(!string.IsNullOrEmpty(testLimit.PrecisionLevel))
                                {
                                    lastComplianceStep.PrecisionLevel = testLimit.PrecisionLevel;
                                }
                                if (string.IsNullOrEmpty(limitSetToActivate.SharedReference))
                                {
                                    theTest.Header.Reference = testLimit.Reference;
                                }
                                else
                                {
                                    // A shared reference becomes a prefix: shared "Std A" with
                                    // test reference "4.2" gives "Std A (4.2)".
                                    theTest.Header.Reference = limitSetToActivate.SharedReference + " (" + testLimit.Reference + ")";
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists each conflicting test by name with its current limits and the limits about to be
        /// applied, then asks for permission to delete. Every ID is expected to have a test in
        /// mTestList, a last compliance step and a TestLimit in the new set, because each is
        /// dereferenced without a check.
        /// </summary>
        private DialogResult mPromptToDeleteConflictingResults(TestStepLib.Objects.TestLimitSet testLimitsToActivate, IEnumerable<int> incompatibleTestIds)
        {
            string testInfoList = string.Empty;
            string testName;
            TestStepLib.Steps.ComplianceStep complianceStep;
            string currentLimits;
            string newLimits;
            foreach (int testId in incompatibleTestIds)
            {
                // Each test adds three lines: its name, then tab-indented "Current:" and
                // "Activating:" descriptors.
                testName = mTestList.GetTest(testId).Header.Name;
                complianceStep = mTestList.GetTest(testId).GetLastComplianceStep();
                currentLimits = complianceStep.PassLimits.GetTestDescriptor(TestStepLib.Evaluator.Instance, complianceStep);
                newLimits = testLimitsToActivate.GetTestLimit(testId).PassLimits.GetTestDescriptor(TestStepLib.Evaluator.Instance, complianceStep);
                testInfoList = testInfoList + testName + "\n";
                testInfoList = testInfoList + "\tCurrent: " + currentLimits + "\n";
                testInfoList = testInfoList + "\tActivating: " + newLimits + "\n";
            }
            string promptMessage = "The following existing results have compliance limits that conflict with the limit set being activated:\n\n" + testInfoList;
            // Button2 makes Cancel the default, so pressing Enter keeps the results.
            DialogResult result = UserMsg.Ask(promptMessage + "\nThese results will deleted if you proceed with the activation. Okay to proceed?",
                                  "Delete conflicting results?",
                                  MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button2);
            return result;
        }

        /// <summary>
        /// Loads the user configs from the config directory and wires their change, reset and
        /// validation events to this form. If no configs are read, the configure tab, menu item and
        /// toolbar button are removed and an empty config array is used instead, so later loops
        /// over Configs run zero times.
        /// </summary>
        public void ReadConfigs(String file)
        {
            try
            {
                if(mConfigs != null)
                {
                    // The previous configs are unhooked first so that reading again leaves no old
                    // combos that still raise events into this form.
                    foreach(OneOfNCombo c in mConfigs.Configs)
                    {
                        c.ComboChanged -= new EventHandler(mConfigs_ComboChanged);
                        c.ResetConnection -= new EventHandler(mConfigs_ResetConnection);
                        c.Validating -= new TestStepLib.ValidatingControlEventHandler(mConfigs_ValidatingControl);
                    }
                }
                mConfigs = (TestStepLib.UserConfigs)Utils.GetObjectFromFile(typeof(TestStepLib.UserConfigs),
                    TestStepLib.Settings.GetInstance().ConfigDir, file);
                if(mConfigs == null)
                {
                    tabControl.Controls.Remove(tabConfigureTest);
                    mnuViewOptions.Visible = false;
                    toolbarMain.Buttons.Remove(btnConfigure);
                    mConfigs = new UserConfigs();
                    mConfigs.Configs = new OneOfNCombo[0];
                }
                else
                {
                    mConfigs.Validate();
                    // This snapshot is taken right after loading, before the user can change any
                    // combo.
                    mUnadulteratedConfigsForConfigInfo = mConfigs.CloneOneOfNComboArrayForConfigInfo();
                }
                mConfigs.SetEvaluator(mEvaluator);
                foreach(OneOfNCombo c in mConfigs.Configs)
                {
                    c.ComboChanged += new EventHandler(mConfigs_ComboChanged);
                    c.ResetConnection += new EventHandler(mConfigs_ResetConnection);
                    c.Validating += new TestStepLib.ValidatingControlEventHandler(mConfigs_ValidatingControl);
                }
            }
            catch(FileNotFoundException e)
            {
                // Only a missing file is wrapped with the file name; other errors reach the caller
                // unchanged.
                throw new Exception("Required file (" + file + ") not present", e);
            }
        }

        /// <summary>
        /// Needs ReadConfigs to have run, because it reads mConfigs.Configs. The tab is only added
        /// when there is at least one config.
        /// </summary>
        private void mShowConfigureTab(bool show)
        {
            if(show)
            {
                if(mConfigs.Configs.Length > 0)
                {
                    tabControl.Controls.Add(tabConfigureTest);
                }
            }
            else
            {
                tabControl.Controls.Remove(tabConfigureTest);
            }
        }

        /// <summary>
        /// Hooked up in ReadConfigs; it returns at once, so validation events have no effect here.
        /// </summary>
        private void mConfigs_ValidatingControl(object sender, TestStepLib.ValidatingControlEventArgs e)
        {
            return;
        }

        private void mConfigs_ResetConnection(object sender, EventArgs e)
        {
            // Resets are ignored until the harness has finished loading.
            if(!TestStepLib.Settings.GetInstance().TestHarnessLoaded)
                return;

            //
            // if we are connected, we need to reset that as well..
            //
            try
            {
                // The connection is reset first, then the connectivity and run-test displays are
                // refreshed to show the new state; any failure leaves things as they are without
                // an error.
                mTestManager.ResetCurrentConnection();
                mUpdateConnectivityInfo();
                mUpdateRunTestInfo();
            }
            catch
            {
            }
        }

        private void mConfigs_ComboChanged(object sender, EventArgs e)
        {
            try
            {
                // A sender that is not a OneOfNCombo throws here and is caught below, like any
                // failure in the forwarding.
                OneOfNCombo combo = (OneOfNCombo)sender;
                if (mAppEventConnector != null && combo != null)
                {
                    mAppEventConnector.ControlChanging(combo);
                }
            }
            catch (Exception)
            {
            }
        }

#region Read Xml Files

        /// <summary>
        /// Reads the connection definitions. A file that yields null removes the connect tab and
        /// hides the left run-tests panel. A missing file is only traced, so mConnectionDefs and
        /// the tab are left as they were.
        /// </summary>
        private void mReadConnectivity(String file)
        {
            try
            {
                ConnectionDefinition[] connections = (ConnectionDefinition[])Utils.GetObjectFromFile(typeof(ConnectionDefinition[]),
                    TestStepLib.Settings.GetInstance().ConfigDir, file);
                if(connections == null)
                {
                    tabControl.Controls.Remove(tabConnect);
                    pnlRunTestsLeft.Visible = false;
                }
                else
                {
                    mConnectionDefs = new ConnectionDefs(connections);
                }
            }
            catch(FileNotFoundException)
            {
                TestStepLib.AppDebug.Trace("No connections.xml file found");
            }
        }
        
        public void ReadDevices(String baseDir)
        {
            // The directory is joined to the file name with a literal backslash rather than
            // Path.Combine.
            TestStepLib.SiclDevices.ReadFromFile(baseDir + "\\devices.xml");
        }
#endregion

#region IMRU  (need to be interface if we need future implementations)

        // Events

        public event EventHandler<RemoteAteEventArgs> ValidateClientsEvent
        {
            // Each remote event keeps one handler in a static RemoteAppUtils field: add replaces
            // any earlier subscriber instead of combining, and remove clears the field whatever
            // handler is passed.
            add
            {
                RemoteAppUtils.ValidateClientsEventHandlers = value;
            }
            remove
            {
                RemoteAppUtils.ValidateClientsEventHandlers = null;
            }
        }

        public event EventHandler<RemoteAteEventArgs> PingEvent
        {
            add
            {
                // Ping reads this slot; at most one ping handler can be subscribed.
                RemoteAppUtils.PingEventHandlers = value;
            }
            remove
            {
                RemoteAppUtils.PingEventHandlers = null;
            }
        }

        public event EventHandler<Agilent.Velmevio.AppFW.Remote.MessageEventArgs> AppMessageEvent
        {
            add
            {
                RemoteAppUtils.AppMessageEventHandlers = value;
            }
            remove
            {
                RemoteAppUtils.AppMessageEventHandlers = null;
            }
        }

        public event EventHandler<TestListChangedEventArgs> TestListChangedEvent
        {
            add
            {
                RemoteAppUtils.TestListChangedEventHandlers = value;
            }
            remove
            {
                RemoteAppUtils.TestListChangedEventHandlers = null;
            }
        }

        public event EventHandler ResultsChangedEvent
        {
            add
            {
                RemoteAppUtils.ResultsChangedEventHandlers = value;
            }
            remove
            {
                RemoteAppUtils.ResultsChangedEventHandlers = null;
            }
        }

        public event EventHandler<RemoteAteEventArgs> RunStoppingEvent
        {
            add
            {
                // Stop raises this slot after a successful remote stop.
                RemoteAppUtils.RunStoppingEventHandlers = value;
            }
            remove
            {
                RemoteAppUtils.RunStoppingEventHandlers = null;
            }
        }

        public event EventHandler<RemoteAteEventArgs> AppClosingEvent
        {
            add
            {
                RemoteAppUtils.AppClosingEventHandlers = value;
            }
            remove
            {
                RemoteAppUtils.AppClosingEventHandlers = null;
            }
        }


        //Methods
        public void RefreshCustomControls()
        {
            // Invoke is synchronous, so the caller waits until the refresh has run on the UI
            // thread.
            if(InvokeRequired)
            {
                //cannot call the private Method directly, gives following error:
                //  System.Runtime.InteropServices.COMException: Error HRESULT E_FAIL has been returned from a call to a COM component.
                Invoke(new AteDelegate.VoidVoid(this.mInUIRefreshCustomControls));
            }
            else
            {
                mInUIRefreshCustomControls();
            }
        }

        public int[] GetPrereqIdsForTest(int testId)
        {
            List<int> prereqs = mTestManager.GetPrereqIdsForTest(testId);
            // The manager's list is copied to an array for the remote caller.
            int[] ret = prereqs.ToArray();
            return ret;
        }

        private void mInUIRefreshCustomControls()
        {
            mCustomDeviceDescription.RefreshControlsFromSettings();
        }

        public void SaveProject()
        {
            // Calls from other threads block until the save on the UI thread is done.
            if(InvokeRequired)
            {
                //cannot call the private Method directly
                Invoke(new AteDelegate.VoidVoid(this.SaveUserProject));
            }
            else
            {
               SaveUserProject();
            }

        }

        /// <summary>
        /// Both flags are set before Close is invoked, so the closing code sees them. Passing true
        /// for discardUnsavedChangesAndResults turns off the unsaved-changes check.
        /// </summary>
        public void ExitApp(bool discardUnsavedChangesAndResults, bool restorePreviousScopeSetup)
        {
            // permit opening a project that has not been saved
            mCheckForAppChangesOnClosing = !discardUnsavedChangesAndResults;
            mCheckForScopeChangesOnClosing = restorePreviousScopeSetup;
            Invoke((AteDelegate.VoidVoid)this.Close);
        }

        /// <summary>
        /// Builds one MeasurementResult from the extreme stored trial of a test, with image paths
        /// resolved under the project directory, the test's limits and each trial item as extra
        /// data. An unknown test returns null. Any failure while building, such as a trial with no
        /// compliance items, becomes an ArgumentException that drops the original exception.
        /// </summary>
        public Agilent.Velmevio.AppFW.Remote.MeasurementResult GetExtremeResult(int testID)
        {
            MeasurementResult retval = null;
            try
            {
                TestStepLib.ReportedTest reportedTest = mComplianceReport.GetReportedTest(testID);

                if(reportedTest != null)
                {
                    TestStepLib.ReportedTestTrial extTrial = reportedTest.ReportedTestTrials.GetExtremeStoredTrialResult();

                    List<string> imagePaths = new List<string>();
                    foreach(TestStepLib.ReportedTestTrialItem ti in extTrial.ReportedTestTrialImageItems)
                    {
                        imagePaths.Add(Utils.GetFile(TestStepLib.Settings.GetInstance().ProjectDir, ti.ImageFile));
                    }
                    TestLimits limits = mMakeLimitSpec(reportedTest.TestDescription.TestID);
                    // TrialNum starts at zero and is reported starting at one: stored trial 0
                    // appears as trial 1.
                    retval = new MeasurementResult(reportedTest.TestDescription.TestID,
                        reportedTest.TestDescription.TestName,
                        extTrial.ReportedTestTrialComplianceItems[0].ActualDescriptor,
                        extTrial.TrialNum + 1,
                        extTrial.SummaryActualText,
                        extTrial.SummaryDoubleActualValue,
                        extTrial.SummaryIsNumeric,
                        extTrial.SummaryDoubleMargin,
                        extTrial.SummaryIsNumeric,
                        extTrial.SummaryPassed,
                        new System.Collections.ObjectModel.ReadOnlyCollection<string>(imagePaths.ToArray()),
                        limits
                    );
                    foreach(TestStepLib.ReportedTestTrialItem item in extTrial.ReportedTestTrialItems)
                    {
                        if(item != null)
                        {
                            // The item's text is used when present, and its value otherwise.
                            ExtraDataPoint extra = new ExtraDataPoint(item.ActualDescriptor, item.ActualText == null ? item.ActualValue : item.ActualText);
                            retval.AddExtraData(extra);
                        }
                    }
                    retval.TableData.Copy(extTrial.UserTable.ToTableData());
                }
            }
            catch(Exception)
            {
                throw new ArgumentException("No Results found for TestID=" + testID);
            }

            return retval;
        }

        /// <summary>
        /// numTrials = Number of extreme trials to return in list.
        /// </summary>
        public List<Agilent.Velmevio.AppFW.Remote.MeasurementResult> GetExtremeResults(int testID, int numTrials)
        {
            List<MeasurementResult> retval = new List<MeasurementResult>();
            try
            {
                TestStepLib.ReportedTest reportedTest = mComplianceReport.GetReportedTest(testID);
                if(reportedTest != null)
                {
                    List<TestStepLib.ReportedTestTrial> extTrials = reportedTest.ReportedTestTrials.GetExtremeStoredTrialResults(numTrials);
                    foreach(TestStepLib.ReportedTestTrial extTrial in extTrials)
                    {
                        List<string> imagePaths = new List<string>();
                        foreach(TestStepLib.ReportedTestTrialItem ti in extTrial.ReportedTestTrialImageItems)
                        {
                            imagePaths.Add(Utils.GetFile(TestStepLib.Settings.GetInstance().ProjectDir, ti.ImageFile));
                        }
                        TestLimits limits = mMakeLimitSpec(reportedTest.TestDescription.TestID);
                        MeasurementResult result = new MeasurementResult(reportedTest.TestDescription.TestID,
                            reportedTest.TestDescription.TestName,
                            extTrial.ReportedTestTrialComplianceItems[0].ActualDescriptor,
                            extTrial.TrialNum + 1,
                            extTrial.SummaryActualText,
                            extTrial.SummaryDoubleActualValue,
                            extTrial.SummaryIsNumeric,
                            extTrial.SummaryDoubleMargin,
                            extTrial.SummaryIsNumeric,
                            extTrial.SummaryPassed,
                            new System.Collections.ObjectModel.ReadOnlyCollection<string>(imagePaths.ToArray()),
                            limits
                        );
                        foreach(TestStepLib.ReportedTestTrialItem item in extTrial.ReportedTestTrialItems)
                        {
                            if(item != null)
                            {
                                ExtraDataPoint extra = new ExtraDataPoint(item.ActualDescriptor, item.ActualText == null ? item.ActualValue : item.ActualText);
                                result.AddExtraData(extra);
                            }
                        }
                        result.TableData.Copy(extTrial.UserTable.ToTableData());
                        retval.Add(result);
                    }
                }
            }
            catch(Exception)
            {
                throw new ArgumentException("No Results found for TestID=" + testID);
            }

            return retval;
        }

        /// <summary>
        /// Turns the test's last compliance step into remote TestLimits. With no step it returns
        /// the default TestLimits. With a step but no pass limits it gives neither a min nor a max.
        /// Otherwise the limits are copied and their real values resolved through the evaluator, so
        /// the step's own limits are not changed.
        /// </summary>
        private TestLimits mMakeLimitSpec(int testId)
        {
            TestLimits limits;
            // An unknown test ID throws here; in the result getters that surfaces as their
            // ArgumentException.
            TestStepLib.Test t = mTestList.GetTest(testId);
            TestStepLib.Steps.ComplianceStep cs = t.GetLastComplianceStep();
            if(cs == null)
            {
                limits = new TestLimits();
            }
            else if(cs.PassLimits == null)
            {
                limits = new TestLimits(false, 0, false, 0, false);
            }
            else
            {
                TestStepLib.Steps.ComplianceLimits complianceLimits = (TestStepLib.Steps.ComplianceLimits)cs.PassLimits.CopyFrom();
                complianceLimits.UpdateRealValues(TestStepLib.Evaluator.Instance);
                limits = new TestLimits(complianceLimits.IsMinType(), complianceLimits.DoubleMin,
                   complianceLimits.IsMaxType(), complianceLimits.DoubleMax, complianceLimits.IsInclusive());
            }

            return limits;
        }
        public System.Collections.Generic.List<Agilent.Velmevio.AppFW.Remote.MeasurementResult> GetTestPlanResults(int testID)
        {
            List<MeasurementResult> results = new List<MeasurementResult>();
            // Results come back only when test plans are both supported and enabled for running;
            // otherwise the list is empty.
            if (TestStepLib.TestPlan.TestPlanMgr.I.CapabilityEnabled && TestStepLib.TestPlan.TestPlanMgr.I.TestPlanRunEnabled)
            {
                List<int> childTestIDs = TestStepLib.TestPlan.TestPlanMgr.I.GetChildTestIdsForParent(testID);
                foreach (int childID in childTestIDs)
                {
                    // Int32.MaxValue asks for every stored extreme trial of each child test, added
                    // child by child.
                    List<MeasurementResult> extremeResults = GetExtremeResults(childID, Int32.MaxValue);
                    foreach (MeasurementResult result in extremeResults)
                    {
                        results.Add(result);
                    }
                }
            }
            return results;
        }

        public string ApplicationName
        {
            get
            {
                return mAppInfo.ShortAppName;
            }
        }

        public System.Collections.Generic.List<int> AllTestIDs
        {
            get
            {
                return mTestTree.GetDisplayableTestIds();
            }
        }

        public System.Collections.Generic.List<int> SelectedTestIDs
        {
            get
            {
                List<int> retval = mTestViewer.GetCheckedTestList();
                return retval;
            }
        }

        public void DeleteAllResults()
        {
            ClearAllResults();
        }

        public void ClearAllResults()
        {
            try
            {
                mClearAllResults();
                // The cleared state is saved to the scratch pad project right away.
                SaveScratchPadProject(UPDATING_PROJECT);
            }
            catch (Exception e)
            {
                // The helper maps the exception for remote callers; a null result means the error
                // is dropped.
                Exception ex = RemoteTestUtils.HandleRemoteException(e);
                if (ex != null)
                    throw ex;
            }
        }

        public TestInfo[] AvailableTests
        {
            get
            {
                return mMakeTestInfo(mTestManager.AvailableTests);
            }
        }

        // Runs the tests that the user has selected
        public void RunSelectedTests()
        {
            // Called before the run is passed to the UI thread.
            UserMsg.PreRemoteRun();

            if (InvokeRequired)
            {
                //cannot call the private Method directly
                Invoke(new AteDelegate.VoidVoid(this.mRunCheckedTests));
            }
            else
            {
                mRunCheckedTests();
            }
        }

        public bool Running
        {
            get
            {
                return mTestManager.Running;
            }
        }

        /// <summary>
        /// Stop an initiated run immediately
        /// </summary>
        /// <returns>True is the stop command was actually processed</returns>
        public bool Stop()
        {
            // The event is raised only when the manager reports that the stop was processed.
            bool stopped = mTestManager.RemoteStop();

            if(stopped)
            {
                // The handler is read into a local before the null check, so a remove that clears
                // the slot in between cannot cause a null call.
                EventHandler<RemoteAteEventArgs> handler = RemoteAppUtils.RunStoppingEventHandlers;
                if(handler != null)
                {
                    handler(this, new RemoteAteEventArgs());
                }
                return true;
            }
            return false;
        }
#endregion

        /// <summary>
        /// Reads AppInfo.xml embedded in the custom steps assembly under its app namespace and
        /// makes sure DefaultLimitSet ends in ".lim". Any read or parse failure is rethrown as
        /// Exception with the original message, and having no custom assembly raises
        /// FileNotFoundException.
        /// </summary>
        private AppInfo mGetValidateAppInfo()
        {
            AppInfo t;
            if(TestStepLib.CustomTypes.CustomStepsAssembly != null)
            {
                try
                {
                    using(Stream s = TestStepLib.CustomTypes.CustomStepsAssembly.GetManifestResourceStream(TestStepLib.CustomTypes.AppNamespace + ".AppInfo.xml"))
                    {
                        if(s == null)
                        {
                            throw new FileNotFoundException("Embedded Resource File not found", "AppInfo.xml");
                        }
                        t = (AppInfo)Utils.GetObjectFromStream(typeof(AppInfo), s);
                        if (!string.IsNullOrEmpty(t.DefaultLimitSet))
                        {
                            string limitExtension = ".lim"; 
                            string extension = Path.GetExtension(t.DefaultLimitSet);
                            // Unlike mActivateLimitSet, this check ignores case: "Std" becomes
                            // "Std.lim", while "Std.LIM" stays as it is.
                            if (extension.ToLower() != limitExtension)
                            {
                                t.DefaultLimitSet = t.DefaultLimitSet + limitExtension;
                            }
                        }
                    }
                }
                catch(Exception e)
                {
                    throw new Exception("Error reading embedded resource file AppInfo.xml:\n" + e.Message, e);
                }
            }
            else
            {
                throw new FileNotFoundException("Unable to locate the file containing AppInfo.");
            }
            return t;
        }

        /// <summary>
        /// Deserializes an object of the given type from an encrypted file. Any failure, a null
        /// password included, is traced, reported to the user as a corrupted install and followed
        /// by Application.Exit; the method still returns, and it returns null, so callers must
        /// allow for that.
        /// </summary>
        private object GetObjectFromEncryptedFile(String filename, string pw, Type type)
        {
            CryptoStream cs = null;
            FileStream fs = null;
            bool failed = false;
            object result = null;
            string password = pw;

            try
            {
                // we use the password to generate the key for decrypting
                int i;
                // The password is made exactly 8 characters long: longer ones are cut, and shorter
                // ones are padded with the digits 0, 1, 2 and so on, so "abc" becomes "abc01234".
                if(password.Length > 8)
                    password = password.Substring(0, 8);
                else if(password.Length < 8)
                {
                    int amount = 8 - password.Length;
                    for(i = 0; i < amount; i++)
                        password = password + i;
                }

                System.Text.UnicodeEncoding ue = new System.Text.UnicodeEncoding();
                // UTF-16 gives two bytes per character, so the 8 characters make a 16-byte,
                // 128-bit key; the same bytes are passed as both key and IV.
                byte[] key = ue.GetBytes(password);
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                RijndaelManaged rm = new RijndaelManaged();
                cs = new CryptoStream(fs,
                    rm.CreateDecryptor(key, key),
                    CryptoStreamMode.Read);
 
                fs.Seek(0, SeekOrigin.Begin);
                cs = new CryptoStream(fs, rm.CreateDecryptor(key, key),
                    CryptoStreamMode.Read);
                result = Utils.GetObjectFromStream(type, cs);
            }
            catch (Exception e)
            {
                TestStepLib.AppDebug.Trace(e.ToString());
                RemoteAppUtils.AssertLocal();

                UserMsg.Tell(this, "The application appears to be corrupted.  Please re-install the application.  This application will now exit.", "Application Corrupted", UserMsg.EMsgType.Error);

                failed = true;
            }
            finally
            {
                // Streams are closed whether or not reading succeeded.
                if(fs != null)
                    fs.Close();
                if(cs != null)
                    cs.Close();
            }

            if(failed)
                Application.Exit();


            return result;
        }

        /// <summary>
        /// Applies command-line arguments: the scope address setting, the hardware profile, the
        /// base directories and the startup flags. The base directories must be set before
        /// UpdatePathSettings derives the other paths from them.
        /// </summary>
        private void DoArgs(String[] args)
        {
            ExeParameters exeArgs = ParseArgs(args);

            TestStepLib.Settings.GetInstance().SetSetting("ScopeAddress", exeArgs.ScopeAddress);

            // Profile names are matched exactly and case-sensitively; any other value shows a
            // message and throws, and no directories are set.
            if(exeArgs.HardwareProfile == "infiniium")
            {
                Utils.HostHardwareProfile = new AgtAppUtilClass.Utilities.HardwareProfileInfiniium();
            }
            else if(exeArgs.HardwareProfile == "infiniivision")
            {
                Utils.HostHardwareProfile = new AgtAppUtilClass.Utilities.HardwareProfileInfiniiVision();
            }
            else if(exeArgs.HardwareProfile == "dca")
            {
                Utils.HostHardwareProfile = new AgtAppUtilClass.Utilities.HardwareProfileDca();
            }
            else if (exeArgs.HardwareProfile == "generic")
            {
                Utils.HostHardwareProfile = new AgtAppUtilClass.Utilities.HardwareProfileGeneric();
            }
            else
            {
                ///////////////////////
                // don't know this one!
                ///////////////////////
                String msg = "Unknown AutomatedTestEngine.exe profile parameter value:\n\nprofile=" + exeArgs.HardwareProfile;
                MessageBox.Show(msg);
                throw new ArgumentException("Unknown AutomatedTestEngine.exe profile parameter value:\n\nprofile=" + exeArgs.HardwareProfile);
            }
            if (exeArgs.AddressSpecified)
            {
                mForcedScopeAddress = exeArgs.ScopeAddress;
            }
            // In the development environment the three base directories sit under the given app
            // path and the support path comes from the arguments; otherwise they come from the
            // executable's folder and the chosen profile.
            if (exeArgs.DevelopmentEnvironment)
            {
                mDevelopmentEnvironment = true;
                TestStepLib.Settings.GetInstance().ProgramFilesDir = Path.Combine(exeArgs.AppPath, Distrib_CSIDL_PROGRAM_FILES);
                TestStepLib.Settings.GetInstance().ApplicationDataDir = Path.Combine(exeArgs.AppPath, Distrib_CSIDL_COMMON_APPDATA);
                TestStepLib.Settings.GetInstance().CommonDocumentsDir = Path.Combine(exeArgs.AppPath, Distrib_CSIDL_COMMON_DOCUMENTS);
                mSupportFilesDir = exeArgs.SupportPath;
            }
            else
            {
                string appDir = Path.GetDirectoryName(Application.ExecutablePath);
                TestStepLib.Settings.GetInstance().ProgramFilesDir = appDir;
                TestStepLib.Settings.GetInstance().ApplicationDataDir = Utils.HostHardwareProfile.GetApplicationDataDir(appDir);
                TestStepLib.Settings.GetInstance().CommonDocumentsDir = Utils.HostHardwareProfile.GetCommonDocumentsDir(appDir);
            }
            // An empty support path, including one left empty in the development environment,
            // falls back to "sl" under the program files directory.
            if (string.IsNullOrEmpty(mSupportFilesDir))
            {
                mSupportFilesDir = Path.Combine(TestStepLib.Settings.GetInstance().ProgramFilesDir, "sl");
            }
            TestStepLib.Settings.GetInstance().SetSetting("ConnectivityHelpDir", "help");

            TestStepLib.Settings.GetInstance().UpdatePathSettings();

            // bool.Parse accepts only "true" or "false" in any case; other text throws
            // FormatException.
            mGenerateDocsOnly = bool.Parse(exeArgs.GenerateDocsOnly);
            // OR-ing means the argument can switch NoScope on but never off.
            InternalSettingsMgr.I.NoScope |= bool.Parse(exeArgs.NoScope);
            mIgnorePreviousCrash = exeArgs.IgnorePreviousCrash;
        }

        public string ResultsXML
        {
            get
            {
                // The report is generated on the UI thread first so the data file read below is
                // current.
                if (InvokeRequired)
                {
                    //cannot call the private Method directly
                    Invoke(new AteDelegate.VoidVoid(this.ViewReport));
                }
                else
                {
                    ViewReport();
                }
                XmlDataDocument xmlData = new XmlDataDocument();
                // With no resolver, the load does not fetch external resources referenced by the
                // file.
                xmlData.XmlResolver = null;
                String projectPath = TestStepLib.Settings.GetInstance().GetReportFile();
                // The data file sits next to the report file: "results.xml" gives "results.dat".
                String datPath = Path.ChangeExtension(projectPath, "dat");
                xmlData.Load(datPath);
                return xmlData.OuterXml;
            }
        }

        /// <summary>
        /// Return a ping reply
        /// </summary>
        public void Ping()
        {
            // A disabled remote interface makes Ping throw RemoteInterfaceDisabledException
            // instead of replying.
            if(!RemoteMgr.I.RemoteInterfaceEnabled)
            {
                mThrowRemoteInterfaceDisabledException();
            }
            EventHandler<RemoteAteEventArgs> handler = RemoteAppUtils.PingEventHandlers;
            if(handler != null)
            {
                RemoteAteEventArgs eventArgs = new RemoteAteEventArgs();
                // The reply text is passed through the ping handler; with no handler subscribed,
                // Ping does nothing.
                eventArgs.MessageFromServer = "Reply from " + mAppInfo.ShortAppName;
                handler(this, eventArgs);
            }
        }

        private static void mThrowRemoteInterfaceDisabledException()
        {
            throw new RemoteInterfaceDisabledException("The remote interface of the target application has been disabled by local user. See: View->Preferences->Remote");
        }
    }
}
