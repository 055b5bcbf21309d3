/*
 * Holds test results as serializable data: a test's limits, extra measured values, a text table,
 * one trial's result and the container that groups results with CSV and XML text.
 * MeasurementResult takes its test data, images and limits in the constructor and only exposes
 * them through getters. After construction it changes only through AddExtraData and through the
 * live lists of its TableData. Each type's ToString builds a one-line summary from its fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace Agilent.Velmevio.AppFW.Remote
{
    /// <summary>
    /// The pass limits of a test: a minimum and/or a maximum, inclusive or not.
    /// </summary>
    [Serializable]
    public class TestLimits
    {
        /// <summary>
        /// Each bound counts only when its flag is set. The parameterless constructor leaves both
        /// flags false, so ToString gives "none".
        /// </summary>
        private readonly bool mHasMin;
        private readonly double mMin;
        private readonly bool mHasMax;
        private readonly double mMax;
        /// <summary>
        /// One flag covers both bounds; a mixed inclusive and exclusive range cannot be expressed.
        /// </summary>
        private readonly bool mInclusive;

        /// <summary>
        /// No limits.
        /// </summary>
        public TestLimits()
        {
        }

        public TestLimits(bool hasMin, double min, bool hasMax, double max, bool inclusive)
        {
            mHasMin = hasMin;
            mMin = min;
            mHasMax = hasMax;
            mMax = max;
            mInclusive = inclusive;
        }

        public bool HasMin { get { return mHasMin; } }
        public double Min { get { return mMin; } }
        public bool HasMax { get { return mHasMax; } }
        public double Max { get { return mMax; } }
        public bool Inclusive { get { return mInclusive; } }

        public override string ToString()
        {
            if (!mHasMin && !mHasMax) return "none";
            // The same operator is used on both sides of "value". For example, min 1, max 3 and
            // inclusive give "1 <= value <= 3". With only max 3 and not inclusive, the result is
            // "value < 3". Numbers use the current culture's default formatting.
            string lower = mInclusive ? " <= " : " < ";
            return (mHasMin ? mMin + lower : string.Empty) + "value" + (mHasMax ? lower + mMax : string.Empty);
        }
    }

    /// <summary>
    /// A further measured value reported with a trial.
    /// </summary>
    [Serializable]
    public class ExtraDataPoint
    {
        private readonly string mDescriptor;
        private readonly string mValue;

        public ExtraDataPoint(string descriptor, string value)
        {
            mDescriptor = descriptor;
            mValue = value;
        }

        public string Descriptor { get { return mDescriptor; } }
        public string Value { get { return mValue; } }

        public override string ToString()
        {
            // String concatenation turns a null descriptor or value into empty text, so this never
            // throws on null.
            return mDescriptor + "=" + mValue;
        }
    }

    /// <summary>
    /// A table of text cells (column names and rows) reported by a test.
    /// </summary>
    [Serializable]
    public class TableData
    {
        private readonly List<string> mColumnNames = new List<string>();
        private readonly List<string[]> mRows = new List<string[]>();

        /// <summary>
        /// Both getters return the live lists, so callers fill or edit the table directly through
        /// them.
        /// </summary>
        public List<string> ColumnNames { get { return mColumnNames; } }
        public List<string[]> Rows { get { return mRows; } }

        /// <summary>
        /// Replaces the content with a copy of source (empty when source is null).
        /// </summary>
        public void Copy(TableData source)
        {
            // Clearing happens before the null check, so a null source leaves this table empty
            // rather than unchanged.
            mColumnNames.Clear();
            mRows.Clear();
            if (source == null) return;
            mColumnNames.AddRange(source.mColumnNames);
            foreach (string[] row in source.mRows)
            {
                // Each row array is cloned, so later edits to the source's rows do not reach this
                // table; the strings themselves are shared.
                mRows.Add((string[])row.Clone());
            }
        }
    }

    /// <summary>
    /// The result of one trial of a test.
    /// </summary>
    [Serializable]
    public class MeasurementResult
    {
        private readonly int mTestId;
        private readonly string mTestName;
        private readonly string mActualDescriptor;
        private readonly long mTrial;
        private readonly string mActualText;
        private readonly double mActual;
        private readonly bool mActualIsNumeric;
        private readonly double mMargin;
        private readonly bool mMarginIsNumeric;
        private readonly bool mPassed;
        private readonly ReadOnlyCollection<string> mImages;
        private readonly TestLimits mLimits;
        /// <summary>
        /// The extra data list and the table are the only parts of a result that can change after
        /// construction.
        /// </summary>
        private readonly List<ExtraDataPoint> mExtraData = new List<ExtraDataPoint>();
        private readonly TableData mTableData = new TableData();

        /// <param name="trial">One-based trial number.</param>
        public MeasurementResult(int testId, string testName, string actualDescriptor, long trial, string actualText, double actual, bool actualIsNumeric,
            double margin, bool marginIsNumeric, bool passed, ReadOnlyCollection<string> images, TestLimits limits)
        {
            mTestId = testId;
            mTestName = testName;
            mActualDescriptor = actualDescriptor;
            mTrial = trial;
            mActualText = actualText;
            mActual = actual;
            mActualIsNumeric = actualIsNumeric;
            mMargin = margin;
            mMarginIsNumeric = marginIsNumeric;
            mPassed = passed;
            mImages = images;
            mLimits = limits;
        }

        public int TestId { get { return mTestId; } }
        public string TestName { get { return mTestName; } }
        public string ActualDescriptor { get { return mActualDescriptor; } }
        public long Trial { get { return mTrial; } }
        public string ActualText { get { return mActualText; } }
        public double Actual { get { return mActual; } }
        public bool ActualIsNumeric { get { return mActualIsNumeric; } }
        public double Margin { get { return mMargin; } }
        public bool MarginIsNumeric { get { return mMarginIsNumeric; } }
        public bool Passed { get { return mPassed; } }
        /// <summary>Full paths of the trial's images.</summary>
        public ReadOnlyCollection<string> Images { get { return mImages; } }
        public TestLimits Limits { get { return mLimits; } }
        /// <summary>
        /// AsReadOnly wraps the live list, so a view taken earlier still shows points added later
        /// by AddExtraData.
        /// </summary>
        public ReadOnlyCollection<ExtraDataPoint> ExtraData { get { return mExtraData.AsReadOnly(); } }
        public TableData TableData { get { return mTableData; } }

        public void AddExtraData(ExtraDataPoint extraData)
        {
            mExtraData.Add(extraData);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // For example, test 3 named "Rise", trial 2 and descriptor "t" with text "45ps" start
            // the summary "3,Rise,trial 2,t=45ps,". This uses the text form of the actual value,
            // not the double.
            sb.Append(mTestId).Append(',').Append(mTestName).Append(",trial ").Append(mTrial).Append(',');
            sb.Append(mActualDescriptor).Append('=').Append(mActualText).Append(',');
            // With a numeric margin of 12.5 this adds "margin=12.5,". A non-numeric margin adds
            // nothing, so the result then goes straight to Pass or Fail.
            sb.Append(mMarginIsNumeric ? "margin=" + mMargin + "," : string.Empty);
            sb.Append(mPassed ? "Pass" : "Fail");
            return sb.ToString();
        }
    }

    /// <summary>
    /// What GetResults returns: the extreme trial results of each test, and optionally the results
    /// as CSV and XML text.
    /// </summary>
    [Serializable]
    public class ResultContainer
    {
        /// <summary>
        /// Public fields start as an empty array and empty strings, so a container that nobody
        /// filled still yields no nulls.
        /// </summary>
        public MeasurementResult[] mWorstResults = new MeasurementResult[0];
        public string mCsvResults = string.Empty;
        public string mXmlResults = string.Empty;
    }
}
