/*
 * Loads an XML list of preference groups from the configuration directory and turns each entry's
 * class name into a live control object. Setting an entry's class name, as XML reading does, looks
 * that name up among the known custom control types and creates an instance. The loading
 * constructor then hands each created control the harness's evaluator, user configs, test list and
 * compliance reporter.
 */
using System;
using System.Xml.Serialization;
using AgtAppUtilClass;
using TestStepLib;

namespace ZenriVio
{
    public class CustomPrefs
    {
        [XmlArray("Preferences")]
        public CustomPreference[] Preferences;

        public CustomPrefs()
        {
        }

        /// <summary>
        /// Reads the file from the ConfigDir in Settings; when that read yields null, Preferences
        /// stays null and no control is set up.
        /// </summary>
        public CustomPrefs(string filename, TestHarness TH)
        {
            CustomPrefs t = (CustomPrefs)Utils.GetObjectFromFile(typeof(CustomPrefs), Settings.GetInstance().ConfigDir, filename);
            if (t != null)
            {
                this.Preferences = t.Preferences;
            }
            if (this.Preferences != null)
            {
                foreach (CustomPreference p in Preferences)
                {
                        // Entries whose class name matched no known type have a null control and
                        // are skipped here.
                        if (p != null)
                        {
                            if (p.CustomControl != null)
                            {                            
                                p.CustomControl.SetObjects(TH.Evaluator, TH.UserConfigs, TH.TestList, TH.ComplianceReporter);
                            }
                    }
                }
            }
        }

        public static void WriteExampleFile(string Filename)
        {
        }

        public class CustomPreference
        {
            public string GroupName;
            private string mCustomControlClass;
            private CustomAppControl mCustomControl;

            public CustomPreference()
            {
            }

            public string CustomControlClass
            {
                // Each assignment, including the one made when the XmlSerializer reads the
                // element, runs the lookup again and replaces the control with a new instance.
                set
                {
                    mCustomControlClass = value;
                    mGetCustomControl();
                }
                get
                {
                    return mCustomControlClass;
                }
            }

            /// <summary>
            /// Not written to or read from the XML; it is rebuilt from CustomControlClass.
            /// </summary>
            [XmlIgnore]
            public CustomAppControl CustomControl
            {
                get
                {
                    return mCustomControl;
                }
            }

            private void mGetCustomControl()
            {
                Type t = null;
                foreach (Type type in CustomTypes.CustomControls)
                {
                    // Compares only the simple type name, so the first type in
                    // CustomTypes.CustomControls with that name is used, whatever its namespace.
                    if (type.Name == mCustomControlClass)
                    {
                        t = type;
                        break;
                    }
                }
                if (t != null)
                {
                    // Activator.CreateInstance needs a public parameterless constructor on the
                    // found type.
                    mCustomControl = (CustomAppControl)Activator.CreateInstance(t);
                }
                else
                {
                    UserMsg.Tell("Error Finding Custom Class (" + mCustomControlClass + ")", UserMsg.EMsgType.Critical);
                }
            }
        }
    }
}
