/*
 * Runs one instrument command taken from the step descriptor against the connection named by
 * Device. DoScopeCmd substitutes variables into the command, then sends it as a query when it
 * contains '?' and as a write otherwise. Checked writes report instrument errors through an error
 * callback that stores LastSiclErr. When CatchTimeout is set, a timeout becomes a successful step
 * with CommandStepTimedOut set to 1.
 */
using System;
using AgtAppUtilClass;
using System.Text.RegularExpressions;
using TestStepLib;
using System.Xml.Serialization;

namespace TestStepLib.Steps
{
    public class CommandStep : TestStep
    {
        [XmlAttribute("timeout")]
        public long Timeout = 20000; // -1 means infinite, 30s = 30000

        [XmlAttribute("ignoreerror")]
        public bool IgnoreError;

        [XmlAttribute("device")]
        public string Device;

        [XmlAttribute("tracelabel")]
        public string TraceLabel;

        [XmlAttribute("catchtimeout")]
        public bool CatchTimeout;

        private AgtAppUtilClass.Sicl.ErrorCallback mErrorCallback;

        public CommandStep()
            : base()
        {
            // The delegate is created once here, so every checked write in DoScopeCmd passes the
            // same callback.
            mErrorCallback = SetLastSiclErr;
        }

        /// <summary>
        /// Called with an error code and message. The message's first line must begin with digits,
        /// as in "113 Undefined header\n", or an exception is thrown. A message with no line end
        /// also throws. Only the err argument is stored in LastSiclErr.
        /// </summary>
        private void SetLastSiclErr(int err, string msg)
        {
            Regex reErr = new Regex(@"^([0-9]+).*\n", RegexOptions.None);
            Match m = reErr.Match(msg);
            if (!m.Success)
                throw new Exception("Cannot Parse Sicl error string: (" + msg + ")");
            Eval.SetVar("LastSiclErr", err);
        }

        public override bool ImplementPerformStep()
        {
            return (DoScopeCmd(StepDescriptor));
        }

        public bool DoScopeCmd(string Cmd)
        {
            bool result = false;
            string SubbedCmd = string.Empty;
            try
            {
                // A null or empty Device falls back to the scope connection. An already-open
                // connection is connected again before it is returned.
                Sicl scope = IOManager.I.GetConnection(Device);
                scope.Timeout = Timeout;

                // The command is uppercased, so ":dig" also matches. These checks look at the raw
                // command before variable substitution and only change the status text.
                if (Cmd.ToUpper().IndexOf(":DIG") != -1)
                {
                    FireStatusChanged("Attempting Scope Acquisition.  Please Wait...", "Acquiring Data...", mStatusInfo);
                }
                else if (Cmd.ToUpper().IndexOf(":MTES:ALIGN") != -1)
                {
                    FireStatusChanged("Attempting Mask Align.  Please Wait...", "Aligning Mask...", mStatusInfo);
                }

                SubbedCmd = Eval.SubstituteVars(Cmd);

                // Any '?' left after substitution selects the query path. The response is only
                // traced and not stored.
                if (SubbedCmd.IndexOf("?") != -1)
                {
                    string response = scope.Query(SubbedCmd, TraceLabel);
                    AppDebug.Trace("Query Returned: " + response, false);
                }
                else
                {
                    // The timeout flag is reset to 0 only on the write path, so a query keeps the
                    // previous value of CommandStepTimedOut.
                    Evaluator.SetVar("CommandStepTimedOut", 0.0);
                    if (IgnoreError)
                    {
                        scope.Output(SubbedCmd + "\n", TraceLabel);
                    }
                    else
                    {
                        scope.CheckOutput(SubbedCmd + "\n", mErrorCallback, TraceLabel); // newline should be automatically added
                    }
                }
                // With IgnoreError, the error queue is cleared after both queries and writes, so
                // errors raised by this command are discarded.
                if (IgnoreError)
                {
                    scope.ClearErrorQueue();
                }
                AppDebug.Trace("Sent Command: " + SubbedCmd);
                result = true;
            }
            catch (Sicl.SiclIOTimeoutException e)
            {
                // A timeout counts as success only with CatchTimeout; otherwise it is reported and
                // the step returns false.
                if (CatchTimeout)
                {
                    Evaluator.SetVar("CommandStepTimedOut", 1.0);
                    result = true;
                }
                else
                    AppDebug.DoException(e, "Error Sending Command to Scope (Cmd=" + SubbedCmd + ")");
            }
            catch (Exception e)
            {
                AppDebug.DoException(e, "Error Performing Action on the scope");
            }
            return result;
        }
    }
}
