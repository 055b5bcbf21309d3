using System;
using System.Collections.Generic;

namespace TestStepLib.TestPlan
{
    /// <summary>
    /// A collection of PermutationVariables, this is really just a collection of Lists basically.
    /// </summary>
    [Serializable]
    public class PermutationVariableContainer
    {
        private List<PermutationVariable> mVariables = new List<PermutationVariable>();
        private bool mFirstPermutation;

        /// <summary>
        /// Gets or sets the collection of PermutationVariables contained in this container.
        /// </summary>
        public List<PermutationVariable> Variables
        {
            get
            {
                return mVariables;
            }
            set
            {
                mVariables = value;
            }
        }

        /// <summary>
        /// Gets the number of PermutationVariables that are contained in this container.
        /// </summary>
        public int Count
        {
            get 
            {
                return mVariables.Count;
            }
        }

        #region IEnumerable<PermutationVariable> Members

        /// <summary>
        /// Gets the enumerator for the collection of PermutationVariables contained in this container.
        /// </summary>
        /// <returns>Returns the enumerator for the collection of PermutationVariables contained in this container.</returns>
        public IEnumerator<PermutationVariable> GetEnumerator()
        {
            return this.mVariables.GetEnumerator();
        }


        #endregion
        /// <summary>
        /// Returns a string representation of the entire collection of PermutationVariables and all of their values.
        /// WARNING: test plan data depends on the result of this method!
        /// </summary>
        /// <returns>Returns a string representation of the entire collection of PermutationVariables and all of their values.</returns>
        public override string ToString()
        {
            string returnVar = string.Empty;

            foreach (PermutationVariable permVar in mVariables)
            {
                // Each variable contributes its own ToString in list order, so reordering
                // variables changes this string.
                returnVar = returnVar + permVar;
            }

            return returnVar;
        }

        /// <summary>
        /// Adds a new value to the collection (under an existing variable if one exists, otherwise it adds them both).
        /// </summary>
        /// <param name="varName">The variable the new value should be added to.  If the variable doesn't exist, it is added as well.</param>
        /// <param name="valueName">The name of the value to add to the variable (adding the variable first if it is not already included in the collection).</param>
        public void Add(string varName, string valueName)
        {
            foreach (PermutationVariable permVar in mVariables)
            {
                //the variable exists, so we want to add the value to that variable object
                if (permVar.Name == varName)
                {
                    foreach (PermutationValue value in permVar.Values)
                    {
                        if (value.Name == valueName)
                        {
                            //the value already exists on the current variable, so just return
                            return;
                        }
                    }
                    permVar.Values.Add(new PermutationValue(valueName));
                    return;
                }
            }
            
            // if we reached this point, then we know that the variable we're searching for isn't currently in the collection,
            // so to accomplish our goal, we have to add the variable first, then add the value
            PermutationVariable permVarToAdd = new PermutationVariable(varName);
            permVarToAdd.Values.Add(new PermutationValue(valueName));
            mVariables.Add(permVarToAdd);
        }

        /// <summary>
        /// Adds a PermutationVariable object to the collection by iterating through its values, and adding them one by one.
        /// This is to preserve the "add" functionality which does not add duplicate variables.
        /// </summary>
        /// <param name="permutationVariableToAdd">The PermutationVariable to add to the collection.</param>
        public void Add(PermutationVariable permutationVariableToAdd)
        {
            foreach (PermutationValue value in permutationVariableToAdd.Values)
            {
                Add(permutationVariableToAdd.Name, value.Name);
            }
        }

        /// <summary>
        /// Clears the collection of PermutationVariables.
        /// </summary>
        public void Clear()
        {
            if (this.mVariables != null)
            {
                this.mVariables.Clear();
            }
        }

