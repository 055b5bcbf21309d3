/*
 * Builds the HTML compliance report in memory and writes it as UTF-8. WriteHtmlReport writes the
 * head with the style sheet link, the title and date line, and the report header groups. It then
 * writes mWriteSummary's table and mWriteTestDetails for each visible test, in the order
 * mTestsInReportOrder gives. File references pass through mProjectFile, which makes
 * project-relative names absolute, then mRelative, which turns them into page-relative paths or
 * file URIs. Every text value is HTML-encoded by mEnc. The static export helpers flatten
 * references, list the report files and copy the style sheet files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using AgtAppUtilClass;

namespace TestStepLib
{
    /// <summary>
    /// The HTML report: header, summary table, then per test its details, statistics, trial
    /// tables and images. Files it refers to live in the report files folder.
    /// </summary>
    public partial class ComplianceReporter
    {
        public const string REPORT_STYLE_SHEET = "report.css";

        /// <summary>Writes the HTML report to Settings.GetReportFile().</summary>
        public void WriteHtmlReport()
        {
            string reportFile = Settings.GetInstance().GetReportFile();
            // Taking the folder of the full path gives a real folder even for a bare file name,
            // for CreateDirectory and for mRelative.
            string reportDir = Path.GetDirectoryName(Path.GetFullPath(reportFile));
            Directory.CreateDirectory(reportDir);
            StringBuilder sb = new StringBuilder();
            // With no application name the title is just "Compliance Test Report".
            string title = (string.IsNullOrEmpty(mApplicationName) ? "" : mApplicationName + " ") + "Compliance Test Report";

            sb.Append("<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\">\n");
            sb.AppendFormat("<title>{0}</title>\n", mEnc(title));
            // The link is relative when the report files folder lies below the report's folder,
            // otherwise a file URI.
            sb.AppendFormat("<link rel=\"stylesheet\" type=\"text/css\" href=\"{0}\">\n", mRelative(reportDir, Path.Combine(Settings.GetInstance().ReportFilesDir, REPORT_STYLE_SHEET)));
            sb.Append("</head>\n<body>\n");
            sb.AppendFormat("<h1>{0}</h1>\n", mEnc(title));
            sb.AppendFormat("<p>Report created {0}", mEnc(DateTime.Now.ToString()));
            if (!string.IsNullOrEmpty(LimitSetName))
                sb.AppendFormat(", limit set {0}", mEnc(LimitSetName));
            sb.Append("</p>\n");

            if (mReportHeader != null)
            {
                foreach (ReportHeader.ReportHeaderGroup group in mReportHeader.ReportHeaderGroups)
                {
                    sb.AppendFormat("<h2>{0}</h2>\n<table class=\"header\">\n", mEnc(group.GroupName));
                    foreach (ReportHeader.ReportHeaderItem item in group.ReportHeaderItems)
                        sb.AppendFormat("<tr><th>{0}</th><td>{1}</td></tr>\n", mEnc(item.Name), mEnc(item.Value));
                    sb.Append("</table>\n");
                }
            }

            List<ReportedTest> tests = mTestsInReportOrder();
            mWriteSummary(sb, tests);
            foreach (ReportedTest rt in tests)
                mWriteTestDetails(sb, rt, reportDir);

            sb.Append("</body>\n</html>\n");
            // The whole page is built first and then overwrites any earlier report file.
            File.WriteAllText(reportFile, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// The visible tests in test tree order, or in the order they were run when results are
        /// listed chronologically.
        /// </summary>
        private List<ReportedTest> mTestsInReportOrder()
        {
            // Hidden tests are left out of both the summary and the details.
            List<ReportedTest> tests = mAllReportedTests().Where(rt => !rt.IsHidden).ToList();
            if (ListResultsChronologically)
                return tests.OrderBy(rt => rt.TestDate).ToList();
            return tests.OrderBy(rt =>
            {
                // IDs missing from the tree order, or all IDs when there is none, rank
                // int.MaxValue and then sort by ID: with tree order [7,3], tests 3,5,7,9 come out
                // 7,3,5,9.
                int i = mTestTreeOrder == null ? -1 : mTestTreeOrder.IndexOf(rt.TestDescription.TestID);
                return i < 0 ? int.MaxValue : i;
            }).ThenBy(rt => rt.TestDescription.TestID).ToList();
        }

        private void mWriteSummary(StringBuilder sb, List<ReportedTest> tests)
        {
            // The heading and every row must agree on the column count, so the same flag adds the
            // Trials cell to both.
            bool multi = AnyTestHasMultipleTrials;
            sb.Append("<h2>Summary</h2>\n<table class=\"summary\">\n");
            sb.AppendFormat("<tr><th>Pass</th><th>Test Name</th><th>{0}Actual Value</th><th>{0}Margin</th><th>Pass Limits</th>{1}</tr>\n",
                multi ? "Extreme " : "", multi ? "<th>Trials</th>" : "");
            foreach (ReportedTest rt in tests)
            {
                ReportedTest.CTrialSummary s = rt.TrialSummary;
                string name = mEnc(mTestName(rt));
                // The link target "#test{ID}" matches the id given to the test's heading in
                // mWriteTestDetails.
                if (mUseHyperlinksInSummaryTable)
                    name = string.Format("<a href=\"#test{0}\">{1}</a>", rt.TestDescription.TestID, name);
                sb.AppendFormat("<tr class=\"{0}\"><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td>{6}</tr>\n",
                    s.Pass ? "pass" : "fail", s.Pass ? "Pass" : "Fail", name, mEnc(s.SummaryActualValue),
                    mEnc(mMarginText(s.DoubleMargin)), mEnc(rt.TestDescription.ShortTestDescriptor),
                    multi ? string.Format("<td>{0} ({1} failed)</td>", s.NumTrials, s.NumFailedTrials) : "");
            }
            sb.Append("</table>\n");
        }

        private void mWriteTestDetails(StringBuilder sb, ReportedTest rt, string reportDir)
        {
            ReportedTest.CTrialSummary s = rt.TrialSummary;
            ReportedTest.CTestSummaryInfo d = rt.TestDescription;
            sb.AppendFormat("<h2 id=\"test{0}\">{1}</h2>\n<table class=\"details\">\n", d.TestID, mEnc(mTestName(rt)));
            mRow(sb, "Test ID", d.TestID.ToString());
            mRow(sb, "Description", d.TestDescription);
            mRow(sb, "Reference", d.TestReference);
            mRow(sb, "Pass Limits", d.TestDescriptor);
            mRow(sb, "Test Date", rt.TestDate.ToString());
            mRow(sb, "Result", s.Pass ? "Pass" : "Fail");
            mRow(sb, s.SummaryActualDescriptor, s.SummaryActualValue);
            mRow(sb, "Margin", mMarginText(s.DoubleMargin));
            mRow(sb, "Trials", string.Format("{0} ({1} passed, {2} failed)", s.NumTrials, s.NumPassedTrials, s.NumFailedTrials));
            sb.Append("</table>\n");

            ReportedTestTrialContainer trials = rt.ReportedTestTrials;
            // Statistics appear only with more than one trial. The list is copied so that
            // appending MarginStats as the last row leaves ResultsStatList unchanged.
            if (trials.NumTrials > 1)
            {
                sb.Append("<h3>Statistics</h3>\n<table class=\"stats\">\n<tr><th>Result</th><th>Count</th><th>Mean</th><th>Min</th><th>Max</th><th>Std Dev</th></tr>\n");
                List<ResultStat> stats = new List<ResultStat>(trials.ResultsStatList);
                stats.Add(trials.MarginStats);
                foreach (ResultStat stat in stats)
                {
                    sb.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td></tr>\n",
                        mEnc(stat.NameWithUnits), stat.Count, mEnc(stat.AverageFormatted), mEnc(stat.MinFormatted),
                        mEnc(stat.MaxFormatted), mEnc(stat.StdDevFormatted));
                }
                sb.Append("</table>\n");
            }

            if (trials.NumStoredTrials > 0)
            {
                // Only the extreme stored trial's items are listed, under its one-based trial
                // number.
                ReportedTestTrial extreme = trials.GetExtremeStoredTrialResult();
                sb.AppendFormat("<h3>Results of trial {0}</h3>\n<table class=\"results\">\n<tr><th>Result</th><th>Value</th><th>Margin</th><th>Pass</th></tr>\n", extreme.TrialNumOneBased);
                foreach (ReportedTestTrialItem item in extreme.ReportedTestTrialItems)
                {
                    ReportedTestTrialComplianceItem ci = item as ReportedTestTrialComplianceItem;
                    // The item's text wins over its value whenever the text is non-empty.
                    string value = mEnc(string.IsNullOrEmpty(item.ActualText) ? item.ActualValue : item.ActualText);
                    if (item.IsFixedWidthText)
                        value = "<pre>" + value + "</pre>";
                    // The link file is project-relative, so it is made absolute and then relative
                    // to the report page.
                    if (!string.IsNullOrEmpty(item.LinkFile))
                        value += string.Format(" <a href=\"{0}\">{1}</a>", mRelative(reportDir, mProjectFile(item.LinkFile)), mEnc(item.LinkText));
                    sb.AppendFormat("<tr><td>{0}</td><td>{1}</td>", mEnc(item.ActualDescriptor), value);
                    if (ci == null)
                        sb.Append("<td></td><td></td></tr>\n");
                    else
                        sb.AppendFormat("<td class=\"margin{0}\">{1}</td><td class=\"{2}\">{3}</td></tr>\n", ci.MarginStatus,
                            mEnc(string.IsNullOrEmpty(ci.Margin) ? "" : ci.Margin + "%"), ci.Passed ? "pass" : "fail", ci.Passed ? "Pass" : "Fail");
                }
                sb.Append("</table>\n");
            }

            // The trial summary tables are rebuilt before they are read.
            rt.UpdateTrialSummaryTables();
            foreach (TrialSummaryTable table in rt.TrialSummaryTables)
            {
                sb.AppendFormat("<h3>{0}</h3>\n<table class=\"{1}\">\n<tr>", mEnc(table.Name), table.IsImageTable ? "images" : "trials");
                foreach (string heading in table.Headings)
                    sb.AppendFormat("<th>{0}</th>", mEnc(heading));
                sb.Append("</tr>\n");
                foreach (TrialSummaryTable.Row row in table.Rows)
                {
                    sb.AppendFormat("<tr class=\"{0}\">", row.Passed ? "pass" : "fail");
                    for (int i = 0; i < row.Cells.Count; i++)
                    {
                        // In an image table the last cell holds the image's project-relative path,
                        // and the first cell is used as its alt text.
                        if (table.IsImageTable && i == row.Cells.Count - 1)
                            sb.AppendFormat("<td><img src=\"{0}\" alt=\"{1}\"></td>", mRelative(reportDir, mProjectFile(row.Cells[i])), mEnc(row.Cells[0]));
                        else
                            sb.AppendFormat("<td>{0}</td>", mEnc(row.Cells[i]));
                    }
                    sb.Append("</tr>\n");
                }
                sb.Append("</table>\n");
            }
        }

        private static void mRow(StringBuilder sb, string name, string value)
        {
            sb.AppendFormat("<tr><th>{0}</th><td>{1}</td></tr>\n", mEnc(name), mEnc(value));
        }

        private string mTestName(ReportedTest rt)
        {
            // A test without a name shows as "Test 12" for ID 12.
            return rt.TestDescription.TestName ?? ("Test " + rt.TestDescription.TestID);
        }

        private static string mMarginText(double margin)
        {
            // NaN and plus or minus double.MaxValue give an empty margin cell rather than a
            // number.
            if (double.IsNaN(margin) || Math.Abs(margin) == double.MaxValue)
                return "";
            return Utils.FormatMargin(margin) + "%";
        }

        private static string mEnc(string s)
        {
            // Null becomes an empty string, so callers can pass unset fields.
            return WebUtility.HtmlEncode(s ?? "");
        }

        /// <summary>A file named relative to the project folder, as images and links are.</summary>
        private static string mProjectFile(string file)
        {
            // Empty and rooted names come back unchanged. Backslashes become the platform
            // separator before joining with ProjectDir.
            if (string.IsNullOrEmpty(file) || Path.IsPathRooted(file))
                return file;
            return Path.Combine(Settings.GetInstance().ProjectDir, file.Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>The path of a file as the report page refers to it: relative below its folder.</summary>
        private static string mRelative(string reportDir, string file)
        {
            if (string.IsNullOrEmpty(file))
                return "";
            string full = Path.GetFullPath(file);
            // The trailing separator makes the prefix test match whole folder names, so a report
            // folder C:\r does not claim C:\rx\a.png.
            string dir = reportDir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (full.StartsWith(dir))
                return full.Substring(dir.Length).Replace(Path.DirectorySeparatorChar, '/');
            return new Uri(full).AbsoluteUri;
        }

        /// <summary>
        /// An exported report lies in one folder with its files: every relative reference to a
        /// file loses its folder part.
        /// </summary>
        public static void RemoveRelativePathsInReport(string htmlFile)
        {
            string html = File.ReadAllText(htmlFile);
            // Each src or href value that starts with neither a scheme like "file:" nor "#" keeps
            // only the part after its last "/". So href="dir/report.css" becomes
            // href="report.css", while "#test12", URIs and values without "/" are left alone.
            html = Regex.Replace(html, "(src|href)=\"(?![a-zA-Z]+:|#)[^\"]*/([^\"/]*)\"", "$1=\"$2\"");
            File.WriteAllText(htmlFile, html, Encoding.UTF8);
        }

        /// <summary>The names of the files in the report files folder, which an exported report needs.</summary>
        public static List<string> GetNamesOfReportFilesToExport()
        {
            List<string> names = new List<string>();
            string dir = Settings.GetInstance().ReportFilesDir;
            // A missing folder gives an empty list, and only files directly in the folder are
            // named.
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir))
                    names.Add(Path.GetFileName(file));
            }
            return names;
        }

        /// <summary>
        /// Copies the files that every report uses (the style sheet) from the report_files folder
        /// beside the program into the given folder.
        /// </summary>
        public void CopyDistribFiles(string targetDir)
        {
            // The source folder sits beside the running program, in the application domain's base
            // directory.
            string sourceDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "report_files");
            Directory.CreateDirectory(targetDir);
            // The target folder is created even when there is nothing to copy.
            if (!Directory.Exists(sourceDir))
                return;
            foreach (string file in Directory.GetFiles(sourceDir))
                File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)), true);
        }
    }
}
