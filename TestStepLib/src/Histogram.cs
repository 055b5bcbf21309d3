using System.Collections.Generic;

namespace TestStepLib
{
    /// <summary>
    /// The values collected over the trials of a test (Test.TrialHistType).
    /// </summary>
    public class Histogram
    {
        private readonly List<double> mValues = new List<double>();

        public void Clear()
        {
            mValues.Clear();
        }
    }
}
