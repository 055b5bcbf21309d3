/*
 * Evaluates assignments of the form "name = expression". First min(a,b), max(a,b) and
 * margin(a,b,c) calls are expanded into numbers, then variables are substituted, and the right
 * side is evaluated and stored as a float variable. ComputeMaskFailuresStep instead queries the
 * scope for mask-test failures per region and stores each count and their total. Both steps report
 * exceptions through AppDebug and return false.
 */
using System;
using TestStepLib;
using System.Xml.Serialization;
using AgtAppUtilClass;
using System.Text.RegularExpressions;

namespace TestStepLib.Steps
{
    public class ComputeStep : TestStep
    {
        /// <summary>
        /// One function argument: it may hold bracketed sub-expressions with their own commas, and
        /// it ends at a comma or closing bracket outside them.
        /// </summary>
        private const string ARGUMENT = @"((?:[^(),]|\((?<d>)|\)(?<-d>)|(?(d),|(?!)))*)(?(d)(?!))";

        /// <summary>
        /// The greedy prefix group lets the match settle on the last "min(" whose arguments still
        /// balance. Because ARGUMENT's named group d is numbered after the unnamed ones, Groups[2]
        /// and [3] are the arguments and Groups[4] is the suffix.
        /// </summary>
        private static System.Text.RegularExpressions.Regex reMin =
        new System.Text.RegularExpressions.Regex(@"^(.*)min\(" + ARGUMENT + "," + ARGUMENT + @"\)(.*)$",
                                                    System.Text.RegularExpressions.RegexOptions.Compiled);
        private static System.Text.RegularExpressions.Regex reMax =
            new System.Text.RegularExpressions.Regex(@"^(.*)max\(" + ARGUMENT + "," + ARGUMENT + @"\)(.*)$",
                                                        System.Text.RegularExpressions.RegexOptions.Compiled);
        private static System.Text.RegularExpressions.Regex reAssignment =
                    new System.Text.RegularExpressions.Regex(@"^\s*([0-9A-Za-z_]+)\s*=\s*(.*)$",
                                                              System.Text.RegularExpressions.RegexOptions.Compiled);

        public string DoMinMax(string input)
        {

            // Each call rewrites one function call into its number and then rescans the whole
            // string. All min calls are expanded before max, and max before margin. For "x =
            // min(1,max(2,3))+1", the inner "max(2,3)" becomes 3, min gives 1, and the result is
            // "x = 1+1".
            Match MinMatch = reMin.Match(input);
            if (MinMatch.Success)
            {
                string work = MinMatch.Groups[1].Value
                    + Math.Min(Eval.Evaluate(DoMinMax(MinMatch.Groups[2].Value)),
                                      Eval.Evaluate(DoMinMax(MinMatch.Groups[3].Value)))
                    + MinMatch.Groups[4].Value;
                return DoMinMax(work);
            }

            Match MaxMatch = reMax.Match(input);
            if (MaxMatch.Success)
            {
                string work = MaxMatch.Groups[1].Value
                    + Math.Max(Eval.Evaluate(DoMinMax(MaxMatch.Groups[2].Value)),
                                      Eval.Evaluate(DoMinMax(MaxMatch.Groups[3].Value)))
                    + MaxMatch.Groups[4].Value;
                return DoMinMax(work);
            }

            // This regex is built on every call, unlike reMin and reMax. It is only reached once
            // no min or max remains at this level.
            Regex reMargin = new Regex(@"^(.*)margin\(" + ARGUMENT + "," + ARGUMENT + "," + ARGUMENT + @"\)(.*)$",
                                                          System.Text.RegularExpressions.RegexOptions.None);            
            Match MarginMatch = reMargin.Match(input);
            if (MarginMatch.Success)
            {
                string work = MarginMatch.Groups[1].Value
                    + Eval.Margin(
                           Eval.Evaluate(DoMinMax(MarginMatch.Groups[2].Value)),
                           Eval.Evaluate(DoMinMax(MarginMatch.Groups[3].Value)),
                           Eval.Evaluate(DoMinMax(MarginMatch.Groups[4].Value)))
                    + MarginMatch.Groups[5].Value;
                return DoMinMax(work);
            }

            return input;
        }

        public bool DoComputeStep(string Compute)
        {
            bool result = false;

            try
            {
                string work = DoMinMax(Compute);
                work = Eval.SubstituteVars(work);

                // The name on the left may contain only letters, digits and underscores.
                // Everything after '=' becomes the expression.
                Match assignment = reAssignment.Match(work);
                if (!assignment.Success)
                {
                    throw new Exception("invalid compute expression\n");
                }
                string left = assignment.Groups[1].Value;
                string right = assignment.Groups[2].Value;

                // The value is narrowed to float before it is stored, so digits beyond float
                // precision are lost.
                float total = (float)Eval.Evaluate(right);
                Eval.SetVar(left, total);
                AppDebug.Trace("ComputeStep: " + left + "=" + right
                    + "\n   Assigning Result: " + total);
                result = true;
            }
            catch (Exception e)
            {
                AppDebug.DoException(e, "Error (DoScopeQuery) Sending Command to Scope.");
            }
            return result;
        }

        public override bool ImplementPerformStep()
        {
            return DoComputeStep(StepDescriptor);
        }
    }


    public class ComputeMaskFailuresStep : TestStep
    {
        public override bool ImplementPerformStep()
        {
            bool result = false;
            try
            {
                Sicl scope = IOManager.I.GetConnection();

                // StepDescriptor is used as the prefix of the result variable names. It is checked
                // only after the connection has been obtained.
                if (StepDescriptor == null)
                {
                    throw new Exception("Cannot have ResultVar == null for ComputeMaskFailures Step");
                }

                string regionCount = scope.Query(":MTES:NREGIONS?");
                // The reply is parsed as a float and truncated, so a reply such as "4.0" gives 4.
                int regions = (int)float.Parse(regionCount);
                int totalFailures = 0;

                for (int i = 0; i < regions; i++)
                {
                    // Regions are numbered from 1. With 2 regions, REGION1 and REGION2 are queried
                    // and prefix_REG1Failures, prefix_REG2Failures and prefixTotalFailures are
                    // set.
                    string answer = scope.Query(":MTES:COUNT:FAILURES? REGION" + (i + 1));
                    int failures = (int)float.Parse(answer);
                    totalFailures += failures;
                    Eval.SetVar(StepDescriptor + "_REG" + (i + 1) + "Failures", failures);
                }
                Eval.SetVar(StepDescriptor + "TotalFailures", totalFailures);


                result = true;
            }
            catch (Exception e)
            {
                AppDebug.DoException(e, "Error Computing Mask Test Failures.");
            }
            return result;
        }
    } // end class ComputeMaskFailures
}
