namespace Agilent.Velmevio.Apps.SATA6G
{
    using System;
    using System.Xml.Serialization;
    using TestStepLib;
    using AgtAppUtilClass;
    using TestStepLib.Steps;
    using System.Xml;
    using System.Windows.Forms;

    /// <summary>
    /// Cancel Test 
    /// </summary>
    /// 
    public class CancelTestStep : TestStepLib.Steps.TestStep
    {
        /// <summary>
        /// attribute 
        /// </summary>
        ///
        [XmlAttribute("singletest")]
        public string singletest = "false";

       

        /// <summary>
        /// creator
        /// </summary>
        public CancelTestStep()
        {}


        /// <summary>
        /// function to perform the stept
        /// </summary>
        /// <returns>true if success</returns>

        public override bool ImplementPerformStep()
        {
            //substitute option setting
            string this_singletest = this.Eval.SubstituteVars(singletest);
            // The substituted string must parse as "true" or "false", otherwise Convert throws.
            Test.CancelTest(Convert.ToBoolean(this_singletest));
            return base.ImplementPerformStep();
        }


    } // end class
} // end namespace
