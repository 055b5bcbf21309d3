/*
 * Holds a set of option IDs in three forms (options that are always required, groups of
 * alternatives, and a map from each option ID to a friendly name) and checks them against each
 * other. The two string properties read and write a flat text form of the list and the map, while
 * the list, the map and the validation state are marked XmlIgnore. Every setter and check writes
 * its problems into one shared InvalidReason buffer. Valid reads that buffer after running all its
 * checks, so setters that rejected input earlier also make the object invalid.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Agilent.Velmevio.AppFW.Remote;

namespace ZenriVio
{
    public class ScopeOptions
    {
        public string OptionFriendlyMap
        {
            get
            {
                string globalString = string.Empty;
                // StringDictionary enumerates in hash order, not insertion order, and stores keys
                // in lowercase, so the text returned can differ in order and case from the text
                // that was set.
                foreach (System.Collections.DictionaryEntry entry in mOptionFriendlyMapDict)
                {
                    globalString += entry.Key + "," + entry.Value + ";";
                }
                // Only the trailing separator is removed; for a map of a→x and b→y the result is
                // "a,x;b,y" in some order.
                globalString = globalString.TrimEnd(';');
                return globalString;
            }
            set
            {
                // Null or empty input is ignored and leaves the current map unchanged.
                if (string.IsNullOrEmpty(value) == true)
                {
                    return;
                }

                // deserialize from string to D
                char[] oneLevel = { ';' };
                // Parsed entries are merged into the existing map, overwriting matching keys;
                // nothing is cleared first.
                string[] oneEntry = value.Split(oneLevel);
                foreach (string item in oneEntry)
                {
                    char[] twoLevels = { ',' };
                    string[] parts = item.Split(twoLevels);
                    // A trailing semicolon yields an empty item with one part, so "a,x;" is
                    // reported as invalid after "a" has already been stored.
                    if (parts.Length == 2)
                    {
                        mOptionFriendlyMapDict[parts[0].Trim()] = parts[1].Trim();
                    }
                    else
                    {
                        InvalidReason = ERROR_MSG_INVALID_OFM_ENTRY + item + ".\nExpected format: op1,fn1;op2,fn2;...";
                        // Entries parsed before the malformed one stay in the map; later entries
                        // are never read.
                        break;
                    }
                }
            }
        }

        public string AlwaysRequired
        {
            get
            {
                // Built from the live list, so it reflects additions made directly through
                // AlwaysRequiredList too.
                string globalString = StringUtils.StringListToCSV(AlwaysRequiredList);
                return globalString;
            }
            set
            {
                if (string.IsNullOrEmpty(value)==true)
                {
                    return;
                }

                // Check for existence of the semi-colon, as this would indicate that a programmer
                // is trying to set this with an alternative format.
                if (value.Contains(";"))
                {
                    // The whole value is rejected and nothing is added to the list.
                    InvalidReason = ERROR_MSG_ALWAYS_CONTAINS_SEMICOLON;
                    return;
                }

                // deserialize from string to List
                string[] oneEntry = value.Split(',');
                foreach (string item in oneEntry)
                {
                    AlwaysRequiredList.Add(item.Trim());
                }
            }
        }

        public Alternative[] RequiredAlternatives
        {
            get
            {
                return mRequiredAlternatives;
            }
            set
            {
                // Null makes the check fail, so assigning null is ignored and the previous array
                // is kept; an array with an invalid entry is also ignored, with that entry's
                // reason recorded.
                bool success = mValidateAlternatives(value);
                if (success == true)
                {
                    mRequiredAlternatives = value;
                }
            }
        }

        public Alternative[] OptionalAlternatives
        {
            get
            {
                return mOptionalAlternatives;
            }
            set
            {
                bool success = mValidateAlternatives(value);
                if (success == true)
                {
                    mOptionalAlternatives = value;
                }
            }
        }

        #region Not-Serialized Properties
        [System.Xml.Serialization.XmlIgnore]
        public List<string> AlwaysRequiredList
        {
            get
            {
                return mAlwaysRequiredList;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public StringDictionary OptionFriendlyMapDict
        {
            get
            {
                return mOptionFriendlyMapDict;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool Valid
        {
            get
            {
                // If nothing is in the AlwaysRequired entry, then make sure
                // there is at least one required alternative
                if (mAlwaysRequiredList.Count == 0)
                {
                    // Example: with AlwaysRequired empty and RequiredAlternatives never set, the
                    // field is null and the no-required-option message is added.
                    if ((mRequiredAlternatives == null)||
                        (mRequiredAlternatives.Length == 0))
                    {
                        InvalidReason = ERROR_MSG_NO_REQUIRED_OPTION;
                    }
                }

                // Verify all alternatives
                mVerifyAlternatives(mRequiredAlternatives);
                mVerifyAlternatives(mOptionalAlternatives);

                // Verify unique alternative names
                mVerifyUniqueAlternativeNames();

                // make sure all options have a friendly name
                mVerifyEachAlwaysRequiredOptionHasFriendly(mAlwaysRequiredList);
                mVerifyEachAlternativeOptionHasFriendly(mRequiredAlternatives);
                mVerifyEachAlternativeOptionHasFriendly(mOptionalAlternatives);

                // Messages accumulate across calls and nothing in this class clears them, so once
                // any setter or check has recorded a problem, this stays false, and each call of
                // Valid appends its messages again.
                return string.IsNullOrEmpty(mInvalidReason);
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string InvalidReason
        {
            get
            {
                return mInvalidReason;
            }
            private set
            {
                // Each message is appended with a blank line after it rather than replacing
                // earlier ones.
                mInvalidReason += value + "\n\n";
            }
        }
        #endregion 


        #region Public Methods
        /// <summary>
        /// Returns the first alternative whose Name matches exactly; only the required set is
        /// searched.
        /// </summary>
        public Alternative GetRequiredAlternativeByName(string name)
        {
            if (mRequiredAlternatives != null)
            {
                foreach (Alternative item in mRequiredAlternatives)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
            }
            // Alternative doesn't exist in our list. Return empty Alternative.
            return new Alternative();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Names are compared across the required and optional sets together, so the same name in
        /// both sets counts as repeated.
        /// </summary>
        private void mVerifyUniqueAlternativeNames()
        {
            List<string> namesSoFar = new List<string>();
            List<Alternative> allAlternatives = new List<Alternative>();
            if (mRequiredAlternatives != null)
            {
                allAlternatives.AddRange(mRequiredAlternatives);
            }
            if (mOptionalAlternatives != null)
            {
                allAlternatives.AddRange(mOptionalAlternatives);
            }
            if (allAlternatives.Count == 0)
            {
                return;
            }

            string repeatedNames = string.Empty;
            foreach (Alternative item in allAlternatives)
            {
                if (namesSoFar.Contains(item.Name) == true)
                {
                    // A name is listed once for each extra occurrence: names A, B, A, A produce
                    // "A,A".
                    repeatedNames += item.Name + ",";
                }
                else
                {
                    namesSoFar.Add(item.Name);
                }
            }

            if (string.IsNullOrEmpty(repeatedNames) != true)
            {
                InvalidReason = ERROR_MSG_ALTERNATIVE_NAME_REPEATED + repeatedNames.TrimEnd(new char[] { ',' });
            }
        }
        private void mVerifyAlternatives(IEnumerable<Alternative> alternatives)
        {
            if (alternatives == null)
            {
                return;
            }
            foreach (Alternative item in alternatives)
            {
                if (item.Valid == false)
                {
                    // Unlike mValidateAlternatives, this keeps going and records the reason of
                    // every invalid alternative.
                    InvalidReason = item.InvalidReason;
                }
            }
        }
        
        private void mVerifyEachAlwaysRequiredOptionHasFriendly(List<string> alwaysRequiredList)
        {
            // the alwaysRequiredList is simple a list, so call the basic implementation
            mVerifyEachOptionHasFriendly(alwaysRequiredList);
        }
        /// <summary>
        /// Checks the options of each alternative separately, so a missing option shared by two
        /// alternatives is reported once for each.
        /// </summary>
        private void mVerifyEachAlternativeOptionHasFriendly(IEnumerable<Alternative> alternativeSet)
        {
            if (alternativeSet == null)
            {
                return;
            }

            foreach (Alternative alternative in alternativeSet)
            {
                mVerifyEachOptionHasFriendly(alternative.OptionsList);
            }
        }

        private void mVerifyEachOptionHasFriendly(IEnumerable<string> optionsList)
        {
            if (optionsList == null)
            {
                return;
            }

            string missingOptions = string.Empty;
            foreach (string opt in optionsList)
            {
                // StringDictionary lookups ignore case, so an option "OPT1" matches a map key set
                // as "opt1".
                if (mOptionFriendlyMapDict.ContainsKey(opt) == false)
                {
                    missingOptions += opt + ",";
                }
            }
            if (string.IsNullOrEmpty(missingOptions) == false)
            {
                InvalidReason = ERROR_MSG_OPTIONS_MISSING_FRIENDLY + missingOptions.TrimEnd(new char[] { ',' });
            }
        }


        /// <summary>
        /// Used by the alternative setters: returns false on null or at the first invalid
        /// alternative, recording only that alternative's reason.
        /// </summary>
        private bool mValidateAlternatives(IEnumerable<Alternative> alternativeSet)
        {
            if (alternativeSet == null)
            {
                return false;
            }

            foreach (Alternative alt in alternativeSet)
            {
                if (alt.Valid == false)
                {
                    InvalidReason = alt.InvalidReason;
                    return false;
                }
            }
            return true;
        }
        #endregion 

        #region Data Members
        private readonly List<string> mAlwaysRequiredList = new List<string>();
        private readonly StringDictionary mOptionFriendlyMapDict = new StringDictionary();
        /// <summary>
        /// Starts as null; the first appended message begins from the null value, so it holds just
        /// that message followed by two newlines.
        /// </summary>
        private string mInvalidReason;
        private Alternative[] mOptionalAlternatives;
        private Alternative[] mRequiredAlternatives;

        #endregion

        #region Static/Constant Members
        public static readonly string ERROR_MSG_INVALID_OFM_ENTRY = "Invalid OptionFriendlyMap entry: ";
        public static readonly string ERROR_MSG_ALWAYS_CONTAINS_SEMICOLON = "Property AlwaysRequired cannot contain a semi-colon.\nExpected format: comma-separated list of option IDs";
        /// <summary>
        /// Added by Valid when both the AlwaysRequired list and the required alternatives are
        /// empty.
        /// </summary>
        public static readonly string ERROR_MSG_NO_REQUIRED_OPTION = "You must specify at least one AlwaysRequired option or RequiredAlternatives alternative.";
        public static readonly string ERROR_MSG_ALTERNATIVE_NAME_REPEATED = "The following alternative names are used more than once: ";
        public static readonly string ERROR_MSG_OPTIONS_MISSING_FRIENDLY = "The following options are missing an entry in the OptionFriendlyMap: ";
        #endregion 

     }
}
