using System.Collections.Generic;
using System.Xml.Serialization;
using TestStepLib.Steps;

namespace TestStepLib
{
    /// <summary>
    /// One trial (one run) of a test: a result row per reported step, and the summary taken from
    /// the last summary-reference row when the trial is finished.
    /// </summary>
    public partial class ReportedTestTrial
    {
        private List<ReportedTestTrialItem> mItems = new List<ReportedTestTrialItem>();

        public long TrialNum;
        public bool IsComplete;
        public string SummaryActualDescriptor;
        public string SummaryActualValue;
        public string SummaryActualValueUnits;
        public double SummaryDoubleActualValue = double.NaN;
        public double SummaryDoubleMargin = double.MaxValue;
        public bool SummaryPassed = true;

        public long TrialNumOneBased
        {
            get { return TrialNum + 1; }
        }

        [XmlArray("Items")]
        [XmlArrayItem("Item", typeof(ReportedTestTrialItem))]
        [XmlArrayItem("ComplianceItem", typeof(ReportedTestTrialComplianceItem))]
        public List<ReportedTestTrialItem> ReportedTestTrialItems
        {
            get { return mItems; }
            set { mItems = value; }
        }

        [XmlIgnore]
        public bool HasImages
        {
            get
            {
                foreach (ReportedTestTrialItem item in mItems)
                {
                    if (item.HasImage) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// A row for a step: a compliance row (pass/fail, margin, descriptor) when the step is a
        /// compliance result.
        /// </summary>
        public ReportedTestTrialItem AddItem(ComplianceStep cstep)
        {
            ReportedTestTrialItem item;
            if (cstep.IsComplianceResult)
            {
                ReportedTestTrialComplianceItem complianceItem = new ReportedTestTrialComplianceItem(cstep);
                complianceItem.SetTestDescriptor(Evaluator.Instance, cstep);
                item = complianceItem;
            }
            else
            {
                item = new ReportedTestTrialItem(cstep);
            }
            item.StepNum = mItems.Count;
            if (item.InsertAtFront) mItems.Insert(0, item);
            else mItems.Add(item);
            return item;
        }

        /// <summary>
        /// Takes the summary from the last summary-reference row; the trial passes when every
        /// compliance row passed.
        /// </summary>
        public void Finish()
        {
            ReportedTestTrialItem summary = null;
            SummaryPassed = true;
            foreach (ReportedTestTrialItem item in mItems)
            {
                if (item.IsSummaryReference || summary == null) summary = item;
                ReportedTestTrialComplianceItem c = item as ReportedTestTrialComplianceItem;
                if (c != null && !c.Passed) SummaryPassed = false;
            }
            if (summary != null)
            {
                SummaryActualDescriptor = summary.SummaryActualDescriptor;
                SummaryActualValue = summary.ActualValue;
                SummaryActualValueUnits = summary.Units;
                SummaryDoubleActualValue = summary.DoubleActualValue;
                ReportedTestTrialComplianceItem c = summary as ReportedTestTrialComplianceItem;
                SummaryDoubleMargin = c != null ? c.DoubleMargin : double.MaxValue;
            }
            IsComplete = true;
        }

        /// <summary>
        /// Forgets the images and linked files of the rows (their files are deleted).
        /// </summary>
        public void DeleteGeneratedFileReferences()
        {
            foreach (ReportedTestTrialItem item in mItems)
            {
                item.ImageFile = null;
                item.LinkFile = "";
            }
        }

        public string GetActualDescriptor(int itemId)
        {
            return (itemId >= 0 && itemId < mItems.Count) ? mItems[itemId].ActualDescriptor : null;
        }

        /// <summary>
        /// The index of the row with this descriptor, or -1.
        /// </summary>
        public int GetItemId(string actualDescriptor)
        {
            return mItems.FindIndex(delegate(ReportedTestTrialItem i) { return i.ActualDescriptor == actualDescriptor; });
        }
    }
}
