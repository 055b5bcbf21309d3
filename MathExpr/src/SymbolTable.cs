using System;
using System.Collections.Generic;

namespace MathExpr
{
    /// <summary>
    /// A function that can be installed in a SymbolTable and called from an expression as name(arg).
    /// </summary>
    public delegate double CustomFX(double arg);

    /// <summary>
    /// The variables (single-precision values) and installed functions that expressions refer to.
    /// Names are case-sensitive.
    /// </summary>
    public class SymbolTable
    {
        /// <summary>
        /// One variable; an array of these is what SaveVariables/LoadVariables write and read (XML).
        /// </summary>
        public class DoubleVal
        {
            public string Name;
            public float Value;

            public DoubleVal()
            {
            }

            public DoubleVal(string name, float value)
            {
                Name = name;
                Value = value;
            }
        }

        private Dictionary<string, float> mSymbols = new Dictionary<string, float>();
        private Dictionary<string, CustomFX> mFunctions = new Dictionary<string, CustomFX>();

        public SymbolTable()
        {
        }

        /// <summary>
        /// A copy of all variables, in the order they were first set.
        /// </summary>
        public DoubleVal[] AllSymbols
        {
            get
            {
                List<DoubleVal> all = new List<DoubleVal>();
                foreach (KeyValuePair<string, float> kv in mSymbols)
                {
                    all.Add(new DoubleVal(kv.Key, kv.Value));
                }
                return all.ToArray();
            }
        }

        public void InstallFunction(string name, CustomFX fx)
        {
            mFunctions[name] = fx;
        }

        public void SetSymbolValue(string name, float value)
        {
            mSymbols[name] = value;
        }

        public bool IsDefined(string name)
        {
            return mSymbols.ContainsKey(name);
        }

        public bool TryGetValue(string name, out float value)
        {
            return mSymbols.TryGetValue(name, out value);
        }

        public bool TryGetFunction(string name, out CustomFX fx)
        {
            return mFunctions.TryGetValue(name, out fx);
        }
    }
}
