/*
 * Grades a project's report.dat against the current data format, and rewrites older reports one
 * step at a time until they reach the format the compliance reporter expects. The static
 * GetDataCharacteristicsFromFile methods read the format from the DataFormat element. When that
 * element is absent they look it up by application name, then combine the format with trial counts
 * into three Characteristic grades. An instance built around a ComplianceReporter runs
 * BringDataFormatUpToDate, which loops over the steps. On each pass it edits the in-memory
 * document, copies it through a generated identity stylesheet to a temporary file, swaps that file
 * in and reads the format again.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;

using AgtAppUtilClass;
using TestStepLib.Objects;

namespace TestStepLib.Transforms
{
    public class DataFormatConverter
    {
        /// <summary>
        /// Grades one aspect of a report; Overall and CombineCharacteristics rank these values in
        /// different orders, so how severe a value counts depends on which of the two is used.
        /// </summary>
        public enum Characteristic
        {
            Unknown,
            Invalid,
            Stale,
            CurrentFormat,
            Compatible,
        }

        /// <summary>
        /// Holds the three grades produced by GetDataCharacteristicsFromFile; they are set only in
        /// the constructor and are read-only afterwards.
        /// </summary>
        public class Characteristics
        {
            private Characteristic mDataFormat;
            private Characteristic mTrialDetails;
            private Characteristic mTrialsWithFiles;

            public Characteristic DataFormat { get { return mDataFormat; } }
            public Characteristic TrialDetails { get { return mTrialDetails; } }
            public Characteristic TrialsWithFiles { get { return mTrialsWithFiles; } }
            /// <summary>
            /// Precedence order is: all CurrentFormat, then any Invalid, then any Compatible (a
            /// newer format), then any Stale. A mix of CurrentFormat and Unknown comes out as
            /// Unknown.
            /// </summary>
            public Characteristic Overall
            {
                get
                {
                    if (mDataFormat == Characteristic.CurrentFormat
                        && mTrialDetails == Characteristic.CurrentFormat
                        && mTrialsWithFiles == Characteristic.CurrentFormat)
                    {
                        return Characteristic.CurrentFormat;
                    }

                    if (mDataFormat == Characteristic.Invalid
                        || mTrialDetails == Characteristic.Invalid
                        || mTrialsWithFiles == Characteristic.Invalid)
                    {
                        return Characteristic.Invalid;
                    }

                    // Only the DataFormat grade can yield Compatible here; for example,
                    // TrialDetails Compatible with both others CurrentFormat passes every check
                    // and ends as Unknown.
                    if (mDataFormat == Characteristic.Compatible)
                    {
                        return Characteristic.Compatible;
                    }

                    if (mDataFormat == Characteristic.Stale
                        || mTrialDetails == Characteristic.Stale
                        || mTrialsWithFiles == Characteristic.Stale)
                    {
                        return Characteristic.Stale;
                    }

                    return Characteristic.Unknown;
                }
            }

            /// <summary>
            /// The second argument is stored as the TrialDetails grade.
            /// </summary>
            public Characteristics(Characteristic data, Characteristic trialCount, Characteristic trialsWithFiles)
            {
                mDataFormat = data;
                mTrialDetails = trialCount;
                mTrialsWithFiles = trialsWithFiles;
            }
        }
        

        /// <summary>
        /// The XmlEnum attributes make each value serialize as its number text, for example "3" for
        /// LegacyVersionMultiTrials; mGetDataFormat reads that same text back with Enum.Parse, and
        /// BringDataFormatUpToDate steps through the values by adding one.
        /// </summary>
        public enum eDataFormat
        {
            // NOTE: Do _NOT_ change any of these Enum values.  Any change will require
            //       the addition of more transforms in the transform directory
            [XmlEnum("-1")] LegacyVersionDDR2CC = -1,
            [XmlEnum("0")] LegacyVersionNoTrials = 0,
            [XmlEnum("1")] LegacyVersionExplicitTrials = 1,
            [XmlEnum("2")] LegacyVersionEngineeringUnits = 2,
            [XmlEnum("3")] LegacyVersionMultiTrials = 3,
        }

        
        
        /// <summary>
        /// Both names are looked up with GetElementsByTagName anywhere in the document, and only
        /// the first match is used.
        /// </summary>
        private const string XML_ELEMENT_COMPLIANCE_REPORTER = "ComplianceReporter";
        private const string XML_ELEMENT_DATA_FORMAT = "DataFormat";

        // NOTE: The following application names MUST match the Process's Application Name (a.k.a. AppId).
        private const string LEGACY_APPNAME_PCIE = "PCI-Express Test Application";
        private const string LEGACY_APPNAME_DVI = "DVI Test";
        private const string LEGACY_APPNAME_ETHERNET_V1_0 = "Ethernet Compliance Test";
        private const string LEGACY_APPNAME_ETHERNET = "Ethernet Test Application";
        private const string LEGACY_APPNAME_USB = "USB Test";
        private const string LEGACY_APPNAME_DDR2CC = "DDR2 Clock Test Application";
        private const string LEGACY_APPNAME_FBDIMM = "FB-DIMM Test Application";
        private const string LEGACY_APPNAME_SATAII = "Serial ATA Test";
        private const string LEGACY_APPNAME_SAS = "SAS Test";
        private const string LEGACY_APPNAME_FC = "Fibre Channel Test Application";
        private const string LEGACY_APPNAME_HDMI = "HDMI Test";
        
        /// <summary>
        /// Consulted only when a report has no DataFormat element; the key must equal the
        /// application name exactly, because the Hashtable compares string keys case-sensitively
        /// and returns null for an absent key.
        /// </summary>
        private static System.Collections.Hashtable sLegacyAppDataFormatMap;
        private ComplianceReporter mComplianceReporter;

        static DataFormatConverter()
        {
            sLegacyAppDataFormatMap = new System.Collections.Hashtable();

            sLegacyAppDataFormatMap[LEGACY_APPNAME_PCIE] = eDataFormat.LegacyVersionNoTrials;
            sLegacyAppDataFormatMap[LEGACY_APPNAME_DVI] = eDataFormat.LegacyVersionNoTrials;
            sLegacyAppDataFormatMap[LEGACY_APPNAME_ETHERNET_V1_0] = eDataFormat.LegacyVersionExplicitTrials;
            sLegacyAppDataFormatMap[LEGACY_APPNAME_ETHERNET] = eDataFormat.LegacyVersionExplicitTrials;
            sLegacyAppDataFormatMap[LEGACY_APPNAME_USB] = eDataFormat.LegacyVersionExplicitTrials;
            sLegacyAppDataFormatMap[LEGACY_APPNAME_DDR2CC] = eDataFormat.LegacyVersionDDR2CC;
            sLegacyAppDataFormatMap[LEGACY_APPNAME_FBDIMM] = eDataFormat.LegacyVersionEngineeringUnits;
            sLegacyAppDataFormatMap[LEGACY_APPNAME_SATAII] = eDataFormat.LegacyVersionEngineeringUnits;
            sLegacyAppDataFormatMap[LEGACY_APPNAME_SAS] = eDataFormat.LegacyVersionEngineeringUnits;
            sLegacyAppDataFormatMap[LEGACY_APPNAME_FC] = eDataFormat.LegacyVersionEngineeringUnits;
            sLegacyAppDataFormatMap[LEGACY_APPNAME_HDMI] = eDataFormat.LegacyVersionEngineeringUnits;
        }
        /// <summary>
        /// Loads report.dat from the project folder and returns three separate grades: the format
        /// itself, the trial-count detail and the files stored per trial. It throws if the file
        /// cannot be loaded, if a report without a DataFormat element has an unmapped application
        /// name, or if the format is below the lowest known value.
        /// </summary>
        public static Characteristics GetDataCharacteristicsFromFile(string applicationName, string path)
        {
            string reportfile = System.IO.Path.Combine(path, "report.dat");
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, references to external DTDs or entities are not fetched while
            // loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.PreserveWhitespace = true;
            xmlDoc.Load(reportfile);

            eDataFormat dataFormat = mGetDataFormat(applicationName, xmlDoc);

            #region Data Format
            Characteristic charFormat;
            switch (dataFormat)
            {
                case eDataFormat.LegacyVersionDDR2CC:
                    charFormat = DataFormatConverter.Characteristic.Invalid;
                    break;
                case eDataFormat.LegacyVersionNoTrials:
                    charFormat = DataFormatConverter.Characteristic.Stale;
                    break;
                case eDataFormat.LegacyVersionExplicitTrials:
                    charFormat = DataFormatConverter.Characteristic.Stale;
                    break;
                case eDataFormat.LegacyVersionEngineeringUnits:
                    charFormat = DataFormatConverter.Characteristic.Stale;
                    break;
                case eDataFormat.LegacyVersionMultiTrials:
                    charFormat = DataFormatConverter.Characteristic.CurrentFormat;
                    break;
                // Enum.Parse accepts number text that names no member, so a DataFormat of "4"
                // arrives here as value 4 and is graded Compatible, while "-2" reaches the throw.
                default:
                    // A format above the latest one known here was written by a newer version.
                    charFormat = dataFormat > eDataFormat.LegacyVersionMultiTrials
                        ? Characteristic.Compatible
                        : throw new NotSupportedException("Specified project contains unknown data format.");
                    break;
            }
            #endregion Data Format

            #region Trials With Files
            Characteristic charTrialWithFiles = Characteristic.CurrentFormat;
            // Checked for every format, not only for CurrentFormat, because it counts files on disk rather
            // than report contents.
            if (AteFileManager.Instance.MaxNumTrialsInFile(path) > ComplianceReporter.MaxTrialsToStoreFiles)
            {
                charTrialWithFiles = Characteristic.Stale;
            }
            #endregion Trials With Files

            #region Trial Details
            Characteristic charTrialDetails = Characteristic.Unknown;
            // Trial counts are read only from files already in MultiTrials format. Otherwise this
            // stays Unknown, which does not affect Overall unless the other two are CurrentFormat.
            if (charFormat == Characteristic.CurrentFormat)
            {
                // The report's largest trial count is compared inclusively: a count equal to
                // NUM_EXTREME_TRIALS_TO_STORE is still CurrentFormat, and one more makes it Stale.
                int numTrials = Objects.XmlTransformToMultiTrials.MaxNumTrialsInReport(xmlDoc);
                bool isOK = numTrials <= ComplianceReporter.NUM_EXTREME_TRIALS_TO_STORE;
                charTrialDetails = isOK ? Characteristic.CurrentFormat : Characteristic.Stale;
            }
            #endregion Trial Details

            return new Characteristics(charFormat, charTrialDetails, charTrialWithFiles);
        }

        /// <summary>
        /// The overall characteristic of a project's report.dat, with a message that tells what
        /// a conversion would change.
        /// </summary>
        public static Characteristic GetDataCharacteristicsFromFile(string applicationName, string path, ref string message)
        {
            // Each Stale grade adds one tab-indented line to the message; Invalid, Compatible and
            // Unknown grades add none, so the message can be empty even when the returned value is
            // not CurrentFormat.
            Characteristics c = GetDataCharacteristicsFromFile(applicationName, path);
            List<string> changes = new List<string>();
            if (c.DataFormat == Characteristic.Stale)
                changes.Add("\t- results are upgraded to the current data format");
            if (c.TrialDetails == Characteristic.Stale)
                changes.Add(string.Format("\t- details are kept for the {0} extreme trials only", ComplianceReporter.NumExtremeTrialsToStore));
            if (c.TrialsWithFiles == Characteristic.Stale)
                changes.Add(string.Format("\t- files are kept for the {0} extreme trials only", ComplianceReporter.MaxTrialsToStoreFiles));
            // For example, a Stale format and Stale trial files give two lines joined by a
            // newline; when nothing is Stale the message becomes an empty string, replacing
            // whatever the caller passed in.
            message = string.Join("\n", changes.ToArray());
            return c.Overall;
        }

        /// <summary>
        /// The worse of two characteristics: Invalid, then Compatible, then Unknown, then Stale,
        /// then CurrentFormat.
        /// </summary>
        public static Characteristic CombineCharacteristics(Characteristic first, Characteristic second)
        {
            // Checked worst first, so the first member present in either argument wins: Stale with
            // Unknown gives Unknown and Compatible with Invalid gives Invalid, while two
            // CurrentFormat arguments fall through to the end.
            Characteristic[] order = { Characteristic.Invalid, Characteristic.Compatible, Characteristic.Unknown, Characteristic.Stale };
            foreach (Characteristic c in order)
            {
                if (first == c || second == c)
                    return c;
            }
            return Characteristic.CurrentFormat;
        }

        /// <summary>
        /// The reporter kept here sets the format at which BringDataFormatUpToDate stops.
        /// </summary>
        internal DataFormatConverter(ComplianceReporter complianceReporter)
        {
            mComplianceReporter = complianceReporter;
            
        }
        /// <summary>
        /// Upgrades the report file in place, one format number per pass, until its DataFormat is
        /// at least the reporter's DataFormat; a report already at or above that format is left
        /// untouched. For example, a report at LegacyVersionNoTrials with a target of
        /// LegacyVersionMultiTrials takes three passes, through ExplicitTrials and
        /// EngineeringUnits, and the file is rewritten after each pass.
        /// </summary>
        internal void BringDataFormatUpToDate(string applicationName, string reportfile)
        {
	        XmlDocument doc = new XmlDocument();
	        doc.XmlResolver = null;
			// Whitespace is dropped on load because each pass writes the document back out with
			// indented formatting.
			doc.PreserveWhitespace = false;
	        doc.Load(reportfile);

            eDataFormat currentFormat = mGetDataFormat(applicationName, doc);

            // Continue to transform until the current format reaches the application's latest format.
            while (currentFormat < mComplianceReporter.DataFormat)
            {
                // LegacyVersionDDR2CC is the only value that jumps ahead instead of adding one,
                // but mDoManualPreTransform throws for it, so such a report stops with
                // NotSupportedException before any file is written.
                eDataFormat newFormat = (currentFormat == eDataFormat.LegacyVersionDDR2CC)
                                            ? eDataFormat.LegacyVersionEngineeringUnits
                                            : currentFormat + 1;

                XmlTextWriter writer = null; 
                // Output goes to a sibling temporary file, so the original report stays intact
                // until the transformed copy is complete.
                string tempFile = reportfile + ".tmp";
                try
                {
                    // The DataFormat element is set first and the structural pre-transform runs
                    // second; both change only the in-memory document, which the identity
                    // transform then writes out.
                    mChangeDataFormatElement(ref doc, newFormat);
                    mDoManualPreTransform(doc, currentFormat, newFormat);
                    
                    // Must create an identity transform to accomplish XML Changes not possible with Native Transforms

                    string identityFile = Path.Combine(Settings.GetInstance().DataFormatTransformDir,"identity.xsl");
                    // The identity stylesheet is regenerated in the transform directory on every
                    // pass and deleted after a successful transform.
                    CreateIdentityTransformFile(identityFile);

                    XslCompiledTransform xslt = new XslCompiledTransform();
                    xslt.Load(identityFile);
                    XmlElement root = doc.DocumentElement;
                    XPathNavigator navigator = root.CreateNavigator();
                    // The temporary file is written as UTF-16 with indentation.
                    writer = new XmlTextWriter(tempFile, System.Text.Encoding.Unicode);
                    writer.Formatting = Formatting.Indented;
                    xslt.Transform(navigator, writer);

                    File.Delete(identityFile);
                }
                finally
                {
                    if (writer != null)
                    {
                        writer.Close();
                    }
                }

                // Reached only when the try block finished without an exception, so a failed pass
                // leaves the original file in place. The reload then takes the new format from the
                // file itself rather than from newFormat.
                File.Delete(reportfile);
                File.Move(tempFile, reportfile);
                doc.Load(reportfile);
                currentFormat = mGetDataFormat(applicationName, doc);
            }
        }

        /// <summary>
        /// Writes an XSLT whose template matches every attribute and node, copies it and recurses
        /// into its attributes and children, so applying it reproduces the input tree.
        /// </summary>
        static private void CreateIdentityTransformFile(string transformFile)
        {
            List<string> contents = new List<string>();
            contents.Add("<xsl:stylesheet xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" version=\"2.0\">");
            contents.Add("<xsl:template match=\"@*|node()\">");
            contents.Add("<xsl:copy>");
            contents.Add("<xsl:apply-templates select=\"@*|node()\"/>");
            contents.Add("</xsl:copy>");
            contents.Add("</xsl:template>");
            contents.Add("<xsl:copy>");
            contents.Add("</xsl:copy>");
            contents.Add("</xsl:stylesheet>");

            // A StreamWriter created from a path replaces any existing file of that name.
            StreamWriter identityFileWriter = new StreamWriter(transformFile);
            foreach (string line in contents)
            {
                identityFileWriter.WriteLine(line);
            }
            identityFileWriter.Close();
        }

        /// <summary>
        /// Returns the format from the text of the first DataFormat element; a report without one
        /// is mapped from the application name.
        /// </summary>
        static private eDataFormat mGetDataFormat(string applicationName, XmlDocument xmlDoc)
        {
            XmlNode dataFormatNode = xmlDoc.GetElementsByTagName(XML_ELEMENT_DATA_FORMAT).Item(0);
            if (null == dataFormatNode)
            {
                try
                {
                    // A missing key returns null from the Hashtable, and unboxing null to the enum
                    // throws NullReferenceException, which is reported to the user and rethrown.
                    return (eDataFormat)sLegacyAppDataFormatMap[applicationName];
                }
                catch (NullReferenceException)
                {
                    UserMsg.Tell("Legacy project import not supported.", UserMsg.EMsgType.Informational);
                    throw;
                }
            }
            else
            {
                // Enum.Parse accepts member names or number text; any other text throws
                // ArgumentException, which is not caught here.
                return (eDataFormat)Enum.Parse(typeof(eDataFormat), dataFormatNode.InnerText);
            }
        }
        /// <summary>
        /// Sets the first DataFormat element's text. When none exists, it creates the element with
        /// no namespace as the first child of the first ComplianceReporter element, so a
        /// ComplianceReporter element must be present in that case.
        /// </summary>
        private void mChangeDataFormatElement(ref XmlDocument xmlDoc, eDataFormat newFormat)
        {
            XmlElement df = (XmlElement)xmlDoc.GetElementsByTagName(XML_ELEMENT_DATA_FORMAT).Item(0);
            if (null == df)
            {
                df = xmlDoc.CreateElement("", XML_ELEMENT_DATA_FORMAT, "");
                XmlText valueNode = xmlDoc.CreateTextNode(Utils.EnumToString(newFormat));
                df.AppendChild(valueNode);

                XmlElement docRoot = (XmlElement)xmlDoc.GetElementsByTagName(XML_ELEMENT_COMPLIANCE_REPORTER).Item(0);
                docRoot.InsertBefore(df, docRoot.FirstChild);
            }
            else
            {
                df.InnerText = Utils.EnumToString(newFormat);
            }
        }
        /// <summary>
        /// Applies the in-memory structural change for one format step; only the three adjacent
        /// steps from NoTrials up to MultiTrials have a change here, and any other pair leaves the
        /// document as it is.
        /// </summary>
        private void mDoManualPreTransform(XmlDocument xmlDoc, eDataFormat fromVersion, eDataFormat toVersion)
        {
            if (fromVersion == eDataFormat.LegacyVersionDDR2CC)
            {
                throw new NotSupportedException("Cannot convert a DDR2CC project.");
            }


            if (fromVersion == eDataFormat.LegacyVersionNoTrials && toVersion == eDataFormat.LegacyVersionExplicitTrials)
            {
                // NOTE: No transform exists for this one, so we do the pre-transform, which does not need any additional transform
                XmlTransformNoTrialsToExplicitTrials.TransformDocument(xmlDoc);
            }
            else if (fromVersion == eDataFormat.LegacyVersionExplicitTrials && toVersion == eDataFormat.LegacyVersionEngineeringUnits)
            {
                // NOTE: No transform exists for this one, so we do the pre-transform, which then does not need any additional transform              
                XmlTransformToEngineering.TransformEngineeringDocument(xmlDoc);
            }
            else if (fromVersion == eDataFormat.LegacyVersionEngineeringUnits && toVersion == eDataFormat.LegacyVersionMultiTrials)
            {
                XmlTransformToMultiTrials.TransformDocument(xmlDoc);            
            }
        }
    }
}
