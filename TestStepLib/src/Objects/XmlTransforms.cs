/*
 * Upgrades a loaded report.dat XmlDocument in place, one format step per class: direct Results are
 * wrapped as trial 0, plain numeric actual values get engineering text with units, and Trials are
 * rebuilt as a ReportedTestTrials container. The 2->3 step reads the Trials/Trial shape that the
 * 0->1 step writes, so the steps run in that order. The 0->1 step finds its tests through
 * ReportedTests of the 2->3 class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using AgtAppUtilClass;

namespace TestStepLib.Objects
{
    /// <summary>
    /// report.dat upgrade 0 -> 1: a ReportedTest held the Results of its one run directly; they
    /// become trial 0 under Trials/Trial.
    /// </summary>
    public static class XmlTransformNoTrialsToExplicitTrials
    {
        public static void TransformDocument(XmlDocument doc)
        {
            // ReportedTests copies the live node list into a List first, so replacing children
            // inside the loop cannot disturb the iteration.
            foreach (XmlElement test in XmlTransformToMultiTrials.ReportedTests(doc))
            {
                XmlElement results = test["Results"];
                // After this step Results sit inside Trial, so a second pass finds no direct
                // Results and skips every test.
                if (results == null)
                    continue;
                XmlElement trials = doc.CreateElement("Trials");
                XmlElement trial = doc.CreateElement("Trial");
                XmlElement trialNum = doc.CreateElement("TrialNum");
                trialNum.InnerText = "0";
                trial.AppendChild(trialNum);
                // ReplaceChild puts Trials where Results stood and detaches Results; appending it
                // afterwards leaves Trial holding TrialNum first, then Results.
                test.ReplaceChild(trials, results);
                trial.AppendChild(results);
                trials.AppendChild(trial);
            }
        }
    }

    /// <summary>
    /// report.dat upgrade 1 -> 2: numeric actual values were stored as plain numbers; they get
    /// the engineering form with units that the results show now.
    /// </summary>
    public static class XmlTransformToEngineering
    {
        public static void TransformEngineeringDocument(XmlDocument doc)
        {
            foreach (XmlElement result in mResults(doc))
            {
                XmlElement actual = result["ActualValue"];
                XmlElement text = result["ActualText"];
                double value;
                // Rows with no ActualValue, with non-empty ActualText (a text result) or with a
                // value that doesn't parse keep their text; the invariant culture makes "1.5E-3"
                // parse the same under any locale.
                if (actual == null || (text != null && text.InnerText != "")
                    || !double.TryParse(actual.InnerText, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
                    continue;
                XmlElement units = result["Units"];
                // The units are appended directly after the formatted number, with no separator.
                actual.InnerText = Utils.FormatSci(value) + (units == null ? "" : units.InnerText);
            }
        }

        private static List<XmlElement> mResults(XmlDocument doc)
        {
            List<XmlElement> list = new List<XmlElement>();
            // Plain rows and compliance rows both hold ActualValue, so both tag names are
            // collected.
            foreach (string name in new string[] { "Result", "ComplianceResult" })
            {
                foreach (XmlElement e in doc.GetElementsByTagName(name))
                    list.Add(e);
            }
            return list;
        }
    }

    /// <summary>
    /// report.dat upgrade 2 -> 3: the Trials of a ReportedTest become a ReportedTestTrials
    /// container, built by accumulating the trials as a run does: statistics over all trials, the
    /// extreme ones kept.
    /// </summary>
    public static class XmlTransformToMultiTrials
    {
        public static void TransformDocument(XmlDocument doc)
        {
            // The root names make the serializers read Trial elements and write a
            // ReportedTestTrials element, matching the report's tag names.
            XmlSerializer trialSerializer = new XmlSerializer(typeof(ReportedTestTrial), new XmlRootAttribute("Trial"));
            XmlSerializer containerSerializer = new XmlSerializer(typeof(ReportedTestTrialContainer), new XmlRootAttribute("ReportedTestTrials"));
            foreach (XmlElement test in ReportedTests(doc))
            {
                XmlElement trials = test["Trials"];
                if (trials == null)
                    continue;
                ReportedTestTrialContainer container = new ReportedTestTrialContainer();
                XmlElement description = test["TestDescription"];
                if (description != null && description["TestID"] != null)
                    container.TestID = int.Parse(description["TestID"].InnerText);

                List<ReportedTestTrial> list = new List<ReportedTestTrial>();
                foreach (XmlElement trial in trials.GetElementsByTagName("Trial"))
                    list.Add((ReportedTestTrial)trialSerializer.Deserialize(new XmlNodeReader(trial)));
                // Sorting by TrialNum makes the container accumulate trials in run order, whatever
                // their order in the document.
                list.Sort((a, b) => a.TrialNum.CompareTo(b.TrialNum));
                foreach (ReportedTestTrial trial in list)
                {
                    // Each trial is marked complete before it is accumulated, as at the end of a
                    // run.
                    trial.Finish();
                    container.AccumulateTrial(trial);
                }
                container.PreSerialize();

                // The container is serialized to text and reparsed; ImportNode then copies the
                // element into doc, since a node of another document can't be inserted directly.
                StringWriter sw = new StringWriter();
                containerSerializer.Serialize(sw, container);
                XmlDocument part = new XmlDocument();
                part.LoadXml(sw.ToString());
                test.ReplaceChild(doc.ImportNode(part.DocumentElement, true), trials);
            }
        }

        /// <summary>The largest number of stored trials of any test in a current-format report.</summary>
        public static int MaxNumTrialsInReport(XmlDocument doc)
        {
            int max = 0;
            foreach (XmlElement trialResults in doc.GetElementsByTagName("TrialResults"))
            {
                int n = 0;
                foreach (XmlNode node in trialResults.ChildNodes)
                {
                    // Each Reference child counts as one trial; a report without TrialResults
                    // gives 0.
                    if (node.Name == "Reference")
                        n++;
                }
                max = Math.Max(max, n);
            }
            return max;
        }

        /// <summary>
        /// Returns a copy rather than the live node list, so callers may restructure tests while
        /// looping.
        /// </summary>
        internal static List<XmlElement> ReportedTests(XmlDocument doc)
        {
            List<XmlElement> list = new List<XmlElement>();
            foreach (XmlElement e in doc.GetElementsByTagName("ReportedTest"))
                list.Add(e);
            return list;
        }
    }
}
