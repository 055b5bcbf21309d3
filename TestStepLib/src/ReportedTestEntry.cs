/*
 * Builds report records of a test run and tracks the files a test produced. ReportedTestTrialItem
 * copies what a ComplianceStep measured, evaluating a numeric actual value through Evaluator and
 * formatting it with its units. ReportedTestTrialComplianceItem adds pass state, a margin and a
 * margin status graded against thresholds from Settings. TestFilesAssociation holds files at test
 * level and, through TrialFilesAssociation, per trial, so one trial's files can be deleted and
 * later trial numbers shifted down. Both association classes keep ArrayLists at run time and
 * mirror them into arrays: PrepareForSerialization must run before they are written, and
 * RestoreAfterDeserialization after they are read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using AgtAppUtilClass;
using TestStepLib.Steps;

namespace TestStepLib {

    /// <summary>
    /// XmlSerializer writes this class under the root name Result and stores only public fields and
    /// read-write properties, so the private numeric cache is not stored and get-only flags are
    /// recomputed after reading.
    /// </summary>
    [XmlRoot("Result")]
    public class ReportedTestTrialItem {
        public const string FormatStr = "#,##0.####";
        public string ActualText;
        public string ActualDescriptorNoSummary;
        public string ActualDescriptor;

        public string ActualValue;              // This value substitutes for SummaryActualValue
        /// <summary>
        /// Stays NaN until the step constructor copies the step's value.
        /// </summary>
        public double DoubleActualValue = double.NaN;
        public string Units = string.Empty;
        public string DescriptorTag;
        public string ShortDescriptorTag;
        public string LinkText = "";
        public string LinkFile = "";
        public bool InsertAtFront;
        private string mImageFile;
        private bool mAccumulateStatistics;
        private string mImageCaption;
        public bool IsSummaryReference = true;
        private string mReportImageDescription;
        public bool IsFixedWidthText;
        public int StepNum;

        /// <summary>
        /// The actual value is resolved first, through mSetActualValue and the shared Evaluator
        /// instance, and the display fields follow. The link pair is copied only when the step
        /// names a link file, so otherwise both stay empty strings.
        /// </summary>
        public ReportedTestTrialItem(ComplianceStep cstep) {
            var cs = cstep;
            var e = Evaluator.Instance;
            e.SubstituteVars(cs.GetTestDescriptor(e, cs));
            string actDesc = e.SubstituteVars(cs.ActualDescriptor);
            ActualDescriptor = Utils.CopyString(actDesc);
            mSetActualValue(e, cs);
            Units = cstep.Units;
            ImageFile = cstep.Imagefile;
            IsSummaryReference = cstep.SummaryReference;
            InsertAtFront = cstep.InsertAtFront;
            DoubleActualValue = cstep.DoubleActualValue;
            ImageCaption = Utils.CopyString(cstep.ImageCaption);
            AccumulateStatistics = cstep.AccumulateStatistics;
            ReportImageDescription = Utils.CopyString(cstep.ReportImageDescription);

            if (cstep.LinkFile != null && cstep.LinkFile != "") {
                LinkFile = cstep.LinkFile;
                LinkText = cstep.LinkText;
            }

            ReportImageDescription = Utils.CopyString(cstep.ReportImageDescription);
            IsFixedWidthText = cstep.code;
            ImageFile = Utils.CopyString(cstep.Imagefile);
        }

        private bool mHasImage {
            get { return ImageFile != null && ImageFile != string.Empty; }
        }
        public string ImageFile {
            get { return mImageFile; }
            set { mImageFile = value; }
        }
        public bool AccumulateStatistics {
            get { return mAccumulateStatistics; }
            set { mAccumulateStatistics = value; }
        }
        public string ImageCaption {
            // default to actual descriptor if not set
            get { if (mImageCaption != null) return mImageCaption; return ActualDescriptor; }
            set { mImageCaption = value; }
        }
        /// <summary>
        /// With an image, the summary shows ReportImageDescription, which falls back to
        /// ImageCaption and then to ActualDescriptor, so an item with only ActualDescriptor set
        /// yields that text either way.
        /// </summary>
        public string SummaryActualDescriptor {
            get {
                // use the report image description if we have an image
                if (mImageFile != null && mImageFile != "")
                    return ReportImageDescription;
                return ActualDescriptor;
            }
        }
        public string ReportImageDescription {
            get
            {
                if (mReportImageDescription != null) return mReportImageDescription;
                return ImageCaption;
            }
            set { mReportImageDescription = value; }
        }
        public bool HasImage {
            get { return ImageFile != null && ImageFile != string.Empty; }
        }
        /// <summary>
        /// These two flags split summary references by AccumulateStatistics, so each summary
        /// reference is in exactly one of them and a non-summary item is in neither.
        /// </summary>
        public bool IsSummaryNonStatisticReference {
            get { return IsSummaryReference && !AccumulateStatistics; }
        }
        public bool IsSummaryStatisticReference {
            get { return IsSummaryReference && AccumulateStatistics; }
        }

        public ReportedTestTrialItem() { }

        /// <summary>
        /// Returns the flag cached from the step when the step constructor built the item. Without
        /// it, as after XML reading, it infers numeric text: true when ActualValue starts with
        /// DoubleActualValue's ToString and ends with Units, e.g. "1.5V" with 1.5 and "V".
        /// ActualValue must not be null on that path, and the inferred result is not cached.
        /// </summary>
        public bool IsNumeric() {
            if (this.mIsNumeric != null)
                return (bool)this.mIsNumeric;
            var ret = this.ActualValue.StartsWith(this.DoubleActualValue.ToString()) &&
                      this.ActualValue.EndsWith(this.Units);
            return ret;
        }

        /// <summary>
        /// Throws only when both ActualValue and ActualText are present on this item; either one
        /// alone, or neither, passes.
        /// </summary>
        void mAssertValidActual() {
            bool haveActualText = ActualText != null && ActualText != string.Empty;
            bool haveActualValue = ActualValue != null && ActualValue != string.Empty;
            if (haveActualValue) {
                if (haveActualText) {
                    const string msg = "A compliance step cannot have both ActualText and an " +
                        "SummaryActualValue";
                    throw new Exception(msg);
                }
            }
        }

        /// <summary>
        /// A numeric step's ActualValue is an expression: it is evaluated, formatted by
        /// Utils.FormatSci with the step's precision digits and suffixed with cs.GetUnits(). A text
        /// step's ActualText is passed through unchanged. The check runs before ActualValue is
        /// assigned here.
        /// </summary>
        void mSetActualValue(Evaluator e, ComplianceStep cs) {
            int precisionDigits = ComplianceStep.GetPrecisionDigits(cs);

            // setup to generate the report
            this.mAssertValidActual();
            this.mIsNumeric = cs.IsNumeric;
            if (cs.IsNumeric) {
                var d = e.Evaluate(cs.ActualValue);
                this.ActualValue = Utils.FormatSci(d, precisionDigits) + cs.GetUnits();
            }
            else {
                this.ActualValue = cs.ActualText;
            }
        }

        /// <summary>
        /// Null means unknown. Only mSetActualValue sets it.
        /// </summary>
        System.Nullable<bool> mIsNumeric;
    }


    /// <summary>
    /// Adds pass state and margin to the reported item. The margin is kept as text and parsed only
    /// when MarginStatus is read.
    /// </summary>
    public class ReportedTestTrialComplianceItem : ReportedTestTrialItem {

        public enum eMarginStatus { PASS, WARN, FAIL }

        /// <summary>
        /// mPassed is assigned directly, so the check in the Passed setter does not run here.
        /// </summary>
        public ReportedTestTrialComplianceItem(ComplianceStep cstep) : base(cstep) {
            this.mPassed = cstep.Passed;
            this.Margin = cstep.Margin;
            this.DoubleMargin = cstep.DoubleMargin;
        }

        private bool mPassed;
        private string mMargin;

        public double DoubleMargin = double.MaxValue;

        /// <summary>
        /// Thresholds are read from Settings on every call, so a change there applies without
        /// rebuilding the item. With highlighting disabled, every item reports PASS.
        /// </summary>
        public eMarginStatus MarginStatus {
            get {
                var warnPercent = Settings.GetInstance().MarginWarningLevel;
                var cricticalPercent = Settings.GetInstance().MarginCriticalLevel;
                var marginEnabled = Settings.GetInstance().MarginHighlightingEnabled;
                if (marginEnabled)
                    return this.mGetMarginStatus(this.mMargin, (double)warnPercent, (double)cricticalPercent);
                return eMarginStatus.PASS;
            }
        }
        /// <summary>
        /// Grades the margin text against two percent thresholds, warn above critical: with warn 10
        /// and critical 0, "25" is PASS, "5" is WARN and "-3" is FAIL. Empty or null text, NaN and
        /// ±double.MaxValue count as PASS. Text that double.Parse cannot read throws
        /// FormatException.
        /// </summary>
        eMarginStatus mGetMarginStatus(string MarginStr, double WarnPercent, double CriticalPercent) {
            if (MarginStr == "" || MarginStr == null) return eMarginStatus.PASS;
            double margin = double.Parse(MarginStr);
            if (double.IsNaN(margin) || Math.Abs(margin) == double.MaxValue)
                return eMarginStatus.PASS;
            if (margin >= WarnPercent) return eMarginStatus.PASS;
            if (margin >= CriticalPercent) return eMarginStatus.WARN;
            else return eMarginStatus.FAIL;
        }
        public string Margin {
            get { return this.mMargin; }
            set { this.mMargin = value; }
        }
        /// <summary>
        /// Throws for an empty or null margin instead of returning a bare "%"; otherwise "12.5"
        /// becomes "12.5%".
        /// </summary>
        public string MarginAsPercentString {
            get {
                if (this.mMargin == null || this.mMargin == "")
                    throw new Exception("All tests must be marginable");
                return this.mMargin + "%"; }
        }
        public ReportedTestTrialComplianceItem() { }
        public bool Passed {
            get { return this.mPassed; }
            // Utils.AssertSerializingReport runs before every assignment made through this setter,
            // including those XmlSerializer makes when reading a report.
            set { Utils.AssertSerializingReport();
                  this.mPassed = value; }
        }
        /// <summary>
        /// An explicit TestDescriptor is used for both the long and the short tag. Otherwise the
        /// pass limits supply each form, and with no pass limits both tags become "Refer to
        /// Specification".
        /// </summary>
        public virtual void SetTestDescriptor(Evaluator e, ComplianceStep cs) {
            string descriptorTag, shortDescriptorTag;
            if (cs.TestDescriptor == null || cs.TestDescriptor=="") {
                if (cs.PassLimits != null) {
                    descriptorTag = cs.PassLimits.GetTestDescriptor(e, cs);
                    shortDescriptorTag = cs.PassLimits.GetShortTestDescriptor(e, cs);
                }
                else {
                    descriptorTag = "Refer to Specification";
                    shortDescriptorTag = "Refer to Specification";
                }
            }
            else {
                descriptorTag = cs.TestDescriptor;
                shortDescriptorTag = cs.TestDescriptor;
            }
            this.DescriptorTag = descriptorTag;
            this.ShortDescriptorTag = shortDescriptorTag;
        }
    }

    /// <summary>
    /// Files created during one trial. FileNames exposes the array that PrepareForSerialization
    /// fills. RestoreAfterDeserialization appends that array to the run-time list, so calling it
    /// twice duplicates names, and calling it with no array throws.
    /// </summary>
    [Serializable]
    public class TrialFilesAssociation {
        private long mTrial;
        private System.Collections.ArrayList mFileNames = new System.Collections.ArrayList();
        private string[] mSerializableFileNames;

        public long Trial {
            get { return mTrial; }
            set { mTrial = value; }
        }
        public string[] FileNames {
            get { return mSerializableFileNames; }
            set { mSerializableFileNames = value; }
        }

        public TrialFilesAssociation() { }
        internal TrialFilesAssociation(long trial) {
            mTrial = trial;
        }

        internal void AddFile(string fileName) {
            mFileNames.Add(fileName);
        }

        /// <summary>
        /// Files already missing are skipped. The list is cleared, but the serialized array is left
        /// as it is.
        /// </summary>
        internal void DeleteAllFiles() {
            foreach (string fileName in mFileNames) {
                if (System.IO.File.Exists(fileName))
                    System.IO.File.Delete(fileName);
            }
            mFileNames.Clear();
        }

        internal void PrepareForSerialization() {
            mSerializableFileNames = (string[])mFileNames.ToArray(typeof(string));
        }

        internal void RestoreAfterDeserialization() {
            foreach (string fileName in mSerializableFileNames)
                mFileNames.Add(fileName);
        }
    }

    /// <summary>
    /// Files of one test: names not tied to a trial, plus one TrialFilesAssociation per trial
    /// number.
    /// </summary>
    [Serializable]
    public class TestFilesAssociation {
        public int TestID;

        private System.Collections.ArrayList mFileNames = new
            System.Collections.ArrayList();
        private System.Collections.ArrayList mTrialFilesAssociations = new
            System.Collections.ArrayList();
        private string[] mSerializableFileNames;
        private TrialFilesAssociation[] mSerializableTrialFilesAssociations;

        public string[] FileNames {
            get { return mSerializableFileNames; }
            set { mSerializableFileNames = value; }
        }
        public TrialFilesAssociation[] TrialFilesAssociations {
            get { return mSerializableTrialFilesAssociations; }
            set { mSerializableTrialFilesAssociations = value; }
        }

        /// <summary>
        /// Counts the run-time list, so it reads 0 after deserialization until
        /// RestoreAfterDeserialization has run.
        /// </summary>
        public int NumTrials {
            get { return mTrialFilesAssociations.Count; }
        }

        public TestFilesAssociation() { }
        internal TestFilesAssociation(int testID) {
            TestID = testID;
        }

        /// <summary>
        /// A path containing the test's trial prefix from AteFileManager goes to the test's current
        /// trial; any other path stays at test level.
        /// </summary>
        internal void AddFile(Test test, string pathFileName) {
            if (ContainsTrialInfo(test, pathFileName))
                AddFile(test.CurrentTrialNum, pathFileName);
            else mFileNames.Add(pathFileName);
        }
        /// <summary>
        /// Same split, but the trial number comes from the file name itself.
        /// </summary>
        internal void AddFile(string pathFileName) {
            int trial = ExtractTrialInfo(pathFileName);
            if (trial > 0)
                AddFile(trial, pathFileName);
            else mFileNames.Add(pathFileName);
        }
        /// <summary>
        /// Expects names like "3_2_scope.png": at least three parts split on '_', the first an
        /// integer, and returns the second, here 2. int.TryParse writes 0 on failure, so
        /// "3_x_a.png" or a name with fewer parts yields 0, which the caller treats as no trial. A
        /// negative second part also lands at test level.
        /// </summary>
        int ExtractTrialInfo(string pathFileName) {
            int retVal = 0;
            string fileName = System.IO.Path.GetFileName(pathFileName);

            string[] arr = fileName.Split(new char[] { '_' });
            if (arr != null && arr.GetLength(0) > 2) {
                if (int.TryParse(arr[0], out retVal)) {
                    if (int.TryParse(arr[1], out retVal)) {
                        return retVal;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Adds the file to every association with this trial number. A new association is created
        /// only when none matches, so this method never creates two for one trial.
        /// </summary>
        void AddFile(long trial, string pathFileName) {
            bool hasTrialFileAssociation = false;
            foreach (TrialFilesAssociation trialFileAssociation in mTrialFilesAssociations) {
                if (trialFileAssociation.Trial == trial) {
                    trialFileAssociation.AddFile(pathFileName);
                    hasTrialFileAssociation = true;
                }
            }
            if (!hasTrialFileAssociation) {
                TrialFilesAssociation trialFileAssociation = new TrialFilesAssociation(trial);
                trialFileAssociation.AddFile(pathFileName);
                mTrialFilesAssociations.Add(trialFileAssociation);
            }
        }

        // Return true if the file path contains the test trial prefix.
        bool ContainsTrialInfo(Test test, string pathFileName) {
            string strSearchTerm = AteFileManager.Instance.MakeTestTrialPrefix(test);

            int indxFrom = pathFileName.IndexOf(strSearchTerm);
            return indxFrom >= 0;
        }

        /// <summary>
        /// The break is required: removing from the ArrayList invalidates the enumerator, so
        /// continuing the foreach would throw InvalidOperationException. Only the first association
        /// with this number is removed.
        /// </summary>
        internal void DeleteFilesForTrial(long trial) {
            foreach (TrialFilesAssociation trialFilesAssociation in mTrialFilesAssociations) {
                if (trialFilesAssociation.Trial == trial) {
                    trialFilesAssociation.DeleteAllFiles();
                    mTrialFilesAssociations.Remove(trialFilesAssociation);
                    break;
                }
            }
        }

        /// <summary>After a trial is deleted the later trials are numbered down by one.</summary>
        internal void NumberTrialsDownAfter(long trial) {
            // Example: with trials 1 to 4, DeleteFilesForTrial(2) followed by this call with 2
            // leaves trials 1, 2 and 3, where the new 2 and 3 hold the files of the old 3 and 4.
            foreach (TrialFilesAssociation trialFilesAssociation in mTrialFilesAssociations) {
                if (trialFilesAssociation.Trial > trial)
                    trialFilesAssociation.Trial--;
            }
        }

        /// <summary>
        /// The trial associations are emptied but stay in the list, so NumTrials is unchanged.
        /// </summary>
        internal void DeleteAllFiles() {
            foreach (string fileName in mFileNames) {
                if (System.IO.File.Exists(fileName))
                    System.IO.File.Delete(fileName);
            }
            mFileNames.Clear();

            foreach (TrialFilesAssociation trialFileAssociation in mTrialFilesAssociations) {
                trialFileAssociation.DeleteAllFiles();
            }
        }

        /// <summary>
        /// Each trial is prepared first, so its FileNames array is filled before the trial is
        /// placed into the array that gets written.
        /// </summary>
        internal void PrepareForSerialization() {
            foreach (TrialFilesAssociation tfa in mTrialFilesAssociations)
                tfa.PrepareForSerialization();
            mSerializableFileNames = (string[])mFileNames.ToArray(typeof(string));
            mSerializableTrialFilesAssociations = (TrialFilesAssociation[])
                mTrialFilesAssociations.ToArray(typeof(TrialFilesAssociation));
        }

        /// <summary>
        /// Rebuilds both lists from the arrays, then each trial's own list. Both arrays must be
        /// present, or the foreach throws NullReferenceException.
        /// </summary>
        internal void RestoreAfterDeserialization() {
            foreach (string fileName in mSerializableFileNames)
                mFileNames.Add(fileName);
            foreach (TrialFilesAssociation tfa in mSerializableTrialFilesAssociations)
                mTrialFilesAssociations.Add(tfa);
            foreach (TrialFilesAssociation tfa in mTrialFilesAssociations)
                tfa.RestoreAfterDeserialization();
        }
    }
}
