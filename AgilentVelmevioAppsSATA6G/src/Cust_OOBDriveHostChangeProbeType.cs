namespace Agilent.Velmevio.Apps.SATA6G
{
    using System;
    using System.Collections;
    using System.Xml.Serialization;
    using AgtAppUtilClass;
    using TestStepLib;

    /// <summary>
    /// Probe info
    /// </summary>
    public class Probe
    {
        /// <summary>
        /// Channel name
        /// </summary>
		[XmlAttribute("Channel")]
        public string m_sChannel;

        /// <summary>
        /// Expect probe type
        /// </summary>
		[XmlAttribute("Type")]
        public string m_sType = "DIFF";

        /// <summary>
        /// Description
        /// </summary>
		[XmlAttribute("Description")]
        public string m_sDesc;
    }

    /// <summary>
    /// Check chanel's probe type
    /// </summary>
	public class CheckProbeType : TestStepLib.Steps.TestStep
	{

        /// <summary>
        /// Probes to check
        /// </summary>
        [XmlArray("Probes"), XmlArrayItem("Probe", typeof(Probe))]
        public ArrayList m_arrProbes;

        /// <summary>
        /// next message to display if error
        /// </summary>
        public string Message;

        /// <summary>
        /// constructor
        /// </summary>
		public CheckProbeType()
		{
            // Empty until XML deserialization fills it; an empty list always passes.
            m_arrProbes = new ArrayList();
			
		}

        /// <summary>
        /// call to implement perform step
        /// </summary>
        /// <returns></returns>
        public override bool ImplementPerformStep()
        {
            bool pass = true;
            Sicl s = ZenriVio.Framework.FW.IO.Scope;

            string strMsg = "Error in probe configuration.\nProbe\tExpect\tActual\tDesc\n";
            strMsg += "-----\t------\t------\t----\n";
        	try
            {
                s.Connect();
                foreach (Probe p in m_arrProbes)
                {
                    string strChan = "";
                    strChan = Eval.SubstituteVars(p.m_sChannel);
                    // An empty channel after substitution is skipped rather than reported.
                    if(strChan.Length>0)
                    {
                        string strType = "";
                        // If no probe attach, result is "" or informative 
                        // string with greater than 4 character in length
                        strType = s.Query(":" + strChan + ":PROBE:STYPE?");

                        // Only the first four characters are compared, so an informative string
                        // longer than 4 characters is cut to its type prefix.
                        if (strType.Length >=4)
                        {
                            //get type from inform message
                            strType = strType.Substring(0, 4);
                        }
                        // Case-insensitive compare; a missing probe that returns "" mismatches
                        // every non-empty expected type.
                        if (strType.ToUpper() != p.m_sType.ToUpper())
                        {
                            pass = false;
                            strMsg += strChan + "\t" + p.m_sType + "\t" + strType + "\t" + p.m_sDesc + "\n";
                        }
                    }
                }
                //add next message
                strMsg +="Please change probe type accordingly before proceed.\n"; 
                strMsg += Message;
            }
            catch (Exception ex)
            {
                // A query failure is logged and fails the step, since probes not
                // yet checked cannot be confirmed.
                AppDebug.DoException(ex, "Error Performing CheckProbeType.");
                pass = false;
            }
            finally
            {
                // Disconnect always runs, including after an exception.
                s.Disconnect();
            }

            if (pass == false)
            {
                UserMsg.Tell(strMsg, UserMsg.EMsgType.Error);
            }

            return pass;
       
        }

	} // end class CheckProbeType
} // end namespace Agilent.Velmevio.Apps.SATA6G
