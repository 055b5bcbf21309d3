using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;

using AgtAppUtilClass;
using TestStepLib.Objects;

namespace TestStepLib
{
    public class DataFormatConverter
    {
        public enum Characteristic
        {
            Unknown,
            Unusable,
            NeedsConversion,
            OK,
        }

        public class Characteristics
        {
            private Characteristic mDataFormat;
            private Characteristic mTrialDetails;
            private Characteristic mTrialsWithFiles;

            public Characteristic DataFormat { get { return mDataFormat; } }
            public Characteristic TrialDetails { get { return mTrialDetails; } }
            public Characteristic TrialsWithFiles { get { return mTrialsWithFiles; } }
            /// <summary>
            /// Precedence order is: all OK, then any Unusable, then any NeedsConversion. A mix of
            /// OK and Unknown comes out as Unknown.
            /// </summary>
            public Characteristic Overall
            {
                get
                {
                    if (mDataFormat == Characteristic.OK
                        && mTrialDetails == Characteristic.OK
                        && mTrialsWithFiles == Characteristic.OK)
                    {
                        return Characteristic.OK;
                    }

                    if (mDataFormat == Characteristic.Unusable
                        || mTrialDetails == Characteristic.Unusable
                        || mTrialsWithFiles == Characteristic.Unusable)
                    {
                        return Characteristic.Unusable;
                    }

                    if (mDataFormat == Characteristic.NeedsConversion
                        || mTrialDetails == Characteristic.NeedsConversion
                        || mTrialsWithFiles == Characteristic.NeedsConversion)
                    {
                        return Characteristic.NeedsConversion;
                    }

                    return Characteristic.Unknown;
                }
            }

            public Characteristics(Characteristic data, Characteristic trialCount, Characteristic trialsWithFiles)
            {
                mDataFormat = data;
                mTrialDetails = trialCount;
                mTrialsWithFiles = trialsWithFiles;
            }
        }
        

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
        
        private static System.Collections.Hashtable sLegacyAppDataFormatMap;
        private ComplianceReporter mComplianceReporter;

        /// <summary>
        /// Used only for files without a DataFormat element. The application name must match one of
        /// these keys exactly.
        /// </summary>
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
        public static Characteristics GetDataCharacteristicsFromFile(string applicationName, string path)
        {
            string reportfile = System.IO.Path.Combine(path, "report.dat");
            XmlDocument xmlDoc = new XmlDocument();
            // A null XmlResolver stops the document from fetching external entities or DTDs while
            // it loads.
            xmlDoc.XmlResolver = null;
            xmlDoc.PreserveWhitespace = true;
            xmlDoc.Load(reportfile);

            eDataFormat dataFormat = mGetDataFormat(applicationName, xmlDoc);

            #region Data Format
            Characteristic charFormat;
            switch (dataFormat)
            {
                case eDataFormat.LegacyVersionDDR2CC:
                    charFormat = DataFormatConverter.Characteristic.Unusable;
                    break;
                case eDataFormat.LegacyVersionNoTrials:
                    charFormat = DataFormatConverter.Characteristic.NeedsConversion;
                    break;
                case eDataFormat.LegacyVersionExplicitTrials:
                    charFormat = DataFormatConverter.Characteristic.NeedsConversion;
                    break;
                case eDataFormat.LegacyVersionEngineeringUnits:
                    charFormat = DataFormatConverter.Characteristic.NeedsConversion;
                    break;
                case eDataFormat.LegacyVersionMultiTrials:
                    charFormat = DataFormatConverter.Characteristic.OK;
                    break;
                default:
                    throw new NotSupportedException("Specified project contains unknown data format.");
            }
            #endregion Data Format

            #region Trials With Files
            Characteristic charTrialWithFiles = Characteristic.OK;
            // Checked for every format, not only for OK, because it counts files on disk rather
            // than report contents.
            if (AteFileManager.Instance.MaxNumTrialsInFile(path) > ComplianceReporter.MaxTrialsToStoreFiles)
            {
                charTrialWithFiles = Characteristic.NeedsConversion;
            }
            #endregion Trials With Files

            #region Trial Details
            Characteristic charTrialDetails = Characteristic.Unknown;
            // Trial counts are read only from files already in MultiTrials format. Otherwise this
            // stays Unknown, which does not affect Overall unless the other two are OK.
            if (charFormat == Characteristic.OK)
            {
                int numTrials = Objects.XmlTransformToMultiTrials.MaxNumTrialsInReport(xmlDoc);
                bool isOK = numTrials <= ComplianceReporter.NUM_WORST_TRIALS_TO_STORE;
                charTrialDetails = isOK ? Characteristic.OK : Characteristic.NeedsConversion;
            }
            #endregion Trial Details

            return new Characteristics(charFormat, charTrialDetails, charTrialWithFiles);
        }

