/*
 * Turns one configured image and its captions into a report result. Each text field is resolved
 * through variable substitution. The results go into a new ComplianceStep marked as needing an
 * image and as a summary reference, and that step is fired as a new result for the current test.
 */
using System.Xml;
using System.Xml.Serialization;
using TestStepLib.Steps;
using TestStepLib;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Summary description for MyReportImageStep.
    /// </summary>
    public class MyReportImageStep : TestStepLib.Steps.TestStep
    {
        /// <summary>
        /// XML element names map these serialized fields to the step definition, and each value may
        /// contain variable references.
        /// </summary>
        [XmlElement(ElementName = "ImageFile")]
        public string m_strImageFile;
        [XmlElement(ElementName = "ActualText")]
        public string m_strActualText;
        [XmlElement(ElementName = "ActualDescriptor")]
        public string m_strActualDesc;
        [XmlElement(ElementName = "ImageDescription")]
        public string m_strImageDesc;
        [XmlElement(ElementName = "ImageCaption")]
        public string m_strImageCaption;

        public MyReportImageStep()
        {

        }

        public override bool ImplementPerformStep()
        {

            // The image path comes from a configuration variable named after the image file and
            // the trial number, so ImageFile "Eye" on trial 2 resolves "%CFG:Eye_2%".
            string strParsedImage = Eval.SubstituteVars("%CFG:" + m_strImageFile + "_" + mTest.CurrentTrialNum + "%");
            string strText = Eval.SubstituteVars(m_strActualText);
            string strDescriptor = Eval.SubstituteVars(m_strActualDesc);
            string strDescription = Eval.SubstituteVars(m_strImageDesc);
            string strCaption = Eval.SubstituteVars(m_strImageCaption);

            TestStepLib.Steps.ComplianceStep cs = new TestStepLib.Steps.ComplianceStep();
            
            cs.Test = this.mTest;
            cs.NeedImage = true;
			cs.code=true;
            cs.SummaryReference = true;
            cs.Imagefile = strParsedImage;
            cs.ActualDescriptor = strDescriptor;
            cs.ActualText = strText;
            cs.ImageCaption = strCaption;
            cs.ReportImageDescription = strDescription;
            // The step always reports success; the image is delivered only through this result
            // event.
            this.FireNewResult(cs, new ReportResultArgs(mTest, cs, true)); 

            return true;
        }
    }
}
