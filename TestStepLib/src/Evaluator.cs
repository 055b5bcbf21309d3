/*
 * Evaluates numeric expressions and expands %TAG:text% placeholders in strings, keeping all
 * variables in one shared symbol table behind a single instance. Evaluate first runs
 * SubstituteVars, which recursively replaces ST, EV, CFG, STG and FMT tags and streq calls with
 * text. It then parses the result and computes it with the math evaluator as a float. SetVar,
 * DefaultVar, SaveVariables and LoadVariables read and write that same table, so a value set by
 * one caller is seen by every later expression. The static FormatSci overloads and the margin
 * helpers are number utilities that use no variables.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using MathExpr;
using AgtAppUtilClass;

namespace TestStepLib
{
    /// <summary>
    /// Summary description for Evaluator.
    /// </summary>
    public class Evaluator
    {
        /// <summary>
        /// Created first, while sSymbolTable is still null, so the constructor builds the table, the
        /// math evaluator and the installed functions.
        /// </summary>
        private static Evaluator sInstance = new Evaluator();
        public static Evaluator Instance { get { return sInstance; } }


        /// <summary>
        /// This table is the one exposed through the SymbolTable property and written or read by
        /// SaveVariables and LoadVariables, and the one the math evaluator reads.
        /// </summary>
        private static SymbolTable sSymbolTable;
        public static SymbolTable SymbolTable { get { return sSymbolTable; } }
        public static Parser mParser = new Parser();
        private static MathExpr.Evaluator sMathEvaluator;
        
        /// <summary>
        /// Matches the text produced by standardformat: optional signs, digits, a mandatory decimal
        /// point with digits, and a signed exponent captured in group 4.
        /// </summary>
        private static Regex reSci = new Regex(@"^([\+\-]*)([0-9]+)\.([0-9]+)e([\+\-][0-9]+)$", RegexOptions.Compiled);

        /// <summary>
        /// Group 1 is the variable name, made of letters, digits and underscores only; group 2 is
        /// the rest of the line, taken as the expression.
        /// </summary>
        private static Regex reAssignment = new Regex(@"^\s*([0-9A-Za-z_]+)\s*=\s*(.*)$", RegexOptions.Compiled);
        /// <summary>
        /// Group 2 is the tag and group 3 its argument, which cannot contain %. Because group 1 is
        /// greedy, the rightmost complete tag is the one matched; in "%ST:a% %EV:b%" the EV tag is
        /// expanded first.
        /// </summary>
        private static Regex rePercentSubst = new Regex(@"(.*)%(.*):([^%]*)%(.*)", RegexOptions.Compiled | RegexOptions.Singleline);
        // substitute a variable
        private static Regex reVar = new Regex(@"(.*)(%ST:([^%]*)%)(.*)", RegexOptions.Compiled | RegexOptions.Singleline);
        // math expression
        private static Regex reEval = new Regex(@"(.*)(%EV:([^%]*)%)(.*)", RegexOptions.Compiled | RegexOptions.Singleline);
        // substitute config variable
        private static Regex reCFG = new Regex(@"(.*)(%CFG:([^%]*)%)(.*)", RegexOptions.Compiled | RegexOptions.Singleline);
        // substitute Station settings variable
        private static Regex reSTG = new Regex(@"(.*)(%STG:([^%]*)%)(.*)", RegexOptions.Compiled | RegexOptions.Singleline);
        // string equal
        private static Regex reSTREQ = new Regex(@"(.*)(streq\(([^%]*),([^)%]*)\))(.*)", RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Always writes a sign and two digits in the exponent and at least one decimal digit,
        /// which reSci depends on.
        /// </summary>
        private const string standardformat = "0.0########e+00";
        private const string format = "{0:At4}";

        static double abs(double d)
        {
            return d > 0 ? d : -d;
        }

        static double ceiling(double d)
        {
            return Math.Ceiling(d);
        }

        static double floor(double d)
        {
            return Math.Floor(d);
        }

        static double min(double d1, double d2)
        {
            return Math.Min(d1, d2);
        }

        static double max(double d1, double d2)
        {
            return Math.Max(d1, d2);
        }

        /// <summary>
        /// Adds one half and truncates toward zero, so 2.5 gives 3 but -2.5 gives -2 and -2.7 gives
        /// -2.
        /// </summary>
        static double intround(double d)
        {
            return (int)(d + 0.5);
        }

        /// <summary>
        /// Truncates toward zero before taking the remainder, so 3.9 gives 1; in C# the remainder
        /// of a negative odd number is -1, so -3 gives 0.
        /// </summary>
        static double IsOdd(double d)
        {
            if (((int)d) % 2 == 1) return 1;
            return 0;
        }

        /// <summary>
        /// Runs once, from the sInstance initializer. The math evaluator is bound to the same table
        /// the functions are installed into, and Infinity is set last because SetVar writes through
        /// that evaluator.
        /// </summary>
        private Evaluator()
        {
            if (sSymbolTable == null)
            {
                sSymbolTable = new SymbolTable();
                sMathEvaluator = new MathExpr.Evaluator(sSymbolTable);
                sSymbolTable.InstallFunction("abs", new CustomFX(abs));
                sSymbolTable.InstallFunction("ceiling", new CustomFX(ceiling));
                sSymbolTable.InstallFunction("floor", new CustomFX(floor));
                sSymbolTable.InstallFunction("intround", new CustomFX(intround));
                sSymbolTable.InstallFunction("IsOdd", new CustomFX(IsOdd));
                this.SetVar("Infinity", 9.99999e+37);
            }
        }

        /// <summary>
        /// Writes every symbol in the table as a DoubleVal array; LoadVariables reads the same file
        /// format back.
        /// </summary>
        public void SaveVariables(string filename)
        {
            SymbolTable.DoubleVal[] table = Evaluator.sSymbolTable.AllSymbols;
            Utils.SendObjectToFile(table, typeof(SymbolTable.DoubleVal[]), filename);
        }


        /// <summary>
        /// Any read or cast error leaves the table unchanged; otherwise each saved name is set to
        /// its saved value, and names absent from the file keep their current values.
        /// </summary>
        public void LoadVariables(string filename)
        {
            SymbolTable.DoubleVal[] table=null;
            try
            {
                object o = Utils.GetObjectFromFile(typeof(SymbolTable.DoubleVal[]), filename);
                table = (SymbolTable.DoubleVal[])o;
            }
            catch (Exception)
            {
                // ignore errors while reading
            }
            if (table != null)
            {
                foreach (SymbolTable.DoubleVal dv in table)
                {
                    sSymbolTable.SetSymbolValue(dv.Name, dv.Value);
                }
            }
        }
        // Get part of a string, rounding off if needed
        public string RoundPart(string Part, int Places)
        {
            // Fits a digit string to Places digits. When Part is longer, the extra digits become a
            // fraction rounded half-to-even by Math.Round: "12345" to 3 places gives 123.45 and
            // then 123, and "999" to 2 places gives 100, one digit more than asked. Otherwise Part
            // is zero-padded on the left, so "7" to 3 places gives "007".
            int lenpart = Part.Length;
            int digitspart = lenpart - Places;
            // string part could be all spaces if all zeros
            int numpart = int.Parse("0" + Part);
            string fmt = "";
            if (digitspart > 0)
            {
                double value = numpart / Math.Pow(10, digitspart);
                return ((int)Math.Round(value, 0)).ToString(); //return rounded part
            }
            ///  make format string	
            fmt = fmt.PadLeft(Places, '0');
            return string.Format("{0:" + fmt + "}", numpart);
        }

        public static string FormatSci(double num)
        {
            PrecisionEngineeringFormatter pf = new PrecisionEngineeringFormatter();
            return string.Format(pf, format, num);
        }

        public static string FormatSci(double num, int NumSigFigs)
        {
            return FormatSci(true, num, NumSigFigs);
        }

        public static string FormatSci(double num, string PrecisionDigits)
        {
            return FormatSci(true, num, GetPrecisionDigits(PrecisionDigits));
        }

        /// <summary>
        /// Turns a limit string into a decimal exponent. Null or empty gives -3 and zero gives 0;
        /// any other value gives the base-10 logarithm of its magnitude truncated toward zero, so
        /// "250" gives 2 and "0.05" gives -1. Text that double.Parse rejects throws.
        /// </summary>
        public static int GetPrecisionDigits(string str)
        {
            int precision = -3;
            if (str != null && str != "")
            {
                double value = double.Parse(str);
                if (value == 0)
                {
                    precision = 0;
                }
                else
                {
                    precision = (int)Math.Log10(Math.Abs(value));
                }
            }
            return precision;
        }

        /// <summary>
        /// With UseEngineering, the number goes to PrecisionEngineeringFormatter with a Pt format
        /// carrying NumSigFigs, and only that branch uses NumSigFigs. Otherwise the exponent is
        /// lowered to a multiple of three and the mantissa is printed with three decimals.
        /// </summary>
        public static string FormatSci(bool UseEngineering, double num, int NumSigFigs)
        {
            string formattedVal;
            if (UseEngineering)
            {
                PrecisionEngineeringFormatter pf = new PrecisionEngineeringFormatter();
                string fmt = "{0:Pt" + NumSigFigs + "}";
                return string.Format(pf, fmt, num);
            }
            // no engineering units
            formattedVal = num.ToString(standardformat);
            // Values whose text does not match, such as NaN, throw here.
            Match m = reSci.Match(formattedVal);
            if (!m.Success)
            {
                throw new Exception("invalid scientific format " + num + "\n");
            }
            string expo = m.Groups[4].Value;
            int iexpo = int.Parse(expo);
            // C# keeps the dividend's sign in %, so a negative exponent gives a remainder of -1 or
            // -2 and needs a step of -(3 + mod3) to reach the next lower multiple of three; -4
            // gives mod3 -1 and a step of -2, landing on -6.
            int mod3 = iexpo % 3;
            int newmod3 = mod3;
            if (mod3 < 0)
            {
                newmod3 = -(3 + mod3);
            }
            else
            {
                newmod3 = -(mod3);
            }

            // For example, 12345 prints as 1.2345e+04, so iexpo is 4, the step is -1, newexpo is 3
            // and newnum is 12.345, giving "12.345e+3". Likewise 0.00012 gives newexpo -6, newnum
            // 120 and "120.000e-6".
            int newexpo = iexpo + newmod3;

            // An exponent of zero prints the value as it is, so 5 gives "5.0". Exponents 1 and 2
            // reach newexpo 0 below and print with no exponent, so 250 gives "250.000".
            if (iexpo == 0)
            {
                formattedVal = num.ToString("0.0#############");
            }
            else
            {
                double newnum = num * Math.Pow(10, -iexpo - newmod3);
                if (newexpo == 0)
                    formattedVal = string.Format("{0:n3}", newnum);
                else
                    formattedVal = string.Format("{0:n3}", newnum) + "e" + ((iexpo > 0) ? "+" : "") + newexpo.ToString("#####0");
            }
            return formattedVal;

        }

        public string PadString(string str, int length)
        {
            return str.PadRight(length, ' ');
        }


        public string WrapCode(string str)
        {
            return "<code>" + str + "</code>";
        }



        public double Evaluate(string str)
        {
            return Evaluate(str, false);
        }

        /// <summary>
        /// Substitution runs before parsing, so tags and streq calls may appear anywhere in the
        /// text. The math evaluator works in float, so results carry float precision even though a
        /// double is returned.
        /// </summary>
        public double Evaluate(string str, bool TraceNode)
        {
            float val;
            // substitute variables
            string strSubst = SubstituteVars(str, TraceNode);
            // parse the expression after substitution
            Node nd = mParser.Parse(strSubst);
            if (nd == null)
            {
                throw new Exception("Parser could not parse node: " + str + "\nsubst[" + strSubst + "]");
            }
            if (TraceNode)
            {
                Debug.IndentLevel++;
                AppDebug.Trace("Original Expression: " + str);
                AppDebug.Trace("Subst Expression: " + strSubst);
                AppDebug.Trace("MathNode: " + nd.ToString());
                Debug.IndentLevel--;
            }

            try
            {
                val = sMathEvaluator.Evaluate(nd);
            }
            catch (Exception ex)
            {
                if (AppDebug.QuickTest)
                {
                    // In quick-test mode a failed evaluation yields 1 instead of throwing; a parse
                    // failure above still throws.
                    val = 1;
                }
                else
                {
                    throw new Exception("Error Evaluating Expression: " + str, ex);
                }
            }
            if (TraceNode)
            {
                Debug.IndentLevel++;
                AppDebug.Trace("Result: " + val);
                Debug.IndentLevel--;
            }
            return (double)val;
        }

        public bool IsVarDefined(string str)
        {
            return sMathEvaluator.IsVarDefined(str);
        }

        /// <summary>
        /// The name is evaluated as an expression, so any expression text is accepted here too.
        /// </summary>
        public double GetVar(string str)
        {
            return this.Evaluate(str);
        }


        /// <summary>
        /// Parses "name = expression" and assigns only while the variable reads exactly 0.0, so a
        /// variable holding zero is replaced as well; "Gain = 2*3" sets Gain to 6 only while Gain
        /// is 0.
        /// </summary>
        public void DefaultVar(string Default)
        {
            Match m = reAssignment.Match(Default);
            if (!m.Success)
            {
                throw new Exception("invalid compute expression\n");
            }
            string varname = m.Groups[1].Value;
            string expr = m.Groups[2].Value;

            if (sMathEvaluator[varname] == 0.0)
            {
                sMathEvaluator[varname] = (float)Evaluate(expr);
            }
        }


        /// <summary>
        /// Expand the Input String into its substituted value
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public string SubstituteVars(string input)
        {
            bool dummy = false;
            return SubstituteVars(input, false, ref dummy);
        }

        /// <summary>
        /// Expand the Input String into its substituted value
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public string SubstituteVars(string input, bool TraceExpansion)
        {
            bool dummy = false;
            return SubstituteVars(input, TraceExpansion, ref dummy);
        }


        /// <summary>
        /// Expand the Input String into its substituted value, supports nested subst.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public string SubstituteVars(string input, bool TraceExpansion, ref bool ThisChanged)
        {
            // Return Immediately for a null or empty string, speedup.
            if (input == null || input == "")
            {
                return input;
            }

            // Tags are expanded before streq calls; streq is looked for only once the text holds
            // no complete %TAG:text%.
            Match m = rePercentSubst.Match(input);
            if (!m.Success)
            {
                // Both arguments are expanded, then compared by StrEq, and the call is replaced by
                // "(1.0)" or "(0.0)". The greedy first group makes the last streq call in the text
                // the one replaced first, and streq(a, a ) becomes (1.0).
                Match ms = reSTREQ.Match(input);
                if (ms.Success)
                {
                    ThisChanged = true; // we did an substitution
                    string Str1 = SubstituteVars(ms.Groups[3].Value, TraceExpansion);
                    string Str2 = SubstituteVars(ms.Groups[4].Value, TraceExpansion);
                    string FuncCall = "streq(" + Str1 + "," + Str2 + ")";
                    string StrResults = StrEq(Str1, Str2);
                    if (TraceExpansion)
                    {
                        AppDebug.TraceRelative(2, "Substituting " + FuncCall + "= " + StrResults);
                    }
                    return SubstituteVars(SubstituteVars(ms.Groups[1].Value, TraceExpansion) + SubstituteVars(StrResults, TraceExpansion) + SubstituteVars(ms.Groups[5].Value, TraceExpansion), TraceExpansion);
                }
                return input;
            }
            string strBegin = m.Groups[1].Value;
            string strEnd = m.Groups[4].Value;

            string start = m.Groups[2].Value;
            string var = m.Groups[3].Value;

            ThisChanged = true; // we did an substitution
            string valstr;
            if (start.ToUpper().Equals("ST"))
            {
                // get double value of var
                double val = this.GetVar(var);
                // ST and EV values are written back in the "e" format, with six decimals and a
                // three-digit exponent such as 1.500000e+000, so the substituted text is a plain
                // number.
                valstr = val.ToString("e");
            }
            else
                if (start.ToUpper().Equals("EV"))
            {
                valstr = this.Evaluate(var).ToString("e");
            }
            else
                if (start.ToUpper().Equals("CFG"))
            {
                valstr = Config.GetInstance().GetVariable(var);
            }
                else
                    if (start.ToUpper().Equals("STG"))
                    {
                        valstr = Settings.GetInstance().GetSetting(var);
                    }
                else
                    if (start.ToUpper().Equals("FMT"))
                    {
                        string[] toks = var.Split(',');
                        // The argument is "expression,precision"; without a comma, toks has one
                        // element and toks[1] throws IndexOutOfRangeException.
                        double num = this.Evaluate(toks[0]);
                        // toks[1] = precision e.g. 3 or m
                        valstr = Utils.FormatSci(num, toks[1]);
                    }
                    else
                    {
                        AppDebug.Trace("Invalid % substitution string: " + start);
                        // An unknown tag stops expansion and returns the text as it was, including
                        // any other tags it holds.
                        return input;
                    }
            // The pieces are expanded separately, then the whole result is expanded again, so tags
            // produced by a substitution get expanded as well.
            return SubstituteVars(SubstituteVars(strBegin) + valstr + SubstituteVars(strEnd),TraceExpansion);

        }

        /// <summary>
        /// Compares after trimming both ends, case-sensitively, and returns a parenthesised number
        /// so the result fits into an expression.
        /// </summary>
        public string StrEq(string Str1, string Str2)
        {
            bool blnStrEqual = Str1.Trim() == Str2.Trim();
            AppDebug.Trace("Streq: Str1: " + Str1 + ", Str2: " + Str2);
            AppDebug.TraceRelative(1, "Result: " + blnStrEqual);
            if (blnStrEqual)
            {
                return "(1.0)";
            }
            return "(0.0)";
        }

        public void SetVar(string var, string val)
        {
            AppDebug.Trace("Parsing assignment: " + var + "= " + val);
            // Any value containing "?" is stored as the same 9.99999e+37 used for Infinity; other
            // text must parse as a float.
            if (val.IndexOf("?") != -1)
            {
                // if "?" then treat like Infinity
                SetVar(var, 9.99999e+37);
            }
            else
            {
                SetVar(var, (double)float.Parse(val));
            }
        }
        public void SetVar(string var, double val)
        {
            // Values are narrowed to float, so precision beyond about seven significant digits is
            // lost. Setting ShowSiclErrors also turns Sicl error reporting on exactly when the
            // value is 1.
            Evaluator.sMathEvaluator[var] = (float)val;
            // whenever "ShowSiclErrors" gets set, Sicl error reporting immediately follows it
            if (var == "ShowSiclErrors")
            {
                Sicl.sReportErrors = (val == 1);
            }
        }
        /// <summary>
        /// Calculate the minimum margin from the value to min and max
        /// </summary>
        /// <param name="Value"></param>
        /// <param name="Min"></param>
        /// <param name="Max"></param>
        /// <returns></returns>
        public double DeltaMargin(double Value,double Min,double Max)
        {
            // Returns the distance to whichever limit is nearer, chosen by the midpoint. With Min
            // 0 and Max 10, 7 gives 3, 3 gives 3, and the midpoint 5 gives 5 from the Min side. A
            // value of 12 gives -2, so values outside the range come out negative.
            if (Value > (Max + Min) / 2)
            {
                return Max - Value;
            }
            else
            {
                return Value - Min;
            }
        }
        /// <summary>
        /// Standard margin calculator. Returns 0 if is in spec, non-zero otherwise. Treats Min and Max as limits to be included in the limit.
        /// </summary>
        /// <param name="Val"></param>
        /// <param name="Min"></param>
        /// <param name="Max"></param>
        /// <returns></returns>
        public double Margin(double Val, double Min, double Max)
        {
            // With Min 0 and Max 10: -2 gives 2, 0 and 10 give 0, 5 gives 0 and 12 gives 2, so
            // both limits count as in spec.
            if (Val <= Min)
            {
                return Min - Val;
            }
            if (Val < Max)
            {
                return 0;
            }
            return Val - Max;
        }

        public double StringToDouble(string str)
        {
            return this.Evaluate(str);
        }
        public int StringToInt(string str)
        {
            // The text is computed as an expression and truncated toward zero, so "7.9" gives 7
            // and "-7.9" gives -7.
            return (int)this.Evaluate(str);
        }
    }
}
