using System;
using System.Text.RegularExpressions;
using TestStepLib;

namespace TestStepLib.Steps
{
    /// <summary>
    /// A SetConfigStep is like a VariableStep, but focuses on the testmap.xml file more than a variable
    /// for variables, it would be like a TestMapStep letting the user select what is active in testmap.xml
    /// For SetConfigStep, the user makes the settings in the actual TestMap.xml file, and this step actually
    /// sets the variables in the testmap.xml
    /// </summary>
    public class SetConfigStep : TestStep
    {
        /// <summary>
        /// The left side is letters, digits and underscores, and everything after '=' is the value.
        /// "Rate = R2" gives Rate and "R2".
        /// </summary>
        System.Text.RegularExpressions.Regex reAssignment = new System.Text.RegularExpressions.Regex(@"^\s*([0-9A-Za-z_]+)\s*=\s*(.*)$",
                                              System.Text.RegularExpressions.RegexOptions.Compiled);

        public SetConfigStep()
        {
        }
        
        public override bool ImplementPerformStep()
        {
            bool result = false;
            try
            {
                string match = Eval.SubstituteVars(StepDescriptor);
                Match assignment = reAssignment.Match(match);

                if (!assignment.Success)
                {
                    throw new Exception("invalid SetVariable expression\n");
                }
                string left = assignment.Groups[1].Value;
                // The right side is substituted a second time, so a value that expands to another
                // variable reference is expanded again.
                string right = Eval.SubstituteVars(assignment.Groups[2].Value);

                Config.GetInstance().SetVariable(left, right);

                result = true;
            }
            catch (Exception e)
            {
                // Errors are reported here and the step returns false instead of throwing.
                AppDebug.DoException(e, "Error Setting Configuration");
            }

            return (result);
        }
    }
}
