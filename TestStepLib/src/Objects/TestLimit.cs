using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TestStepLib.Steps;

namespace TestStepLib.Objects
{
    /// <summary>
    /// A limit of a limit set (.lim): the constraint of TestConstraint (ids "3,7,9", pass
    /// limits, reference) with its description, units and precision.
    /// </summary>
    public class TestLimit : TestConstraint
    {
        public string Description = string.Empty;
        public string Units = string.Empty;
        public string PrecisionLevel = string.Empty;

        /// <summary>
        /// A new limit (the editor's blank one) has pass limits to show and edit.
        /// </summary>
        public TestLimit()
        {
            PassLimits = new ComplianceLimits();
        }

        /// <summary>
        /// Named, with test ids and pass limits.
        /// </summary>
        [XmlIgnore]
        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(ID) && PassLimits != null; }
        }

        /// <summary>
        /// Whether the limit covers more than one test id.
        /// </summary>
        [XmlIgnore]
        public bool IsMultiTestLimit
        {
            get { return !string.IsNullOrEmpty(ID) && ID.Split(',').Length > 1; }
        }
    }

    /// <summary>
    /// A limit set: named test limits, with a reference prepended to each limit's reference.
    /// </summary>
    public class TestLimitSet
    {
        public string Name = string.Empty;
        public string SharedReference = string.Empty;

        [XmlArray("TestLimits")]
        [XmlArrayItem("TestLimit")]
        public List<TestLimit> TestLimits = new List<TestLimit>();

        public TestLimitSet() { }

        /// <summary>
        /// Named, with at least one limit, every limit valid.
        /// </summary>
        [XmlIgnore]
        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(Name) && TestLimits.Count > 0 && TestLimits.TrueForAll(l => l.IsValid); }
        }

        /// <summary>
        /// The limit covering a test id, or null.
        /// </summary>
        public TestLimit GetTestLimit(int testId)
        {
            return TestLimits.Find(l => l.IsValid && l.CoversId(testId));
        }
    }

    /// <summary>
    /// A test group with its tests and sub-groups (given to remote callers).
    /// </summary>
    [Serializable]
    public class TestGroupInfo
    {
        public string LongName;
        public List<int> Tests = new List<int>();
        public List<TestGroupInfo> SubGroupInfo = new List<TestGroupInfo>();
    }

    /// <summary>
    /// What may be done with a loaded project, in increasing order.
    /// </summary>
    public enum ProjectAccess
    {
        None,
        NoAccess,
        HtmlReportOnly,
        ReadOnly,
        ReadAndWrite,
    }
}

namespace TestStepLib
{
    /// <summary>
    /// Tests best run together, in this order (testorderhints.xml).
    /// </summary>
    public partial class TestOrderSuggestionGroup
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlArray("Tests")]
        [XmlArrayItem("ID")]
        public int[] TestIds = new int[0];
    }
}
