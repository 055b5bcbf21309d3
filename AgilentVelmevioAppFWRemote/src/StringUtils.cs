using System;
using System.Collections.Generic;
using System.Globalization;

namespace Agilent.Velmevio.AppFW.Remote
{
    /// <summary>
    /// Text helpers shared by the remote interface and the application.
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Each line break (\r\n, \n or \r) becomes one space, so a reply stays on one line.
        /// </summary>
        public static string ReplaceLineBreaksWithSpaces(string text)
        {
            if (text == null) return null;
            return text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
        }

        /// <summary>
        /// Removes every trailing occurrence of suffix from text.
        /// </summary>
        public static string TrimEnd(string text, string suffix)
        {
            if (text == null || string.IsNullOrEmpty(suffix)) return text;
            while (text.EndsWith(suffix, StringComparison.Ordinal))
            {
                text = text.Substring(0, text.Length - suffix.Length);
            }
            return text;
        }

        /// <summary>
        /// The items joined with commas.
        /// </summary>
        public static string StringListToCSV(List<string> list)
        {
            return string.Join(",", list.ToArray());
        }

        /// <summary>
        /// The names of an enum's values, in declaration order.
        /// </summary>
        public static List<string> EnumToStrings(Type enumType)
        {
            return new List<string>(Enum.GetNames(enumType));
        }

        /// <summary>
        /// Compares two texts as numbers: true when both are numbers of equal value ("1" and
        /// "1.0"), false when both are numbers of different value, null when either is not a number.
        /// </summary>
        public static bool? CompareNumerically(string a, string b)
        {
            double x, y;
            if (!double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                || !double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                return null;
            }
            return x == y;
        }
    }
}
