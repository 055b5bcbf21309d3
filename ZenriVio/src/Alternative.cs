/*
 * Holds a named group of option IDs that XML serialization reads and writes as one comma-separated
 * Options string, while code uses OptionsList. Each setter or Valid check that finds a problem
 * appends its message to InvalidReason, and Valid reports false once any message has been
 * recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Agilent.Velmevio.AppFW.Remote;

namespace ZenriVio
{
    public class Alternative
    {
        public static readonly string ERROR_MSG_ALTERNATIVE_NO_OPTIONS = "Alternatives has no options: ";
        public static readonly string ERROR_MSG_ALTERNATIVE_OPTION_CONTAINS_SEMICOLON = "Alternative contains a semicolon in its Options: ";

        #region Construction
        /// <summary>
        /// Default, parameterless Constructor
        /// </summary>
        public Alternative()
        {
        }

        #endregion

        #region Errors
        public static string ERROR_MSG_ALTERNATIVE_NO_NAME = "Alternative has no name.";
        private string mInvalidReason;
        #endregion //Errors

        #region Alternative
        private string mName;
        public string Name
        {
            get { return mName; }
            set { mName = value.Trim(); }
        }

        private List<string> mOptionsList = new List<string>();
        /// <summary>
        /// Comma-separated list of OptionIds
        /// </summary>
        public string Options
        {
            get
            {
                // The list is joined back into one string, so the XML form mirrors OptionsList.
                string csv = StringUtils.StringListToCSV(OptionsList);
                return csv;
            }
            set
            {
                // Each assignment appends to the existing list and never clears it. A null or
                // empty value adds nothing.
                if (string.IsNullOrEmpty(value)) return;
                if (value.Contains(";"))
                {
                    // A value containing a semicolon is rejected whole, so no options from it are
                    // added.
                    InvalidReason = Alternative.ERROR_MSG_ALTERNATIVE_OPTION_CONTAINS_SEMICOLON + this.Name + "Expected format: comma-separated list of option IDs";
                    return;
                }
                // For example, " a, b" gives "a" and "b". An empty piece such as the middle of
                // "a,,b" is kept as an empty entry.
                string[] optionsArray = value.Split(',');
                foreach (string option in optionsArray)
                {
                    OptionsList.Add(option.Trim());
                }
            }
        }
        [XmlIgnore]
        public List<string> OptionsList { get { return mOptionsList; } }

        [XmlIgnore]
        public bool Valid
        {
            get
            {
                // Both checks can fire, and each read of Valid appends its messages again.
                if (string.IsNullOrEmpty(Name)) InvalidReason = Alternative.ERROR_MSG_ALTERNATIVE_NO_NAME;
                if (OptionsList.Count == 0) InvalidReason = Alternative.ERROR_MSG_ALTERNATIVE_NO_OPTIONS + this.Name;
                return string.IsNullOrEmpty(InvalidReason);
            }
        }

        [XmlIgnore]
        public string InvalidReason
        {
            get { return mInvalidReason; }
            // Reasons are concatenated with a blank line after each, never replaced.
            private set { mInvalidReason = mInvalidReason + value + "\n\n"; }
        }

        public Alternative Copy()
        {
            Alternative copy = new Alternative();
            // The copy takes the name and a separate options list, but not the recorded invalid
            // reasons.
            copy.mName = this.Name;
            copy.mOptionsList = new List<string>();
            foreach (string option in this.OptionsList)
            {
                copy.mOptionsList.Add(option);
            }
            return copy;
        }
        #endregion //Alternative
    }
}
