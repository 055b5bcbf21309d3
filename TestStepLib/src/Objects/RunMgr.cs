/*
 * Holds the single shared run set-up and drives the loop of repeated runs. The constructor builds
 * the three repetitions and the defaults. Initialize drops the events of an earlier runner, and
 * RegisterRunEvent adds new ones, filling the primary slot with the fail event when it is still
 * empty. ConfigureProviders reads the set-up back from Settings under the same keys Save writes.
 * During a run, OnStartingRun clears the counters, OnTrialComplete decides after each trial
 * whether another follows, and OnRunComplete builds the status message and may send it by e-mail.
 * Set-up changes raise ModelChanged unless a counter suppresses it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Mail;
using System.Windows.Forms;
using AgtAppUtilClass;
using Agilent.Velmevio.AppFW.Basics;
using Agilent.Velmevio.AppFW.Remote;
using TestStepLib.RunUntil;

namespace TestStepLib.Objects
{
    /// <summary>
    /// The run set-up: how often the selected tests are repeated (once, n times, until stopped),
    /// the primary and secondary run events and the action taken when one occurs, which trials
    /// keep their details (store mode), and the e-mail sent when a run ends. The test runner calls
    /// OnStartingRun, OnTrialComplete after each run of the selected tests, and OnRunComplete.
    /// </summary>
    public class RunMgr
    {
        public enum RunEventActionType { None, Stop, Pause }
        /// <summary>
        /// ConfigureProviders parses the stored mode by these member names (case-insensitive), and
        /// AvailableStoreModes and StoreModeAccumulationString show them, so renaming a member
        /// makes saved settings fail to parse.
        /// </summary>
        public enum StoreModeType { Worst, Event }

        /// <summary>
        /// ActivateSecondaryRunEvent matches this text case-insensitively and maps it to the
        /// placeholder mNoEvent rather than to a registered event.
        /// </summary>
        public const string NO_EVENT = "None";
        /// <summary>
        /// Every persisted key starts with this, e.g. "RunMgr_Repetition" or "RunMgr_" plus a
        /// definition's ConfigKey; Save and ConfigureProviders must build identical keys.
        /// </summary>
        private const string SETTING_PREFIX = "RunMgr_";

        private static readonly RunMgr sInstance = new RunMgr();
        public static RunMgr I
        {
            get { return sInstance; }
        }

        /// <summary>
        /// Filled only by the constructor, in order once, n times, manual stop; index 0 is the
        /// default repetition.
        /// </summary>
        private readonly List<RunRepetition> mRepetitions = new List<RunRepetition>();
        /// <summary>
        /// Filled by RegisterRunEvent and emptied by Initialize; unlike the repetitions, this list
        /// changes with the loaded application.
        /// </summary>
        private readonly List<RunEvent> mEvents = new List<RunEvent>();
        /// <summary>
        /// Placeholder for an empty event slot; it is never in mEvents and is recognised by
        /// reference, so it must stay this one instance.
        /// </summary>
        private readonly RunEventNone mNoEvent = new RunEventNone();
        /// <summary>
        /// Slot 0 of EventDefinitions is the primary event and slot 1 the secondary; the code keeps
        /// the two slots from holding the same registered event.
        /// </summary>
        private readonly RunCondition mRunEvent;
        private RunEventActionType mRunEventAction = RunEventActionType.Stop;
        private bool mRunEventActionEnabled;
        private StoreModeType mStoreMode = StoreModeType.Worst;
        private bool mStopRunOnTestAbort = true;
        private bool mPauseOnTestStart;
        private bool mEmailEnabled;
        private EmailInfo mEmail = new EmailInfo();
        private IConnectionMgr mConnectionMgr;
        private ISelectedTestIdsProvider mSelectedTestIdsProvider;
        private TestList mTestNameProvider;
        private ComplianceReporter mResultStatusProvider;
        /// <summary>
        /// Trials completed since OnStartingRun; it is incremented before anything else in
        /// OnTrialComplete, so messages show it as a one-based run number.
        /// </summary>
        private long mCompletedTrials;
        /// <summary>
        /// The first event detected in the whole run; later detections do not replace it until
        /// OnStartingRun clears it.
        /// </summary>
        private RunEvent mDetectedEvent;
        /// <summary>
        /// Recomputed in every OnTrialComplete and read by StoreCurrentTrial for the trial just
        /// finished.
        /// </summary>
        private bool mEventInCurrentTrial;
        private string mCompletionStatusMessage = string.Empty;
        /// <summary>
        /// A counter rather than a flag, so suppression only ends when every increment has been
        /// matched by a decrement.
        /// </summary>
        private int mSuppressModelChanged;

        /// <summary>
        /// Raised when the set-up changes (the main window then shows it again).
        /// </summary>
        public event EventHandler ModelChanged;

        /// <summary>
        /// mRunEvent must exist and the repetitions must be added before mSetDefaults, which
        /// assigns mRepetitions[0] and writes the event slots.
        /// </summary>
        private RunMgr()
        {
            mRunEvent = new RunCondition(this);
            mAddRepetition(new RunRepetition(AteConstants.RUN_UNTIL_ONCE));
            mAddRepetition(new RunRepetitionNTimes());
            mAddRepetition(new RunRepetitionManualStop());
            mSetDefaults();
        }

        private void mAddRepetition(RunRepetition repetition)
        {
            // Any change to a repetition's settings is forwarded as ModelChanged through
            // mDefinition_ConfigChanged.
            repetition.ConfigChanged += new EventHandler(mDefinition_ConfigChanged);
            mRepetitions.Add(repetition);
        }

        private void mDefinition_ConfigChanged(object sender, EventArgs e)
        {
            mRaiseModelChanged();
        }

        private void mRaiseModelChanged()
        {
            // ModelChanged is not raised while ConfigureProviders holds the suppression counter
            // above zero, or when nobody has subscribed.
            if (mSuppressModelChanged == 0 && ModelChanged != null)
                ModelChanged(this, EventArgs.Empty);
        }

        private void mSetDefaults()
        {
            // At construction mEvents is empty, so slot 0 falls back to mNoEvent here;
            // RegisterRunEvent fills it later when the fail event arrives.
            mRunEvent.RepetitionDefinition = mRepetitions[0];
            mRunEvent.EventDefinitions[0] = mFindEvent(AteConstants.RUN_UNTIL_FAIL) ?? mNoEvent;
            mRunEvent.EventDefinitions[1] = mNoEvent;
            mRunEventAction = RunEventActionType.Stop;
            mRunEventActionEnabled = false;
            mStoreMode = StoreModeType.Worst;
            // Puts every item back to its default, both repetition items and the items of events
            // registered so far.
            foreach (RunUntilDefinition definition in mAllDefinitions())
                foreach (RunConfigItem item in definition.Items)
                    item.Value = item.DefaultValue;
        }

        #region Providers
        /// <summary>
        /// A new test runner (after an application load): the events of the previous one are
        /// dropped; the events then registered listen to the results of this one.
        /// </summary>
        public void Initialize(ITestRunner testRunner)
        {
            // The slots are emptied first so they do not keep referring to events that are about
            // to be dropped from the list.
            mRunEvent.EventDefinitions[0] = mRunEvent.EventDefinitions[1] = mNoEvent;
            foreach (RunEvent runEvent in mEvents)
                runEvent.ConfigChanged -= new EventHandler(mDefinition_ConfigChanged);
            mEvents.Clear();
        }

        public IConnectionMgr ConnectionMgr
        {
            set { mConnectionMgr = value; }
        }

        public void SetSelectedTestIdListProvider(ISelectedTestIdsProvider provider)
        {
            mSelectedTestIdsProvider = provider;
        }

        public void SetTestNameProvider(TestList testList)
        {
            mTestNameProvider = testList;
        }

        public void SetResultStatusProvider(ComplianceReporter complianceReporter)
        {
            mResultStatusProvider = complianceReporter;
        }

        public void RegisterRunEvent(RunEvent runEvent)
        {
            // No check for repeats: registering the same name twice adds a second entry, and
            // mFindEvent then always returns the first one.
            runEvent.ConfigChanged += new EventHandler(mDefinition_ConfigChanged);
            mEvents.Add(runEvent);
            // Only fills the primary slot while it holds the placeholder, so a primary event
            // already chosen is not replaced.
            if (mRunEvent.EventDefinitions[0] == mNoEvent && runEvent.Name == AteConstants.RUN_UNTIL_FAIL)
                mRunEvent.EventDefinitions[0] = runEvent;
        }

        /// <summary>
        /// The whole set-up as text, to tell whether a reload changed it.
        /// </summary>
        private string mStateString()
        {
            // Item values are appended in mAllDefinitions order, so a change to any single value,
            // or to the registered events, changes the string.
            string state = mRunEvent + ";" + mRunEvent.RepetitionDefinition.Name + ";" + mRunEventAction + ";" +
                mRunEventActionEnabled + ";" + mStoreMode;
            foreach (RunUntilDefinition definition in mAllDefinitions())
                foreach (RunConfigItem item in definition.Items)
                    state += ";" + item.Value;
            return state;
        }

        /// <summary>
        /// Restores the set-up kept in the settings (by Save) once the providers are in place.
        /// </summary>
        public void ConfigureProviders()
        {
            // A snapshot is taken before anything is restored, so ModelChanged fires once at the
            // end, and only if something really changed.
            string before = mStateString();
            Settings settings = Settings.GetInstance();
            // Each Activate call below raises ModelChanged on its own; suppressing them avoids a
            // burst of redraws during the restore.
            mSuppressModelChanged++;
            try
            {
                // Each default is the current value, so a missing setting leaves that part
                // unchanged. The primary event is restored before the secondary one, because the
                // secondary is checked against it.
                ActivateRunRepetition(settings.GetOrDefaultSetting(SETTING_PREFIX + "Repetition", mRunEvent.RepetitionDefinition.Name));
                ActivatePrimaryRunEvent(settings.GetOrDefaultSetting(SETTING_PREFIX + "PrimaryEvent", mRunEvent.EventDefinitions[0].Name));
                ActivateSecondaryRunEvent(settings.GetOrDefaultSetting(SETTING_PREFIX + "SecondaryEvent", mRunEvent.EventDefinitions[1].Name));
                mRunEventAction = RunEventActionFromString(settings.GetOrDefaultSetting(SETTING_PREFIX + "Action", mRunEventAction.ToString()));
                mRunEventActionEnabled = bool.Parse(settings.GetOrDefaultSetting(SETTING_PREFIX + "ActionEnabled", mRunEventActionEnabled.ToString()));
                mStoreMode = (StoreModeType)Enum.Parse(typeof(StoreModeType), settings.GetOrDefaultSetting(SETTING_PREFIX + "StoreMode", mStoreMode.ToString()), true);
                foreach (RunUntilDefinition definition in mAllDefinitions())
                    foreach (RunConfigItem item in definition.Items)
                        item.Value = settings.GetOrDefaultSetting(SETTING_PREFIX + definition.ConfigKey(item), item.Value);
            }
            catch (Exception e)
            {
                // a setting from another version of the application: keep the rest as it is
                if (!(e is ArgumentException || e is FormatException))
                    throw;
            }
            finally
            {
                // Runs even when the exception is rethrown, so ModelChanged is not left suppressed
                // for good.
                mSuppressModelChanged--;
            }
            if (mStateString() != before)
                mRaiseModelChanged();
        }

        /// <summary>
        /// Keeps the set-up in the settings, which are saved with the project.
        /// </summary>
        public void Save()
        {
            // Writes the same keys ConfigureProviders reads, storing names and enum text rather
            // than object references.
            Settings settings = Settings.GetInstance();
            settings.SetSetting(SETTING_PREFIX + "Repetition", mRunEvent.RepetitionDefinition.Name);
            settings.SetSetting(SETTING_PREFIX + "PrimaryEvent", mRunEvent.EventDefinitions[0].Name);
            settings.SetSetting(SETTING_PREFIX + "SecondaryEvent", mRunEvent.EventDefinitions[1].Name);
            settings.SetSetting(SETTING_PREFIX + "Action", mRunEventAction.ToString());
            settings.SetSetting(SETTING_PREFIX + "ActionEnabled", mRunEventActionEnabled.ToString());
            settings.SetSetting(SETTING_PREFIX + "StoreMode", mStoreMode.ToString());
            foreach (RunUntilDefinition definition in mAllDefinitions())
                foreach (RunConfigItem item in definition.Items)
                    settings.SetSetting(SETTING_PREFIX + definition.ConfigKey(item), item.Value);
        }

        /// <summary>
        /// Back to the set-up of a new project.
        /// </summary>
        public void Reset()
        {
            // Same snapshot-and-compare pattern as ConfigureProviders, so calling Reset on an
            // unchanged set-up raises nothing.
            string before = mStateString();
            mSetDefaults();
            if (mStateString() != before)
                mRaiseModelChanged();
        }
        #endregion

        #region Repetition and events
        public RunCondition RunEvent
        {
            get { return mRunEvent; }
        }

        public List<string> RunUntilRepetitionOptions
        {
            // ConvertAll returns a fresh list each time, so callers cannot change mRepetitions
            // through it.
            get { return mRepetitions.ConvertAll(r => r.Name); }
        }

        public List<string> PrimaryRunEventOptions
        {
            get { return mEvents.ConvertAll(e => e.Name); }
        }

        /// <summary>
        /// "None" and the events other than the primary one.
        /// </summary>
        public List<string> SecondaryRunEventOptions
        {
            get
            {
                List<string> options = new List<string>();
                // The placeholder is not in mEvents, so its name has to be added explicitly, and
                // it is put first.
                options.Add(NO_EVENT);
                foreach (RunEvent runEvent in mEvents)
                    if (runEvent != mRunEvent.EventDefinitions[0])
                        options.Add(runEvent.Name);
                return options;
            }
        }

        /// <summary>
        /// The events that can be chosen now.
        /// </summary>
        public List<string> AvailableRunEventOptions
        {
            get
            {
                // PrimaryRunEventOptions builds a new list, so adding NO_EVENT here leaves mEvents
                // untouched.
                List<string> options = PrimaryRunEventOptions;
                options.Add(NO_EVENT);
                return options;
            }
        }

        public void ActivateRunRepetition(string name)
        {
            // Case-insensitive lookup; ConfigureProviders relies on the ArgumentException for an
            // unknown name.
            RunRepetition repetition = mRepetitions.Find(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
            if (repetition == null)
                throw new ArgumentException("Run repetition '" + name + "' does not exist.");
            mRunEvent.RepetitionDefinition = repetition;
            mRaiseModelChanged();
        }

        public void ActivatePrimaryRunEvent(string name)
        {
            RunEvent runEvent = mFindEvent(name);
            if (runEvent == null)
                throw new ArgumentException("Run event '" + name + "' does not exist.");
            mRunEvent.EventDefinitions[0] = runEvent;
            // Keeps the two slots distinct. For example, with primary Fail and secondary Limit,
            // making Limit primary sets the secondary back to None.
            if (mRunEvent.EventDefinitions[1] == runEvent)
                mRunEvent.EventDefinitions[1] = mNoEvent;
            mRaiseModelChanged();
        }

        public void ActivateSecondaryRunEvent(string name)
        {
            RunEvent runEvent = string.Equals(name, NO_EVENT, StringComparison.OrdinalIgnoreCase) ? mNoEvent : mFindEvent(name);
            // While slot 0 holds the placeholder, choosing "None" as secondary also throws,
            // because it is the same object as the primary.
            if (runEvent == null || runEvent == mRunEvent.EventDefinitions[0])
                throw new ArgumentException("'" + name + "' cannot be the secondary run event.");
            mRunEvent.EventDefinitions[1] = runEvent;
            mRaiseModelChanged();
        }

        private RunEvent mFindEvent(string name)
        {
            // Returns the first match when several events share a name, or null when none matches.
            return mEvents.Find(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private IEnumerable<RunUntilDefinition> mAllDefinitions()
        {
            // Repetitions come before events; this order fixes the order of mStateString,
            // GetConfigInfo, and which item mFindItem returns when keys collide.
            foreach (RunRepetition repetition in mRepetitions)
                yield return repetition;
            foreach (RunEvent runEvent in mEvents)
                yield return runEvent;
        }

        /// <summary>
        /// Whether an event is watched: for an action on it or to choose the stored trials.
        /// </summary>
        public bool RunEventEnabled
        {
            // Event store mode needs detection even when no action is enabled, since
            // StoreCurrentTrial depends on it.
            get { return mRunEventActionEnabled || mStoreMode == StoreModeType.Event; }
        }

        public RunEventActionType RunEventAction
        {
            get { return mRunEventAction; }
            // The setter raises ModelChanged even when the value is unchanged.
            set { mRunEventAction = value; mRaiseModelChanged(); }
        }

        public bool RunEventActionEnabled
        {
            get { return mRunEventActionEnabled; }
            set { mRunEventActionEnabled = value; mRaiseModelChanged(); }
        }

        /// <summary>
        /// The actions other than None.
        /// </summary>
        public List<string> RunEventActionOptions
        {
            get
            {
                List<string> options = new List<string>();
                foreach (RunEventActionType action in Enum.GetValues(typeof(RunEventActionType)))
                    if (action != RunEventActionType.None)
                        options.Add(action.ToString());
                return options;
            }
        }

        public RunEventActionType RunEventActionFromString(string action)
        {
            // Input is trimmed and compared case-insensitively, so " pause " gives Pause; "None"
            // is accepted here although it is not offered. A null action throws from Trim.
            foreach (RunEventActionType value in Enum.GetValues(typeof(RunEventActionType)))
                if (string.Equals(value.ToString(), action.Trim(), StringComparison.OrdinalIgnoreCase))
                    return value;
            throw new ArgumentException("Run event action '" + action + "' does not exist.");
        }

        public bool StopRunOnTestAbort
        {
            get { return mStopRunOnTestAbort; }
            set { mStopRunOnTestAbort = value; }
        }

        /// <summary>
        /// Whether the runner waits for the user before each test (a remote framework property).
        /// </summary>
        public bool PauseOnTestStart
        {
            get { return mPauseOnTestStart; }
            set { mPauseOnTestStart = value; }
        }

        public bool RepetitionPause
        {
            get { return mRunEvent.RepetitionDefinition.PauseBetweenRepetitions; }
        }
        #endregion

        #region Store mode
        public StoreModeType StoreMode
        {
            get { return mStoreMode; }
        }

        public List<string> AvailableStoreModes
        {
            get { return new List<string>(Enum.GetNames(typeof(StoreModeType))); }
        }

        /// <summary>
        /// Changes the store mode. Stored results were kept under the old mode, so they are
        /// cleared: at once when discardUnsaved, else after the user agrees.
        /// </summary>
        public void SetStoreMode(StoreModeType storeMode, bool discardUnsaved)
        {
            // Choosing the current mode does nothing: there is no prompt and no event.
            if (storeMode == mStoreMode)
                return;
            // Results are only cleared, and the user only asked, when the reporter holds reported
            // tests.
            if (mResultStatusProvider != null && mResultStatusProvider.ReportedTests.Count > 0)
            {
                // Button2, the Cancel button, is preselected, so pressing Enter keeps the results.
                if (!discardUnsaved && UserMsg.Ask(Utils.MainGui, "Changing the store mode deletes the current results. Continue?",
                        "Store Mode", MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button2) != DialogResult.OK)
                {
                    // Raised even though nothing changed, so the views show the unchanged mode
                    // again instead of the one just picked.
                    mRaiseModelChanged();
                    return;
                }
                mResultStatusProvider.ClearResults();
            }
            mStoreMode = storeMode;
            mRaiseModelChanged();
        }

        /// <summary>
        /// The word for the kept trials, as in "Worst Actual" or "Worst first".
        /// </summary>
        public string StoreModeAccumulationString
        {
            get { return mStoreMode.ToString(); }
        }

        /// <summary>
        /// Whether the trial just run keeps its details: always for Worst (the reporter keeps the
        /// worst ones), only when the event occurred in it for Event.
        /// </summary>
        public bool StoreCurrentTrial
        {
            // Worst always gives true; Event gives true only for a trial in which OnTrialComplete
            // saw an event.
            get { return mStoreMode != StoreModeType.Event || mEventInCurrentTrial; }
        }
        #endregion

        #region Running
        public void OnStartingRun()
        {
            mCompletedTrials = 0;
            mDetectedEvent = null;
            mEventInCurrentTrial = false;
            mCompletionStatusMessage = string.Empty;
            // Event detection is cleared so nothing detected in a previous run carries into the
            // first trial of this one.
            foreach (RunEvent runEvent in mEvents)
                runEvent.Reset();
        }

        /// <summary>
        /// Called after each run of the selected tests: checks the events and says whether
        /// another run follows. An event with the Stop action (or Pause, when the user chooses to
        /// stop) ends the run; so does the end of the repetition.
        /// </summary>
        public bool OnTrialComplete()
        {
            // Counting first makes the number include this trial. After the first trial it is 1,
            // so messages say "run 1".
            mCompletedTrials++;
            mEventInCurrentTrial = false;
            if (mRunEvent.EventDefined)
            {
                // Both slots are checked; each detected event is reset at once so the next trial
                // starts clean, and only the run's first detection is kept in mDetectedEvent.
                foreach (RunEvent runEvent in mRunEvent.EventDefinitions)
                {
                    if (runEvent.Detected)
                    {
                        mEventInCurrentTrial = true;
                        if (mDetectedEvent == null)
                            mDetectedEvent = runEvent;
                        runEvent.Reset();
                    }
                }
                // Without an enabled action a detection only marks the trial, which still matters
                // for Event store mode.
                if (mEventInCurrentTrial && mRunEventActionEnabled)
                {
                    if (mRunEventAction == RunEventActionType.Stop)
                        return false;
                    // Any answer other than Yes ends the run. The name shown is the first event of
                    // the run, which may come from an earlier trial.
                    if (mRunEventAction == RunEventActionType.Pause &&
                        UserMsg.Ask(Utils.MainGui, "Run event '" + mDetectedEvent.Name + "' occurred in run " + mCompletedTrials +
                            ". Continue the run?", "Run Event", MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                        return false;
                }
            }
            // The repetition decides from the count of trials completed. Events are checked before
            // it, so an event on the last trial still applies its action.
            if (!mRunEvent.RepetitionDefinition.ShouldRepeat(mCompletedTrials))
                return false;
            // The pause only happens when another trial follows, and the connection is reset only
            // after the user agrees.
            if (mRunEvent.RepetitionDefinition.PauseBetweenRepetitions)
            {
                if (UserMsg.Ask(Utils.MainGui, "Run " + mCompletedTrials + " is complete. Start the next run?", "Run",
                        MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button1) != DialogResult.OK)
                    return false;
                if (mConnectionMgr != null)
                    mConnectionMgr.ResetCurrentConnection();
            }
            return true;
        }

        public long CompletedTrials
        {
            get { return mCompletedTrials; }
        }

        /// <summary>
        /// Called when the run ends: sets the completion message and sends the e-mail.
        /// </summary>
        public void OnRunComplete()
        {
            if (mRunEvent.EventDefined)
            {
                // When nothing was detected, only the primary event is named. For example, five
                // trials without an event give "Run event 'X' did not occur in 5 run(s)."
                mCompletionStatusMessage = mDetectedEvent == null
                    ? "Run event '" + mRunEvent.EventDefinitions[0].Name + "' did not occur in " + mCompletedTrials + " run(s)."
                    : "Run event '" + mDetectedEvent.Name + "' occurred in run " + mCompletedTrials + ": " + mDetectedEvent.DetectionInfo + ".";
            }
            else
            {
                mCompletionStatusMessage = mCompletedTrials + " run(s) completed.";
            }
            // The message is built before sending, so the e-mail body contains it.
            if (mEmailEnabled)
            {
                mSendEmail();
            }
        }

        public string CompletionStatusMessage
        {
            get { return mCompletionStatusMessage; }
        }

        /// <summary>
        /// The set-up in words, e.g. "Run 3 selected tests 5 times; stop on event 'Fail'."
        /// </summary>
        public string GetDescription()
        {
            string description = "Run";
            if (mSelectedTestIdsProvider != null)
            {
                // The count comes from the provider at call time, so the description follows the
                // current selection.
                List<int> ids = mSelectedTestIdsProvider.GetCheckedTestList();
                description += " " + ids.Count + " selected test(s)";
                // A name is shown only for exactly one selected test that the test list can find.
                if (ids.Count == 1 && mTestNameProvider != null && mTestNameProvider.GetTest(ids[0]) != null)
                    description += " ('" + mTestNameProvider.GetTest(ids[0]).Header.Name + "')";
            }
            RunRepetition repetition = mRunEvent.RepetitionDefinition;
            // Any repetition other than the n-times and manual-stop types is described as "once".
            description += repetition is RunRepetitionNTimes ? " " + ((RunRepetitionNTimes)repetition).NumRuns + " times"
                         : repetition is RunRepetitionManualStop ? " until stopped" : " once";
            if (mRunEvent.EventDefined)
            {
                string events = "'" + mRunEvent.EventDefinitions[0].GetDescription() + "'";
                // The secondary event is mentioned only when its slot holds something other than
                // the placeholder type.
                if (!(mRunEvent.EventDefinitions[1] is RunEventNone))
                    events += " or '" + mRunEvent.EventDefinitions[1].GetDescription() + "'";
                if (mRunEventActionEnabled)
                    description += "; " + mRunEventAction.ToString().ToLower() + " on event " + events;
                // Both clauses can appear. For example, Stop enabled and Event mode give "; stop
                // on event 'A'; store the trials with event 'A'".
                if (mStoreMode == StoreModeType.Event)
                    description += "; store the trials with event " + events;
            }
            return description + ".";
        }
        #endregion

        #region E-mail
        public bool EmailEnabled
        {
            get { return mEmailEnabled; }
            set { mEmailEnabled = value; mRaiseModelChanged(); }
        }

        public EmailInfo Email
        {
            get { return mEmail; }
        }

        public void ConfigureEmail(string to, string from, string server)
        {
            // The new settings are built and validated on a separate object, so if Validate
            // throws, mEmail keeps its previous values.
            EmailInfo email = new EmailInfo();
            email.To = to;
            email.From = from;
            email.Server = server;
            email.Validate();
            mEmail = email;
            mRaiseModelChanged();
        }

        private void mSendEmail()
        {
            try
            {
                // Only a host name is given, so the client's default port and credentials apply;
                // the using block disposes the client.
                using (SmtpClient client = new SmtpClient(mEmail.Server))
                {
                    client.Send(mEmail.From, mEmail.To, "Run complete: " + Settings.GetInstance().LongAppName,
                        GetDescription() + Environment.NewLine + mCompletionStatusMessage);
                }
            }
            catch (Exception e)
            {
                // A failure is appended to the status message instead of being thrown, so
                // OnRunComplete still finishes.
                mCompletionStatusMessage += Environment.NewLine + "The e-mail could not be sent: " + e.Message;
            }
        }
        #endregion

        #region Config access (remote)
        private RunConfigItem mFindItem(string key, out RunUntilDefinition owner)
        {
            // Keys are compared case-insensitively across all definitions, and the first matching
            // item wins.
            foreach (RunUntilDefinition definition in mAllDefinitions())
                foreach (RunConfigItem item in definition.Items)
                    if (string.Equals(definition.ConfigKey(item), key, StringComparison.OrdinalIgnoreCase))
                    {
                        owner = definition;
                        return item;
                    }
            owner = null;
            return null;
        }

        public bool ConfigExists(string key)
        {
            RunUntilDefinition owner;
            // A null key gives false without searching.
            return key != null && mFindItem(key, out owner) != null;
        }

        public string GetConfig(string key)
        {
            RunUntilDefinition owner;
            RunConfigItem item = mFindItem(key, out owner);
            if (item == null)
                throw new ArgumentException("Run setting '" + key + "' does not exist.");
            return item.Value;
        }

        /// <summary>
        /// Throws ArgumentException for an unknown setting or a value it does not accept.
        /// </summary>
        public void SetConfig(string key, string value)
        {
            RunUntilDefinition owner;
            RunConfigItem item = mFindItem(key, out owner);
            if (item == null)
                throw new ArgumentException("Run setting '" + key + "' does not exist.");
            // If the item refuses the value, the exception is thrown here and ModelChanged is not
            // raised.
            item.Value = value;
            mRaiseModelChanged();
        }

        public string[] GetConfigOptions(string key)
        {
            RunUntilDefinition owner;
            RunConfigItem item = mFindItem(key, out owner);
            if (item == null)
                throw new ArgumentException("Run setting '" + key + "' does not exist.");
            // A null option list means any text is accepted, which is reported as a single marker
            // string.
            return item.Options ?? new string[] { AteConstants.STR_ACCEPTS_USER_DEFINED_TEXT };
        }

        public IEnumerable<ConfigInfo> GetConfigInfo()
        {
            List<ConfigInfo> infos = new List<ConfigInfo>();
            // One entry per item, keyed by ConfigKey; the label is the definition name plus the
            // item label without trailing colons, so "N Times" with "Runs:" gives "N Times Runs".
            foreach (RunUntilDefinition definition in mAllDefinitions())
                foreach (RunConfigItem item in definition.Items)
                    infos.Add(new ConfigInfo("Run", definition.ConfigKey(item),
                        new ReadOnlyCollection<string>(GetConfigOptions(definition.ConfigKey(item))),
                        definition.Name + " " + item.Label.TrimEnd(':'), "Setting of the run definition '" + definition.Name + "'.", false, true));
            return infos;
        }
        #endregion
    }
}
