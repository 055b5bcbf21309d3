using System.Collections.Generic;

namespace TestStepLib
{
    /// <summary>
    /// A table of the report about the trials of one test: rows of text, the first the heading.
    /// </summary>
    public partial class TrialSummaryTable
    {
        public string Name;
        public List<string[]> Rows = new List<string[]>();

        /// <summary>
        /// One row per trial shown (ComplianceReporter.ViewFilterWorstNTrials).
        /// </summary>
        public static TrialSummaryTable CreateTrialSummaryTable(ReportedTest test)
        {
            TrialSummaryTable table = new TrialSummaryTable();
            table.Rows.Add(new string[] { "Trial", "Actual Value", "Margin", "Result" });
            foreach (ReportedTestTrial trial in test.ReportedTestTrials.GetStoredTrialResults(ComplianceReporter.ViewFilterWorstNTrials))
            {
                table.Rows.Add(new string[] { trial.TrialNumOneBased.ToString(), trial.SummaryActualValue,
                    AgtAppUtilClass.Utils.FormatMargin(trial.SummaryDoubleMargin), trial.SummaryPassed ? "Pass" : "Fail" });
            }
            return table;
        }

        /// <summary>
        /// One table of images (caption, file) per shown trial that has images.
        /// </summary>
        public static IEnumerable<TrialSummaryTable> CreateTrialImageSummaryTables(ReportedTest test)
        {
            List<TrialSummaryTable> tables = new List<TrialSummaryTable>();
            foreach (ReportedTestTrial trial in test.ReportedTestTrials.GetStoredTrialResults(ComplianceReporter.ViewFilterWorstNTrials))
            {
                if (!trial.HasImages) continue;
                TrialSummaryTable table = new TrialSummaryTable();
                table.Name = "Trial " + trial.TrialNumOneBased + " images";
                foreach (ReportedTestTrialItem item in trial.ReportedTestTrialItems)
                {
                    if (item.HasImage) table.Rows.Add(new string[] { item.ImageCaption, item.ImageFile });
                }
                tables.Add(table);
            }
            return tables;
        }
    }
}