        /// <summary>
        /// Determines whether or not a variable name exists in the collection of PermutationVariables.
        /// </summary>
        /// <param name="varNameToFind">The variable name to find.</param>
        /// <returns>Returns whether or not the variable name exists in the collection of variables.</returns>
        public bool ContainsVar(string varNameToFind)
        {
            foreach (PermutationVariable var in mVariables)
            {
                if (var.Name == varNameToFind)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies a variable with all its values and returns it as a PermutationVariable.
        /// </summary>
        /// <param name="varName">The name of the variable you want to copy.</param>
        /// <returns>The PermutationVariable representing the varName's PermutationVariable in the collection.</returns>
        public PermutationVariable CopyVarInfo(string varName)
        {
            foreach (PermutationVariable var in mVariables)
            {
                if (var.Name == varName)
                {
                    PermutationVariable copiedVar = new PermutationVariable(varName);
                    foreach (PermutationValue value in var.Values)
                    {
                        // Value objects are shared with the original variable, not duplicated.
                        copiedVar.Values.Add(value);
                    }
                    return copiedVar;
                }
            }

            // An unknown name gives an unnamed, empty variable rather than null.
            return new PermutationVariable();
        }

        /// <summary>
        /// Sets the state of the container so that the next time NextPermutation is called, it will return the first
        /// permutation of values.
        /// </summary>
        public void OnStartingRun()
        {
            foreach(PermutationVariable permVar in mVariables)
            {
                permVar.OnStartingRun();
            }

            mFirstPermutation = true;
        }

        /// <summary>
        /// Returns the next set of parameter values based on the test procedure's permutation variables.
        /// NOTE: you must call OnStartingRun() before starting a run where you call this method repeatedly.
        /// </summary>
        /// <returns>Returns whether or not there is a new permutation of values contained in the collection.</returns>
        public bool NextPermutation()
        {
            // The first call after OnStartingRun returns the starting combination unchanged, and
            // later calls advance it. Config variables are set on every call, even the last one,
            // which returns false.
            bool retVal = true;
            if (mFirstPermutation)
            {
                mFirstPermutation = false; // we're on the first permutation
            }
            else
            {
                retVal = mNextPermutation();
            }

            // set all the config variables
            foreach (PermutationVariable permVar in mVariables)
            {
                permVar.SetConfigVars();
            }
            return retVal;
        }

        /// <summary>
        /// Returns the current Permutation represented by the current state of the Variables contained in this collection.
        /// </summary>
        /// <returns>Returns the Permutation represented by the current state of the Variables contained in this collection.</returns>
        public Permutation GetCurrentPermutation()
        {
            Permutation permutation = new Permutation();
            foreach (PermutationVariable permVar in mVariables)
            {
                permutation.Add(permVar.CurrentPermutationTerm);
            }
            return permutation;
        }

        /// <summary>
        /// Handles the actual step to the next permutation (not the "special" logic for the first and last permutation
        /// that is handled by the calling code).
        /// </summary>
        /// <returns>Returns whether or not the call resulted in a new permutation.</returns>
        private bool mNextPermutation()
        {
            // This works like an odometer: the first variable changes fastest. A variable that
            // returns false did not wrap, so a new combination exists. When every variable wraps,
            // all combinations are done. With no variables, the first call returns true and every
            // later call returns false.
            foreach (PermutationVariable permVar in mVariables)
            {
                if (!permVar.NextPermutation())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines if this container has all the terms that are in the input list of PermutationTerms.
        /// </summary>
        /// <param name="termsToFind">The list of terms to search in this PermutationContainer for.</param>
        /// <returns>Returns the result.</returns>
        public bool ContainsAllTerms(List<PermutationTerm> termsToFind)
        {
            foreach (PermutationTerm termToFind in termsToFind)
            {
                if (!mContainsTerm(termToFind))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines if this container contains a particular term.
        /// </summary>
        /// <param name="termToFind">The term to search for.</param>
        /// <returns>Returns whether or not the container contains the term provided.</returns>
        private bool mContainsTerm(PermutationTerm termToFind)
        {
            foreach (PermutationVariable permVar in mVariables)
            {
                // A term matches if the variable lists the value, regardless of which value is
                // currently selected.
                if (permVar.Name.Equals(termToFind.Variable))
                {
                    foreach (PermutationValue permValue in permVar.Values)
                    {
                        if (permValue.Name.Equals(termToFind.Value))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

    }
}
