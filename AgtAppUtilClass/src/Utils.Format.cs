using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace AgtAppUtilClass
{
    /// <summary>
    /// Number and text formatting of reports, limits and SCPI values.
    /// </summary>
    public static partial class Utils
    {
        private const string AUTO_FORMAT = "{0:At4}";
        private const string STANDARD_FORMAT = "0.0########e+00";
        private static readonly Regex reSci = new Regex(@"^([\+\-]*)([0-9]+)\.([0-9]+)e([\+\-][0-9]+)$", RegexOptions.Compiled);

        /// <summary>Engineering notation with 4 significant digits, e.g. "1.235m".</summary>
        public static string FormatSci(double num)
        {
            return string.Format(new PrecisionEngineeringFormatter(), AUTO_FORMAT, num);
        }

        /// <summary>Engineering notation rounded to a resolution of 10^NumSigFigs.</summary>
        public static string FormatSci(double num, int NumSigFigs)
        {
            return FormatSci(true, num, NumSigFigs);
        }

        /// <summary>As FormatSci(double, int) with the resolution given as text, e.g. "1E-3".</summary>
        public static string FormatSci(double num, string PrecisionDigits)
        {
            return FormatSci(true, num, GetPrecisionDigits(PrecisionDigits));
        }

        /// <summary>
        /// With UseEngineering, engineering notation with an SI prefix rounded to 10^NumSigFigs;
        /// else the mantissa with 3 decimals and an exponent lowered to a multiple of 3, e.g.
        /// 12345 gives "12.345e+3".
        /// </summary>
        public static string FormatSci(bool UseEngineering, double num, int NumSigFigs)
        {
            if (UseEngineering)
            {
                return string.Format(new PrecisionEngineeringFormatter(), "{0:Pt" + NumSigFigs + "}", num);
            }
            string formattedVal = num.ToString(STANDARD_FORMAT);
            Match m = reSci.Match(formattedVal);
            if (!m.Success)
            {
                throw new Exception("invalid scientific format " + num + "\n");
            }
            int iexpo = int.Parse(m.Groups[4].Value);
            int mod3 = iexpo % 3;
            int newmod3 = mod3 < 0 ? -(3 + mod3) : -mod3;
            int newexpo = iexpo + newmod3;
            if (iexpo == 0)
            {
                return num.ToString("0.0#############");
            }
            double newnum = num * Math.Pow(10, -iexpo - newmod3);
            if (newexpo == 0)
                return string.Format("{0:n3}", newnum);
            return string.Format("{0:n3}", newnum) + "e" + ((iexpo > 0) ? "+" : "") + newexpo.ToString("#####0");
        }

        /// <summary>
        /// The decimal order of magnitude of str, truncated toward zero ("0.001" and "1E-3" give
        /// -3, "250" gives 2); -3 for an empty string, 0 for zero.
        /// </summary>
        public static int GetPrecisionDigits(string str)
        {
            int precision = -3;
            if (!string.IsNullOrEmpty(str))
            {
                double value = double.Parse(str);
                precision = value == 0 ? 0 : (int)Math.Round(Math.Log10(Math.Abs(value)), 9);
            }
            return precision;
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

        /// <summary>A margin for the report, 4 significant digits.</summary>
        public static string FormatMargin(double margin)
        {
            return FormatSci(margin);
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
