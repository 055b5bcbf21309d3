/*
 * A named variable with a list of values, of which one is marked as selected for the current
 * permutation. OnStartingRun selects the first value. NextPermutation moves the selection to the
 * next value, wrapping to the first, and reports when it wraps. Each selection writes the value's
 * name into the config variable named after this variable, and SetConfigVars writes a 1.0 or 0.0
 * flag under each value's own name.
 */
using System;
using System.Collections.Generic;

namespace TestStepLib.TestPlan
{
    [Serializable]
    public class PermutationVariable
    {
        private string mName;
        private List<PermutationValue> mValues = new List<PermutationValue>();


        public PermutationVariable() { }

        public PermutationVariable(string name)
        {
            mName = name;
        }

        /// <summary>
        /// Copies the name, and creates each value again from its Name only.
        /// </summary>
        public PermutationVariable(PermutationVariable permutationVariable)
        {
            this.mName = permutationVariable.mName;
            foreach (PermutationValue value in permutationVariable.mValues)
            {
                this.mValues.Add(new PermutationValue(value.Name));
            }
        }

        public string Name {
            get { return mName; }
            set { mName = value; }
        }

        public List<PermutationValue> Values {
            get { return mValues; }
            set { mValues = value; }
        }

        /// <summary>
        /// Returns the term for the first selected value, or an empty PermutationTerm when no value
        /// is selected.
        /// </summary>
        public PermutationTerm CurrentPermutationTerm
        {
            get
            {
                foreach (PermutationValue value in Values)
                {
                    if (value.InCurrentPermutation)
                    {
                        return new PermutationTerm(Name, value.Name);
                    }
                }
                return new PermutationTerm();
            }
        }

        #region For debugging
        readonly string NL = Environment.NewLine;

        public override string ToString()
        {
            string varString = "\t" + mName + NL;
            foreach (PermutationValue value in mValues)
            {
                varString += "\t\t" + value + NL;
            }

            return varString;
        }
        #endregion

        public bool ContainsValue(string valueName)
        {
            foreach (PermutationValue value in mValues)
            {
                if (value.Name == valueName)
                {
                    return true;
                }
            }
            return false;
        }

        public void OnStartingRun()
        {
            foreach (PermutationValue value in mValues)
            {
                mUnselectValue(value);
            }
            // Throws ArgumentOutOfRangeException when the value list is empty.
            mSelectValue(mName, mValues[0]);
        }
        
        /// <summary>
        /// With values A, B, C: if B is selected, C becomes selected and false is returned. If C is
        /// selected, A becomes selected and true is returned. If nothing is selected, A becomes
        /// selected and false is returned.
        /// </summary>
        public bool NextPermutation()
        {
            bool wrapped = false;
            PermutationValue currentValue = null;
            PermutationValue nextValue = null;
            foreach (PermutationValue value in mValues)
            {
                if (wrapped)
                {
                    nextValue = value;
                    break;
                }
                if (value.InCurrentPermutation)
                {
                    currentValue = value;
                    wrapped = true;
                }
            }
            wrapped = (currentValue != null) && (nextValue == null);
            if (nextValue == null)
            {
                // We have reached the last permutation, so start over with the first.
                nextValue = mValues[0];
            }
            foreach (PermutationValue value in mValues)
            {
                // Matching is by name, so every value sharing the next value's name is selected.
                if (value.Name == nextValue.Name)
                {
                    mSelectValue(mName, value);
                }
                else
                {
                    mUnselectValue(value);
                }
            }
            return wrapped;
        }

        private static void mSelectValue(string varName, PermutationValue permutationValue)
        {
            permutationValue.InCurrentPermutation = true;
            // The config variable named after this variable receives the selected value's name.
            Config.GetInstance().SetVariable(varName, permutationValue.Name);
        }

        private static void mUnselectValue(PermutationValue permutationValue)
        {
            permutationValue.InCurrentPermutation = false;
        }

        public void SetConfigVars()
        {
            foreach (PermutationValue value in Values)
            {
                // Each value name becomes its own config variable: "1.0" for the selected value
                // and "0.0" for the others.
                Config.GetInstance().SetVariable(value.Name, (value.InCurrentPermutation) ? "1.0" : "0.0");
            }
        }
    }
}
