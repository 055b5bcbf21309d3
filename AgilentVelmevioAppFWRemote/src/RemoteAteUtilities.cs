using System;
using System.Globalization;
using Microsoft.Win32;

namespace Agilent.Velmevio.AppFW.Remote
{
    /// <summary>
    /// Helpers of the remote interface host: the user-defined port and the conversion of ARSL
    /// text parameters to the types of the called members.
    /// </summary>
    public static class RemoteAteUtilities
    {
        private const string APPS_KEY = "SOFTWARE\\Agilent\\Infinium\\Apps";
        private const string PORT_VALUE = "RemoteInterfacePort";

        /// <summary>
        /// The port the user set for the remote interface (value RemoteInterfacePort under
        /// SOFTWARE\Agilent\Infinium\Apps of the given hive), or an empty string when none is set.
        /// </summary>
        public static string GetUserPort(RegistryKey hive)
        {
            using (RegistryKey appsKey = hive.OpenSubKey(APPS_KEY))
            {
                object value = appsKey == null ? null : appsKey.GetValue(PORT_VALUE);
                return value == null ? string.Empty : value.ToString().Trim();
            }
        }

        /// <summary>
        /// True when the text is a whole number from 1 to 65535.
        /// </summary>
        public static bool ValidatePortNumber(string portText)
        {
            int port;
            return int.TryParse(portText, NumberStyles.None, CultureInfo.InvariantCulture, out port) && port >= 1 && port <= 65535;
        }

        /// <summary>
        /// Converts an ARSL text parameter to the given type: string, bool, the numeric types,
        /// enums (by name, ignoring case, or by number), and one-dimensional arrays of these
        /// written as comma-separated items. A parameter already of the type is returned as it is.
        /// Any other type throws ArgumentException.
        /// </summary>
        public static object ConvertParameter(object parameter, Type type)
        {
            if (parameter == null || type.IsInstanceOfType(parameter)) return parameter;
            string text = parameter.ToString().Trim();

            if (type.IsArray && type.GetArrayRank() == 1 && type.GetElementType() != typeof(object))
            {
                Type elementType = type.GetElementType();
                string[] items = text.Length == 0 ? new string[0] : text.Split(',');
                Array array = Array.CreateInstance(elementType, items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(ConvertParameter(items[i].Trim(), elementType), i);
                }
                return array;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(bool))
            {
                return bool.Parse(text);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            throw new ArgumentException("Parameters of type " + type + " are not supported.");
        }
    }
}
