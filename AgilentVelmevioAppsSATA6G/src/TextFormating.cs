/*
 * Formats a numeric variable for display. ActualValue has its evaluator variables substituted and
 * is converted to a double. When Notation is exactly "ON", the value is scaled by an engineering
 * prefix. It is then written with two decimals, suffixed with any prefix and with Unit, and stored
 * in the Config variable named by BaseVariable. Any failure is rethrown as a plain Exception
 * carrying only the original message.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using AgtAppUtilClass;

using TestStepLib;
using TestStepLib.Steps;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Implements User Defined Step.
    /// </summary>
    public class TextFormating : TestStep
    {


        [XmlAttribute]
        public string BaseVariable;
        [XmlAttribute]
        public string ActualValue;
        [XmlAttribute]
        public string Unit;
        [XmlAttribute]
        public string Notation = "ON";


        /// <summary>
        /// Default constructor.
        /// </summary>
        public TextFormating()
            : base()
        {
        }

        /// <summary>
        /// execution of the step
        /// </summary>
        public override bool ImplementPerformStep()
        {
            try
            {
                double sNumber;
                sNumber = Convert.ToDouble(base.Eval.SubstituteVars(ActualValue));
                string direString;
                if (Notation == "ON")
                {
                    string sNotation;
                    sNotation = GetScientificNotation(sNumber);
                    // Scales by the selected prefix. For example, 2.5E-9 has exponent -9, so it
                    // gets "n" and becomes 2.50n.
                    sNumber = sNumber / SNToMultiplier(sNotation);
                    // Rounding happens after the prefix is chosen, so 999.999 gets no prefix and
                    // becomes "1000.00".
                    direString = sNumber.ToString("0.00");
                    direString = direString + sNotation;

                }
                else
                {
                    // Any Notation other than "ON" keeps the raw value, e.g. 1500 with Unit "Hz"
                    // becomes "1500.00Hz".
                    direString = sNumber.ToString("0.00");
                }
                direString = direString + Unit;
                Config.GetInstance().SetVariable(BaseVariable, direString);
            }
            catch (Exception ex)
            {
                // Covers failures such as a non-numeric ActualValue after substitution.
                throw new Exception("Exception in TextFormating:\n" + ex.Message);
            }
            return base.ImplementPerformStep();
        }

        private string GetScientificNotation(double Number)
        {
            // The exponent comes from the "E" format: 1500 gives "1.500000E+003", whose part after
            // 'E' converts to 3 and picks "K". Zero gives exponent 0 and no prefix.
            string NumberInSN = Number.ToString("E");
            string[] SNs = (NumberInSN.Split(new char[] { 'E' }));
            int intPower = Convert.ToInt32(SNs[1]);

            // Bands are three exponents wide, checked from the bottom: -12 is not below -12 but is
            // below -9, so it maps to "p", and anything from 9 upward maps to "G".
            if (intPower < -12)
            {
                return "f"; //femto
            }
            else if (intPower < -9)
            {
                return "p"; // pico
            }
            else if (intPower < -6)
            {
                return "n";
            }
            else if (intPower < -3)
            {
                return "u";
            }
            else if (intPower < 0)
            {
                return "m";
            }
            else if (intPower < 3)
            {
                return "";
            }
            else if (intPower < 6)
            {
                return "K";
            }
            else if (intPower < 9)
            {
                return "M";
            }
            else
            {
                return "G";
            }
        }

        private double SNToMultiplier(string sn)
        {
            // Reverses GetScientificNotation's prefixes; the empty prefix falls to the default
            // multiplier of 1.
            switch (sn)
            {
                case "G":
                    return 1E+9;
                case "M":
                    return 1E+6;
                case "K":
                    return 1E+3;
                case "m":
                    return 1E-3;
                case "u":
                    return 1E-6;
                case "n":
                    return 1E-9;
                case "p":
                    return 1E-12;
                case "f":
                    return 1E-15;
                default:
                    return 1;
            }
        }
    }

}
