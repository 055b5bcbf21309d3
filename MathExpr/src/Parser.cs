/*
 * Turns infix text into a Node tree in two passes: Tokenize splits the text into mTokens with a
 * regex, then ParseBinary climbs the precedence rows of sLevels down to ParseUnary, ParsePower and
 * ParsePrimary, each consuming tokens through Peek, Next and Expect, which advance mPos. The token
 * list and position are instance state reset by every Parse. Syntax errors are raised inside as
 * FormatException and come out of Parse as a null result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MathExpr
{
    /// <summary>
    /// Recursive-descent parser of infix expressions. From the lowest precedence: ||, &&,
    /// == != (also &lt;&gt;), &lt; &lt;= &gt; &gt;=, + -, * /, unary - + !, ^ (right-associative), then numbers
    /// (such as 12, .5, 1.234560e+003), variables, name(expr) calls and parentheses.
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// \G pins each match to the current position so no text is skipped; two-character
        /// operators are listed before single characters so "&lt;=" is not split into "&lt;" and
        /// "=". A lone "=" matches nothing, so "a = b" fails to tokenize.
        /// </summary>
        private static Regex reToken = new Regex(
            @"\G\s*(?:(?<num>(?:[0-9]+\.?[0-9]*|\.[0-9]+)(?:[eE][\+\-]?[0-9]+)?)|(?<id>[A-Za-z_][A-Za-z0-9_]*)|(?<op><=|>=|==|!=|<>|&&|\|\||[-+*/^()<>!]))",
            RegexOptions.Compiled);

        private List<string> mTokens;
        private int mPos;

        public Parser()
        {
        }

        /// <summary>
        /// Returns the expression tree, or null when the text is not a complete expression.
        /// </summary>
        public Node Parse(string text)
        {
            if (text == null || !Tokenize(text))
            {
                return null;
            }
            try
            {
                Node nd = ParseBinary(0);
                // Leftover tokens, e.g. in "1 2", mean the text is not one expression.
                return mPos == mTokens.Count ? nd : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private bool Tokenize(string text)
        {
            mTokens = new List<string>();
            mPos = 0;
            int at = 0;
            while (true)
            {
                Match m = reToken.Match(text, at);
                if (!m.Success || m.Length == 0)
                {
                    break;
                }
                // The trim drops the whitespace taken by \s*; "<>" becomes "!=" so nodes only ever
                // see one inequality operator.
                string tok = m.Value.Trim();
                mTokens.Add(tok == "<>" ? "!=" : tok);
                at += m.Length;
            }
            // Tokenizing succeeds only when nothing but whitespace remains, e.g. "3 $ 4" stops at
            // "$" and fails.
            return text.Substring(at).Trim().Length == 0;
        }

        /// <summary>
        /// Row 0 is the lowest precedence; each row's operators group left to right.
        /// </summary>
        private static readonly string[][] sLevels =
        {
            new string[] { "||" },
            new string[] { "&&" },
            new string[] { "==", "!=" },
            new string[] { "<", "<=", ">", ">=" },
            new string[] { "+", "-" },
            new string[] { "*", "/" },
        };

        private string Peek()
        {
            return mPos < mTokens.Count ? mTokens[mPos] : null;
        }

        private string Next()
        {
            string tok = Peek();
            if (tok == null)
            {
                throw new FormatException("unexpected end of expression");
            }
            mPos++;
            return tok;
        }

        private void Expect(string tok)
        {
            if (Next() != tok)
            {
                throw new FormatException("expected " + tok);
            }
        }

        /// <summary>
        /// For "1 - 2 - 3" the loop at the "+ -" row builds ((1 - 2) - 3); past the last row it
        /// descends to unary operators.
        /// </summary>
        private Node ParseBinary(int level)
        {
            if (level == sLevels.Length)
            {
                return ParseUnary();
            }
            Node left = ParseBinary(level + 1);
            while (Array.IndexOf(sLevels[level], Peek()) >= 0)
            {
                string op = Next();
                left = new BinaryNode(op, left, ParseBinary(level + 1));
            }
            return left;
        }

        private Node ParseUnary()
        {
            string tok = Peek();
            // Unary operators bind looser than ^, so "-2^2" gives (-(2 ^ 2)), which is -4.
            if (tok == "-" || tok == "+" || tok == "!")
            {
                Next();
                return new UnaryNode(tok, ParseUnary());
            }
            return ParsePower();
        }

        private Node ParsePower()
        {
            Node nd = ParsePrimary();
            if (Peek() == "^")
            {
                Next();
                // The exponent is parsed through ParseUnary, which returns here, so 2^3^2 is
                // 2^(3^2) = 512 and 2^-1 is accepted.
                nd = new BinaryNode("^", nd, ParseUnary());
            }
            return nd;
        }

        private Node ParsePrimary()
        {
            // Next throws at the end of the tokens, so "1 +" fails.
            string tok = Next();
            if (tok == "(")
            {
                Node inner = ParseBinary(0);
                Expect(")");
                return inner;
            }
            // The tokenizer guarantees a number token starts with a digit or '.', so the first
            // character classifies it.
            if (char.IsDigit(tok[0]) || tok[0] == '.')
            {
                return new NumberNode(float.Parse(tok, NumberStyles.Float, CultureInfo.InvariantCulture));
            }
            if (char.IsLetter(tok[0]) || tok[0] == '_')
            {
                // A name followed by "(" is a call taking exactly one argument, e.g. "sin(x)".
                if (Peek() == "(")
                {
                    Next();
                    Node arg = ParseBinary(0);
                    Expect(")");
                    return new FunctionNode(tok, arg);
                }
                return new VariableNode(tok);
            }
            // Reached for an operator where an operand belongs, e.g. ")" or "*".
            throw new FormatException("unexpected " + tok);
        }
    }
}
