/*
 * Sends Command, after variable substitution, RepCount times to the scope connection. It uses
 * CheckOutput when UseErrQuery is set and Output otherwise, checking for cancellation and updating
 * PercentComplete before each send.
 */
using System;
using TestStepLib;
using AgtAppUtilClass;

namespace TestStepLib.Steps
{
    public class RepeatCommandStep : TestStep
    {
        public string Command;
        public string RepCount;
        public long TimeoutMs = -1; // -1 means infinity default timeout, otherwise, a number greter than 0
        public bool UseErrQuery;

        public RepeatCommandStep()
            : base()
        {

        }

        public override bool ImplementPerformStep()
        {
            bool result = false;
            int repeats = Eval.StringToInt(RepCount);

            string SubbedCmd = Eval.SubstituteVars(Command);
            AppDebug.Trace("Repeating Command (" + SubbedCmd + ") " + repeats + " times");
            Console.WriteLine("Repeating Command (" + SubbedCmd + ") " + repeats + " times");

            // The connection is obtained outside the try block, so a connection failure propagates
            // out instead of returning false.
            Sicl scope = IOManager.I.GetConnection();
            // When TimeoutMs is -1, the connection keeps the Timeout it already had.
            if (TimeoutMs != -1)
                scope.Timeout = TimeoutMs;

            try
            {
                PercentComplete = 0;
                for (int i = 0; i < repeats; i++)
                {
                    CheckForCancel();
                    // Progress is a fraction set before each send. With 4 repeats it takes the
                    // values 0, 0.25, 0.5 and 0.75.
                    PercentComplete = ((i * 1.0) / repeats);
                    
                    if (UseErrQuery)
                    {
                        // Unlike CommandStep, no newline is appended to the command here.
                        scope.CheckOutput(SubbedCmd);
                    }
                    else
                    {
                        scope.Output(SubbedCmd);
                    }
                }
                result = true;
            }
            catch (Exception e)
            {
                AppDebug.DoException(e, "Error Repeating Meas Step to Scope.");
            }
            return result;

        }
    }
}
