/*
 * Picks the entry of Values that lies farthest from NominalValue and stores it in the variable
 * named by VariableName. All three inputs go through variable substitution first. ToString
 * describes the step in the error message.
 */
using System;
using TestStepLib;
using System.Xml.Serialization;

namespace TestStepLib.Steps
{
    public class ComputeWorstCase : TestStep
    {
        public string NominalValue;

        public string VariableName;

        [XmlArrayItem("Value", typeof(string))]
        public string[] Values;

        public override string ToString()
        {
            string result = "<ComputeWorstCase: Nominal: " + NominalValue + ", VariableName: " + VariableName + ",\nValues:";
            foreach (string val in Values)
            {
                result = result + val + ",";
            }
            result += ">";
            return result;
        }

        public ComputeWorstCase() 
        {
        }

        public override bool ImplementPerformStep()
        {
            bool result = false;
            try
            {
                string computedNominal = Evaluator.SubstituteVars(NominalValue);
                string computedVariableName = Evaluator.SubstituteVars(VariableName);
                string[] computedValues = (string[]) Values.Clone();
                double greatestDeviation = 0;
                // The nominal is parsed with double.Parse rather than evaluated, so after
                // substitution it must be a plain number.
                double nominal = double.Parse(computedNominal);
                double worstComputed = nominal;

                foreach (string rawTermInString in computedValues)
                {
                    string rawTerm = Evaluator.SubstituteVars(rawTermInString);
                    double value = Evaluator.Evaluate(rawTerm);
                    // A strict comparison keeps the first of two equally distant values. With
                    // nominal 5 and values 4, 7, 3, the deviations are 1, 2, 2, so 7 is stored. If
                    // no value deviates, or Values is empty, the nominal itself is stored.
                    double deviation = Math.Abs(value - nominal);
                    if (deviation > greatestDeviation)
                    {
                        greatestDeviation = deviation;
                        worstComputed = value;
                    }
                }
                Evaluator.SetVar(computedVariableName, worstComputed);
                result = true;
            }
            catch (Exception e)
            {
                AppDebug.DoException(e, "Error Computing Worst Case for " + ToString());
            }
            return result;
        }
    }
}
