/*
 * Turns a number into engineering notation. Format parses an "At" or "Pt" code followed by an
 * integer, converts the argument to double and hands it to mSignificant or mResolution, which
 * round it and find its decimal exponent. mExp3 snaps that exponent down to a multiple of three
 * within the prefix table, and mCompose divides by that power, prints the mantissa with the chosen
 * decimals and appends the prefix. Any other format or argument falls back to the argument's own
 * formatting in the current culture.
 */
using System;
using System.Globalization;

namespace AgtAppUtilClass
{
    /// <summary>
    /// Formats numbers in engineering notation with an SI prefix (units are appended by the
    /// caller): "{0:At4}" keeps 4 significant digits, "{0:Pt-6}" rounds to a resolution of
    /// 10^-6. For example 0.0012345 gives "1.235m" with At4 and "1.23m" with Pt-5.
    /// </summary>
    public class PrecisionEngineeringFormatter : IFormatProvider, ICustomFormatter
    {
        private static readonly string[] sPrefixes = { "y", "z", "a", "f", "p", "n", "u", "m", "", "k", "M", "G", "T", "P", "E", "Z", "Y" };
        /// <summary>
        /// Index of the empty prefix in sPrefixes, so exp3/3 + PREFIX_OFFSET maps 10^0 to "" and
        /// 10^-24 to "y".
        /// </summary>
        private const int PREFIX_OFFSET = 8;

        public object GetFormat(Type formatType)
        {
            // String.Format asks for ICustomFormatter, and returning this routes every placeholder
            // to Format.
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (format != null && format.Length > 2 && (format.StartsWith("At") || format.StartsWith("Pt")) && arg is IConvertible)
            {
                int n;
                if (int.TryParse(format.Substring(2), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                {
                    double value = Convert.ToDouble(arg, CultureInfo.InvariantCulture);
                    return format[0] == 'A' ? mSignificant(value, n) : mResolution(value, n);
                }
            }
            IFormattable f = arg as IFormattable;
            if (f != null) return f.ToString(format, CultureInfo.CurrentCulture);
            return arg == null ? "" : arg.ToString();
        }

        /// <summary>value with digits significant digits.</summary>
        private static string mSignificant(double value, int digits)
        {
            // Zero, NaN, infinities and a count below 1 have no usable logarithm or precision, so
            // they print in the culture's default form.
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value) || digits < 1) return mPlain(value);
            int exponent = (int)Math.Floor(Math.Log10(Math.Abs(value)));
            double rounded = Math.Round(value / Math.Pow(10, exponent - digits + 1)) * Math.Pow(10, exponent - digits + 1);
            // Rounding can carry into the next decade: 999.96 with At4 rounds to 1000, the
            // exponent becomes 3, and the result is "1.000k" rather than "1000.0".
            exponent = (int)Math.Floor(Math.Log10(Math.Abs(rounded)));
            int exp3 = mExp3(exponent);
            return mCompose(rounded, exp3, Math.Max(0, digits - 1 - (exponent - exp3)));
        }

        /// <summary>value rounded to a multiple of 10^power.</summary>
        private static string mResolution(double value, int power)
        {
            if (double.IsNaN(value) || double.IsInfinity(value)) return mPlain(value);
            double step = Math.Pow(10, power);
            double rounded = Math.Round(value / step) * step;
            if (rounded == 0) return "0";
            int exp3 = mExp3((int)Math.Floor(Math.Log10(Math.Abs(rounded))));
            return mCompose(rounded, exp3, Math.Max(0, exp3 - power));
        }

        private static int mExp3(int exponent)
        {
            // Floors toward negative infinity, so exponent -4 gives -6 (micro), not -3.
            int exp3 = (int)Math.Floor(exponent / 3.0) * 3;
            // Clamps to -24..24 so the prefix index stays inside sPrefixes; values beyond that
            // range keep the end prefix with a larger or smaller mantissa.
            return Math.Max(-3 * PREFIX_OFFSET, Math.Min(3 * (sPrefixes.Length - 1 - PREFIX_OFFSET), exp3));
        }

        private static string mCompose(double value, int exp3, int decimals)
        {
            double mantissa = value / Math.Pow(10, exp3);
            return mantissa.ToString("F" + Math.Min(decimals, 15), CultureInfo.CurrentCulture) + sPrefixes[exp3 / 3 + PREFIX_OFFSET];
        }

        private static string mPlain(double value)
        {
            return value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
