using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using AgtAppUtilClass;

namespace TestStepLib
{
    /// <summary>
    /// A table of trials for the report: the overall table has one row per shown trial with its
    /// values, margin and pass/fail; an image table lists the images of one trial.
    /// </summary>
    public class TrialSummaryTable
    {
        public class Row
        {
            [XmlAttribute]
            public bool Passed = true;

            public List<string> Cells = new List<string>();
        }

        public string Name;

        [XmlAttribute]
        public bool IsImageTable;

        public List<string> Headings = new List<string>();

        public List<Row> Rows = new List<Row>();

        public Agilent.Velmevio.AppFW.Remote.TableData ToTableData()
        {
            Agilent.Velmevio.AppFW.Remote.TableData data = new Agilent.Velmevio.AppFW.Remote.TableData();
            data.ColumnNames.AddRange(Headings);
            foreach (Row row in Rows)
                data.Rows.Add(row.Cells.ToArray());
            return data;
        }

        /// <summary>
        /// One row per trial shown by the view filter, in the chosen order. The columns are the
        /// rows of the extreme trial, then margin and result.
        /// </summary>
        public static TrialSummaryTable CreateTrialSummaryTable(ReportedTest reportedTest)
        {
            TrialSummaryTable table = new TrialSummaryTable();
            ReportedTestTrialContainer trials = reportedTest.ReportedTestTrials;
            table.Headings.Add("Trial");
            if (trials.NumStoredTrials == 0)
                return table;

            List<string> descriptors = trials.GetExtremeStoredTrialResult().ReportedTestTrialItems
                .Select(i => i.ActualDescriptor).ToList();
            table.Headings.AddRange(descriptors);
            table.Headings.Add("Margin");
            table.Headings.Add("Result");

            foreach (ReportedTestTrial trial in trials.GetStoredTrialResults(ComplianceReporter.ViewFilterExtremeNTrials))
            {
                Row row = new Row();
                row.Passed = trial.SummaryPassed;
                row.Cells.Add(trial.TrialNumOneBased.ToString());
                foreach (string descriptor in descriptors)
                {
                    int id = trial.GetItemId(descriptor);
                    ReportedTestTrialItem item = id < 0 ? null : trial.ReportedTestTrialItems[id];
                    row.Cells.Add(item == null ? "" : (string.IsNullOrEmpty(item.ActualText) ? item.ActualValue : item.ActualText));
                }
                row.Cells.Add(trial.SummaryDoubleMargin == double.MaxValue ? "" : Utils.FormatMargin(trial.SummaryDoubleMargin) + "%");
                row.Cells.Add(trial.SummaryPassed ? "Pass" : "Fail");
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// One table per shown trial that holds images; none when images are filtered out of the
        /// view.
        /// </summary>
        public static IEnumerable<TrialSummaryTable> CreateTrialImageSummaryTables(ReportedTest reportedTest)
        {
            List<TrialSummaryTable> tables = new List<TrialSummaryTable>();
            if (!ComplianceReporter.ViewFilterShowImages)
                return tables;

            foreach (ReportedTestTrial trial in reportedTest.ReportedTestTrials.GetStoredTrialResults(ComplianceReporter.ViewFilterExtremeNTrials))
            {
                if (!trial.HasImages)
                    continue;
                TrialSummaryTable table = new TrialSummaryTable();
                table.Name = string.Format("Trial {0} Images", trial.TrialNumOneBased);
                table.IsImageTable = true;
                table.Headings.Add("Description");
                table.Headings.Add("Image");
                foreach (ReportedTestTrialItem item in trial.ReportedTestTrialImageItems)
                {
                    Row row = new Row();
                    row.Cells.Add(item.ReportImageDescription);
                    row.Cells.Add(item.ImageFile);
                    table.Rows.Add(row);
                }
                tables.Add(table);
            }
            return tables;
        }
    }
}
