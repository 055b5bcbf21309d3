using System;

namespace MathExpr
{
    /// <summary>
    /// Evaluates parsed expressions against a SymbolTable, in single precision.
    /// </summary>
    public class Evaluator
    {
        private SymbolTable mTable;

        public Evaluator(SymbolTable table)
        {
            mTable = table;
        }

        /// <summary>
        /// Throws when the expression uses an undefined variable or function.
        /// </summary>
        public float Evaluate(Node node)
        {
            return node.Eval(mTable);
        }

        public bool IsVarDefined(string name)
        {
            return mTable.IsDefined(name);
        }

        /// <summary>
        /// The value of a variable; an undefined name reads as 0.
        /// </summary>
        public float this[string name]
        {
            get
            {
                float value;
                return mTable.TryGetValue(name, out value) ? value : 0f;
            }
            set
            {
                mTable.SetSymbolValue(name, value);
            }
        }
    }
}
