using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TestStepLib.TestPlan
{
    /// <summary>
    /// One value of a permutation variable; InCurrentPermutation marks the value in use.
    /// </summary>
    [Serializable]
    public class PermutationValue
    {
        private string mName;
        private bool mInCurrentPermutation;

        public PermutationValue() { }

        public PermutationValue(string name)
        {
            mName = name;
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public bool InCurrentPermutation
        {
            get { return mInCurrentPermutation; }
            set { mInCurrentPermutation = value; }
        }

        public override string ToString()
        {
            return mName + (mInCurrentPermutation ? " *" : "");
        }
    }

    /// <summary>
    /// A variable=value pair. ToString gives "variable,value", the flat form remote callers use.
    /// </summary>
    [Serializable]
    public class PermutationTerm
    {
        private string mVariable = string.Empty;
        private string mValue = string.Empty;

        public PermutationTerm() { }

        public PermutationTerm(string variable, string value)
        {
            mVariable = variable;
            mValue = value;
        }

        public string Variable
        {
            get { return mVariable; }
            set { mVariable = value; }
        }

        public string Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        public override string ToString()
        {
            return mVariable + "," + mValue;
        }
    }

    /// <summary>
    /// One combination: a term for each permutation variable.
    /// </summary>
    public class Permutation
    {
        private readonly List<PermutationTerm> mTerms = new List<PermutationTerm>();

        public Permutation() { }

        public void Add(PermutationTerm term)
        {
            mTerms.Add(term);
        }

        public List<PermutationTerm> Terms
        {
            get { return mTerms; }
        }

        /// <summary>
        /// The value this combination gives the variable, or null when it does not name it.
        /// </summary>
        public string GetValue(string variable)
        {
            foreach (PermutationTerm term in mTerms)
            {
                if (term.Variable == variable)
                {
                    return term.Value;
                }
            }
            return null;
        }

        public override string ToString()
        {
            List<string> parts = new List<string>();
            foreach (PermutationTerm term in mTerms)
            {
                parts.Add(term.Variable + "=" + term.Value);
            }
            return string.Join(", ", parts.ToArray());
        }
    }

    /// <summary>
    /// A predicate over a permutation, written in tests.xml as
    /// &lt;PermutationPredicate&gt;Rate=Gen3 &amp; SSC=On&lt;/PermutationPredicate&gt;.
    /// It matches a permutation when, for every variable it names, the permutation's value is one
    /// of the values given for that variable (so "Rate=Gen1 &amp; Rate=Gen2" means either rate).
    /// </summary>
    [Serializable]
    public partial class PermutationPredicate
    {
        [XmlText]
        public string Expression;

        public PermutationPredicate() { }

        public PermutationPredicate(string expression)
        {
            Expression = expression;
        }

        /// <summary>
        /// Parses Expression into its terms; throws ArgumentException when a term is not
        /// "variable=value".
        /// </summary>
        public List<PermutationTerm> GetTerms()
        {
            if (string.IsNullOrEmpty(Expression) || Expression.Trim().Length == 0)
            {
                throw new ArgumentException("Empty permutation predicate.");
            }
            List<PermutationTerm> terms = new List<PermutationTerm>();
            foreach (string part in Expression.Split('&'))
            {
                string[] sides = part.Split('=');
                if (sides.Length != 2 || sides[0].Trim().Length == 0 || sides[1].Trim().Length == 0)
                {
                    throw new ArgumentException("Bad permutation predicate term '" + part.Trim() +
                        "' in '" + Expression + "': expected variable=value.");
                }
                terms.Add(new PermutationTerm(sides[0].Trim(), sides[1].Trim()));
            }
            return terms;
        }

        public static bool Matches(List<PermutationTerm> terms, Permutation permutation)
        {
            Dictionary<string, bool> variableMatched = new Dictionary<string, bool>();
            foreach (PermutationTerm term in terms)
            {
                bool matched;
                variableMatched.TryGetValue(term.Variable, out matched);
                variableMatched[term.Variable] = matched || permutation.GetValue(term.Variable) == term.Value;
            }
            foreach (bool matched in variableMatched.Values)
            {
                if (!matched)
                {
                    return false;
                }
            }
            return true;
        }

        public override string ToString()
        {
            return Expression;
        }
    }

    /// <summary>
    /// A set of predicates, true for a permutation that any one of them matches. Built from a
    /// test's TestPlanExclude list (permutations the test skips) or from the terms of a test plan
    /// (the permutations the plan runs).
    /// </summary>
    public class PermutationPredicateContainer
    {
        private readonly List<List<PermutationTerm>> mPredicates = new List<List<PermutationTerm>>();

        /// <summary>
        /// Throws ArgumentException when a predicate cannot be parsed. A null list gives an empty
        /// container, which matches nothing.
        /// </summary>
        public PermutationPredicateContainer(PermutationPredicate[] predicates)
        {
            if (predicates != null)
            {
                foreach (PermutationPredicate predicate in predicates)
                {
                    mPredicates.Add(predicate.GetTerms());
                }
            }
        }

        public PermutationPredicateContainer(List<PermutationTerm> terms)
        {
            if (terms != null && terms.Count > 0)
            {
                mPredicates.Add(new List<PermutationTerm>(terms));
            }
        }

        public bool IsEmpty
        {
            get { return mPredicates.Count == 0; }
        }

        /// <summary>
        /// All the terms of all the predicates, in order.
        /// </summary>
        public List<PermutationTerm> Terms
        {
            get
            {
                List<PermutationTerm> all = new List<PermutationTerm>();
                foreach (List<PermutationTerm> predicate in mPredicates)
                {
                    all.AddRange(predicate);
                }
                return all;
            }
        }

        public bool Matches(Permutation permutation)
        {
            foreach (List<PermutationTerm> predicate in mPredicates)
            {
                if (PermutationPredicate.Matches(predicate, permutation))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// A test that test plans may run, with the permutations it excludes.
    /// </summary>
    public class TestInfo
    {
        public readonly int ID;
        public readonly string Name;
        public readonly PermutationPredicateContainer Exclusions;

        public TestInfo(int id, string name, PermutationPredicateContainer exclusions)
        {
            ID = id;
            Name = name;
            Exclusions = exclusions;
        }
    }
}
