/*
 * Runs the scope query written in the step descriptor as an assignment and stores four values,
 * taken by position from the comma-separated reply, as Jitter_TJ, Jitter_RJ, Jitter_DJ and
 * Jitter_DCD. Errors inside the query block are logged and make the step fail.
 */
namespace Agilent.Velmevio.Apps.SATA6G
{
	using System;
	using System.Windows.Forms;
    using System.Threading;
	using System.Xml;
	using System.Xml.Serialization;
    using System.Text.RegularExpressions;

	using AgtAppUtilClass;
	using TestStepLib;
    using TestStep = TestStepLib.Steps.TestStep;

    /// <summary>
    /// Queries the scope and stores the TJ, RJ, DJ and DCD jitter values
    /// </summary>
    public class MeasTJRJDJStep : TestStep
    {
        [XmlAttribute("timeout")]
        public string timeout = "timeout";
			
		public MeasTJRJDJStep()
		{
		}
		
        /// <summary>
        /// get measurements
        /// </summary>
        /// <returns>true if success</returns>
        public override bool ImplementPerformStep()
        {
            return DoScopeQuery(StepDescriptor);
        }
        
        /// <summary>
        /// helper function to do query
        /// </summary>
        /// <param name="Cmd"></param>
        /// <returns></returns>
        public bool DoScopeQuery(string Cmd)
        {
            // The timeout text is variable-substituted and must yield an integer; otherwise
            // int.Parse throws outside the try block, and the exception leaves the step.
            int inTimeout = int.Parse(this.Eval.SubstituteVars(timeout));

            bool bSuccess = false;
            Sicl ScopeIO = ZenriVio.Framework.FW.IO.Scope;

            try
            {
                //parse assignment expression
                string qexp =
                    "^\\s*([0-9A-Za-z_]+)\\s*=\\s*(.*)$"; ;
                // Expects text of the form NAME = query; only the query part after the equals sign
                // is sent to the scope.
                Regex regex = new Regex(qexp);

                Match match = regex.Match(Cmd);
                if (!match.Success)
                {
                    throw (new Exception(
                        "invalid query assignment expression: \n" + Cmd));
                }

                //get variable name
                string sVarName = match.Groups[1].Value;

                //get query expression
                string sQuery = this.Eval.SubstituteVars(
                    match.Groups[2].Value);

                ScopeIO.Timeout = inTimeout;
                ScopeIO.Connect();
                string sCmd = ScopeIO.Query(sQuery);
                Cust_Statics.VerifyOPCStatic(ScopeIO, 500, 500);

                // A null reply is turned into an exception, so the caught path reports it and the
                // step returns false.
                if (sCmd == null) 
                {
                    throw (new Exception(
                        "timeout issuing query: " + sQuery));
                }



                //sCmd contains TJ, RJ, DJ, DCD values
                sCmd = sCmd.Trim('\0');
                
                //Locate where TJ is computed
                int index_TJ = sCmd.IndexOf("TJ(1E");
                
                // If "TJ(1E" is absent, IndexOf returns -1, Substring throws, and the step returns
                // false.
                string sCmdMeasTJRJDJ = sCmd.Substring(index_TJ);
                // Splits the whole reply, so the indexes below count from its start: 1, 4, 7 and
                // 19 are the second, fifth, eighth and twentieth fields.
                string[] arrTokens = sCmd.Split(',');

                // A missing or non-numeric field throws; variables set before the failing one keep
                // their new values.
                this.Eval.SetVar("Jitter_TJ", Convert.ToDouble(arrTokens[1]));
                this.Eval.SetVar("Jitter_RJ", Convert.ToDouble(arrTokens[4]));
                this.Eval.SetVar("Jitter_DJ", Convert.ToDouble(arrTokens[7]));
                this.Eval.SetVar("Jitter_DCD", Convert.ToDouble(arrTokens[19]));
                
                bSuccess = true;
            }
            catch (Exception ex)
            {
                // Failures are logged rather than rethrown, so bSuccess stays false.
                AppDebug.DoException(
                    ex,
                    "Error (MeasTJRJDJStep) Sending Command to Scope.");
            }

            return bSuccess;
        }

	} // END CLASS
} // END NAMESPACE
