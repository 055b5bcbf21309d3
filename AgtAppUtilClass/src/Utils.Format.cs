using System;
using System.Reflection;
using System.Xml.Serialization;

namespace AgtAppUtilClass
{
    /// <summary>
    /// Number and text formatting of reports, limits and SCPI values.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>Engineering notation with 4 significant digits, e.g. "1.235m".</summary>
        public static string FormatSci(double num)
        {
            return TestStepLib.Evaluator.FormatSci(num);
        }

        /// <summary>Engineering notation rounded to a resolution of 10^NumSigFigs.</summary>
        public static string FormatSci(double num, int NumSigFigs)
        {
            return TestStepLib.Evaluator.FormatSci(num, NumSigFigs);
        }

        /// <summary>As FormatSci(double, int) with the resolution given as text, e.g. "1E-3".</summary>
        public static string FormatSci(double num, string PrecisionDigits)
        {
            return TestStepLib.Evaluator.FormatSci(num, PrecisionDigits);
        }

        /// <summary>
        /// With UseEngineering, engineering notation rounded to 10^NumSigFigs; else the mantissa
        /// with 3 decimals and an exponent lowered to a multiple of 3, e.g. 12345 gives "12.345e+3".
        /// </summary>
        public static string FormatSci(bool UseEngineering, double num, int NumSigFigs)
        {
            return TestStepLib.Evaluator.FormatSci(UseEngineering, num, NumSigFigs);
        }

        /// <summary>The decimal order of magnitude of a resolution text ("1E-3" gives -3).</summary>
        public static int GetPrecisionDigits(string str)
        {
            return TestStepLib.Evaluator.GetPrecisionDigits(str);
        }

        /// <summary>The resolution text of a precision: -3 gives "1E-3".</summary>
        public static string GetStandardPrecisionText(int digits)
        {
            return "1E" + digits;
        }

        /// <summary>A resolution text in engineering notation: "1E-3" gives "1m".</summary>
        public static string PrecisionToEngineeringRepresentation(string precision)
        {
            return string.Format(new PrecisionEngineeringFormatter(), "{0:At1}", Math.Pow(10, GetPrecisionDigits(precision)));
        }

        /// <summary>A statistic for the report, engineering notation or not, 4 significant digits.</summary>
        public static string FormatString(double value, bool useEngineering)
        {
            return useEngineering ? FormatSci(value) : value.ToString("G4");
        }

        /// <summary>A margin for the report: a plain number of 4 significant digits, e.g. "0.2667".</summary>
        public static string FormatMargin(double margin)
        {
            return margin.ToString("G4");
        }

        /// <summary>The XML name of an enum value (its XmlEnum name, else its own name).</summary>
        public static string EnumToString(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                object[] attributes = field.GetCustomAttributes(typeof(XmlEnumAttribute), false);
                if (attributes.Length > 0 && ((XmlEnumAttribute)attributes[0]).Name != null)
                {
                    return ((XmlEnumAttribute)attributes[0]).Name;
                }
            }
            return value.ToString();
        }

        /// <summary>The first fieldCount fields of version, e.g. 2 gives "1.3".</summary>
        public static string MakeVersionString(Version version, int fieldCount)
        {
            return version.ToString(fieldCount);
        }
    }
}