        internal DataFormatConverter(ComplianceReporter complianceReporter)
        {
            mComplianceReporter = complianceReporter;
            
        }
        /// <summary>
        /// Each pass advances one format step and rewrites report.dat through a .tmp file, then
        /// reloads the file and reads the format back. DDR2CC maps to EngineeringUnits, but the
        /// pre-transform throws for it.
        /// </summary>
        internal void BringDataFormatUpToDate(string applicationName, string reportfile)
        {
	        XmlDocument doc = new XmlDocument();
	        doc.XmlResolver = null;
			doc.PreserveWhitespace = false;
	        doc.Load(reportfile);

            eDataFormat currentFormat = mGetDataFormat(applicationName, doc);

            // Continue to transform until the current format reaches the application's latest format.
            while (currentFormat < mComplianceReporter.DataFormat)
            {
                eDataFormat newFormat = (currentFormat == eDataFormat.LegacyVersionDDR2CC)
                                            ? eDataFormat.LegacyVersionEngineeringUnits
                                            : currentFormat + 1;

                XmlTextWriter writer = null; 
                string tempFile = reportfile + ".tmp";
                try
                {
                    // The DataFormat element is updated before the transform so that the written
                    // file records the new format. The next loop pass then reads this value.
                    mChangeDataFormatElement(ref doc, newFormat);
                    mDoManualPreTransform(doc, currentFormat, newFormat);
                    
                    // Must create an identity transform to accomplish XML Changes not possible with Native Transforms

                    string identityFile = Path.Combine(Settings.GetInstance().DataFormatTransformDir,"identity.xsl");
                    CreateIdentityTransformFile(identityFile);

                    XslCompiledTransform xslt = new XslCompiledTransform();
                    xslt.Load(identityFile);
                    XmlElement root = doc.DocumentElement;
                    XPathNavigator navigator = root.CreateNavigator();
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

                // The original file is deleted only after the temp file has been fully written and
                // closed. If an exception happens earlier, the original is left intact.
                File.Delete(reportfile);
                File.Move(tempFile, reportfile);
                doc.Load(reportfile);
                currentFormat = mGetDataFormat(applicationName, doc);
            }
        }

        static private void CreateIdentityTransformFile(string transformFile)
        {
            List<string> contents = new List<string>();
            // This is an identity copy: the output matches the document exactly, reindented. The
            // real changes come from mDoManualPreTransform.
            contents.Add("<xsl:stylesheet xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" version=\"2.0\">");
            contents.Add("<xsl:template match=\"@*|node()\">");
            contents.Add("<xsl:copy>");
            contents.Add("<xsl:apply-templates select=\"@*|node()\"/>");
            contents.Add("</xsl:copy>");
            contents.Add("</xsl:template>");
            contents.Add("<xsl:copy>");
            contents.Add("</xsl:copy>");
            contents.Add("</xsl:stylesheet>");

            StreamWriter identityFileWriter = new StreamWriter(transformFile);
            foreach (string line in contents)
            {
                identityFileWriter.WriteLine(line);
            }
            identityFileWriter.Close();
        }

        static private eDataFormat mGetDataFormat(string applicationName, XmlDocument xmlDoc)
        {
            XmlNode dataFormatNode = xmlDoc.GetElementsByTagName(XML_ELEMENT_DATA_FORMAT).Item(0);
            if (null == dataFormatNode)
            {
                try
                {
                    // A missing key returns null. Unboxing null to an enum throws
                    // NullReferenceException, which this handler is written to catch.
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
                // Enum.Parse accepts both a member name and a numeric string such as "3".
                return (eDataFormat)Enum.Parse(typeof(eDataFormat), dataFormatNode.InnerText);
            }
        }
        private void mChangeDataFormatElement(ref XmlDocument xmlDoc, eDataFormat newFormat)
        {
            XmlElement df = (XmlElement)xmlDoc.GetElementsByTagName(XML_ELEMENT_DATA_FORMAT).Item(0);
            if (null == df)
            {
                // New elements are inserted as the first child of ComplianceReporter, so that
                // element must already exist.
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
