/*
 * Expression trees that evaluate in single precision against a SymbolTable, built by the Parser.
 * Each node's Eval works out its children first and then combines them: leaves give a number or
 * look up a variable, and function nodes call an installed CustomFX in double and narrow the
 * result to float. Relational and logical results are 1 or 0 through Truth, and any non-zero
 * operand counts as true. Undefined variables, undefined functions and unknown operators throw a
 * plain Exception while evaluating.
 */
using System;
using System.Globalization;

namespace MathExpr
{
    /// <summary>
    /// A node of a parsed expression. ToString gives the fully parenthesised form, for tracing.
    /// </summary>
    public abstract class Node
    {
        /// <summary>
        /// Each subclass computes its value by recursion over its children; the table supplies the
        /// variables and functions.
        /// </summary>
        internal abstract float Eval(SymbolTable table);

        /// <summary>
        /// Relational and logical results: 1 for true, 0 for false.
        /// </summary>
        internal static float Truth(bool b)
        {
            return b ? 1f : 0f;
        }
    }

    internal class NumberNode : Node
    {
        private float mValue;

        public NumberNode(float value)
        {
            mValue = value;
        }

        internal override float Eval(SymbolTable table)
        {
            return mValue;
        }

        public override string ToString()
        {
            // The "R" format with the invariant culture gives text that parses back to the same
            // float with a '.' decimal point in any locale, e.g. 0.1f gives "0.1".
            return mValue.ToString("R", CultureInfo.InvariantCulture);
        }
    }

    internal class VariableNode : Node
    {
        private string mName;

        public VariableNode(string name)
        {
            mName = name;
        }

        internal override float Eval(SymbolTable table)
        {
            float value;
            // An unset variable is an error here, while the Evaluator indexer reads one as 0.
            if (!table.TryGetValue(mName, out value))
            {
                throw new Exception("Undefined variable: " + mName);
            }
            return value;
        }

        public override string ToString()
        {
            return mName;
        }
    }

    internal class FunctionNode : Node
    {
        private string mName;
        private Node mArg;

        public FunctionNode(string name, Node arg)
        {
            mName = name;
            mArg = arg;
        }

        internal override float Eval(SymbolTable table)
        {
            CustomFX fx;
            if (!table.TryGetFunction(mName, out fx))
            {
                throw new Exception("Undefined function: " + mName);
            }
            // The argument is evaluated before the call, and the double result is narrowed, so a
            // value beyond float range becomes infinity.
            return (float)fx(mArg.Eval(table));
        }

        public override string ToString()
        {
            return mName + "(" + mArg + ")";
        }
    }

    internal class UnaryNode : Node
    {
        private string mOp;
        private Node mArg;

        public UnaryNode(string op, Node arg)
        {
            mOp = op;
            mArg = arg;
        }

        internal override float Eval(SymbolTable table)
        {
            float v = mArg.Eval(table);
            switch (mOp)
            {
                case "-": return -v;
                // Only exactly 0 counts as false, so !0.5 gives 0 and !0 gives 1.
                case "!": return Truth(v == 0);
                // Unary "+" falls here and returns its operand unchanged.
                default: return v;
            }
        }

        public override string ToString()
        {
            return "(" + mOp + mArg + ")";
        }
    }

    /// <summary>
    /// Arithmetic, relational and logical operators. && and || evaluate the right side only when
    /// needed; an operand counts as true when it is not 0.
    /// </summary>
    internal class BinaryNode : Node
    {
        private string mOp;
        private Node mLeft;
        private Node mRight;

        public BinaryNode(string op, Node left, Node right)
        {
            mOp = op;
            mLeft = left;
            mRight = right;
        }

        internal override float Eval(SymbolTable table)
        {
            float a = mLeft.Eval(table);
            // Short-circuit: when the left side decides the result, the right is never evaluated,
            // so "0 && x" gives 0 even if x is undefined.
            if (mOp == "&&")
            {
                return Truth(a != 0 && mRight.Eval(table) != 0);
            }
            if (mOp == "||")
            {
                return Truth(a != 0 || mRight.Eval(table) != 0);
            }
            // Every other operator evaluates both sides, left first.
            float b = mRight.Eval(table);
            switch (mOp)
            {
                case "+": return a + b;
                case "-": return a - b;
                case "*": return a * b;
                // Float division does not throw: 1/0 gives infinity and 0/0 gives NaN.
                case "/": return a / b;
                // The power is computed in double and narrowed, e.g. 2^0.5 gives 1.4142135.
                case "^": return (float)Math.Pow(a, b);
                case "<": return Truth(a < b);
                case "<=": return Truth(a <= b);
                case ">": return Truth(a > b);
                case ">=": return Truth(a >= b);
                // Equality is exact on floats, so 0.1 + 0.2 == 0.3 depends on float rounding.
                case "==": return Truth(a == b);
                case "!=": return Truth(a != b);
            }
            throw new Exception("Unknown operator: " + mOp);
        }

        public override string ToString()
        {
            return "(" + mLeft + " " + mOp + " " + mRight + ")";
        }
    }
}
