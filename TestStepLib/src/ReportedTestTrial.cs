using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TestStepLib.Steps;

namespace TestStepLib
{
    /// <summary>
    /// One trial of a test: its result rows in report order, and the summary taken from the
    /// compliance row with the smallest margin. Serialized into report.dat.
    /// </summary>
    [Serializable]
    public class ReportedTestTrial
    {
        private bool mIsComplete;
        private bool mIsExtremeTrial = true;

        /// <summary>Zero-based trial number.</summary>
        public long TrialNum;

        [XmlArray("Results")]
        [XmlArrayItem("Result", typeof(ReportedTestTrialItem))]
        [XmlArrayItem("ComplianceResult", typeof(ReportedTestTrialComplianceItem))]
        public List<ReportedTestTrialItem> ReportedTestTrialItems = new List<ReportedTestTrialItem>();

        /// <summary>A table of values the test reports with the trial, handed to remote clients.</summary>
        public TrialSummaryTable UserTable = new TrialSummaryTable();

        public ReportedTestTrial()
        {
        }

        /// <summary>A trial that is not among the stored extreme trials.</summary>
        internal ReportedTestTrial(long trialNum, bool isExtremeTrial)
        {
            TrialNum = trialNum;
            mIsExtremeTrial = isExtremeTrial;
        }

        [XmlIgnore]
        public long TrialNumOneBased
        {
            get { return TrialNum + 1; }
        }

        [XmlIgnore]
        public bool IsComplete
        {
            get { return mIsComplete; }
            set { mIsComplete = value; }
        }

        [XmlIgnore]
        public bool IsExtremeTrial
        {
            get { return mIsExtremeTrial; }
        }

        [XmlIgnore]
        public bool HasImages
        {
            get { return ReportedTestTrialItems.Any(i => i.HasImage); }
        }

        [XmlIgnore]
        public List<ReportedTestTrialComplianceItem> ReportedTestTrialComplianceItems
        {
            get { return ReportedTestTrialItems.OfType<ReportedTestTrialComplianceItem>().ToList(); }
        }

        [XmlIgnore]
        public List<ReportedTestTrialItem> ReportedTestTrialImageItems
        {
            get { return ReportedTestTrialItems.Where(i => i.HasImage).ToList(); }
        }

        /// <summary>
        /// The compliance row with the smallest margin, or the first row when the trial holds no
        /// compliance row.
        /// </summary>
        private ReportedTestTrialItem mSummaryItem
        {
            get
            {
                ReportedTestTrialComplianceItem worst = null;
                foreach (ReportedTestTrialComplianceItem ci in ReportedTestTrialComplianceItems)
                {
                    if (ci.IsSummaryReference && (worst == null || ci.DoubleMargin < worst.DoubleMargin))
                        worst = ci;
                }
                if (worst != null)
                    return worst;
                return ReportedTestTrialItems.FirstOrDefault();
            }
        }

        [XmlIgnore]
        public string SummaryActualDescriptor
        {
            get { ReportedTestTrialItem i = mSummaryItem; return i == null ? "" : i.SummaryActualDescriptor; }
        }

        [XmlIgnore]
        public string SummaryActualValue
        {
            get
            {
                ReportedTestTrialItem i = mSummaryItem;
                if (i == null)
                    return "";
                return string.IsNullOrEmpty(i.ActualText) ? i.ActualValue : i.ActualText;
            }
        }

        [XmlIgnore]
        public string SummaryActualText
        {
            get { return SummaryActualValue; }
        }

        [XmlIgnore]
        public string SummaryActualValueUnits
        {
            get { ReportedTestTrialItem i = mSummaryItem; return i == null ? "" : i.Units; }
        }

        [XmlIgnore]
        public double SummaryDoubleActualValue
        {
            get { ReportedTestTrialItem i = mSummaryItem; return i == null ? double.NaN : i.DoubleActualValue; }
        }

        [XmlIgnore]
        public double SummaryDoubleMargin
        {
            get
            {
                ReportedTestTrialComplianceItem i = mSummaryItem as ReportedTestTrialComplianceItem;
                return i == null ? double.MaxValue : i.DoubleMargin;
            }
        }

        /// <summary>The summary has a margin: its row is a compliance row, as the trial table decides.</summary>
        [XmlIgnore]
        public bool SummaryIsNumeric
        {
            get { return SummaryDoubleMargin != double.MaxValue; }
        }

        /// <summary>The trial passes when every compliance row passed.</summary>
        [XmlIgnore]
        public bool SummaryPassed
        {
            get { return ReportedTestTrialComplianceItems.All(i => i.Passed); }
        }

        /// <summary>
        /// Adds the row of a step. A step that has a test descriptor gives a compliance row with
        /// pass/fail and margin; any other step gives a plain row.
        /// </summary>
        public ReportedTestTrialItem AddItem(ComplianceStep cstep)
        {
            ReportedTestTrialItem item;
            if (cstep.IsComplianceResult)
            {
                ReportedTestTrialComplianceItem ci = new ReportedTestTrialComplianceItem(cstep);
                ci.SetTestDescriptor(Evaluator.Instance, cstep);
                item = ci;
            }
            else
            {
                item = new ReportedTestTrialItem(cstep);
            }

            if (item.InsertAtFront)
                ReportedTestTrialItems.Insert(0, item);
            else
                ReportedTestTrialItems.Add(item);
            item.StepNum = ReportedTestTrialItems.Count;
            return item;
        }

        public void Finish()
        {
            mIsComplete = true;
        }

        /// <summary>
        /// Drops the image and link names of the rows; the files themselves are deleted by
        /// AteFileManager.
        /// </summary>
        public void DeleteGeneratedFileReferences()
        {
            foreach (ReportedTestTrialItem item in ReportedTestTrialItems)
            {
                item.ImageFile = null;
                item.LinkFile = "";
                item.LinkText = "";
            }
        }

        public string GetActualDescriptor(int itemId)
        {
            if (itemId < 0 || itemId >= ReportedTestTrialItems.Count)
                return null;
            return ReportedTestTrialItems[itemId].ActualDescriptor;
        }

        public int GetItemId(string actualDescriptor)
        {
            return ReportedTestTrialItems.FindIndex(i => i.ActualDescriptor == actualDescriptor);
        }
    }
}
