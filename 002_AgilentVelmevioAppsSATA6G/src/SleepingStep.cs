using System.Xml;
using System.Xml.Serialization;
using Agilent.AgtMM.Framework.Types;
using Agilent.CommandCenter.Acquire;
using Agilent.CommandCenter.Automation;
using Agilent.CommandCenter.FileSystem;
using Agilent.CommandCenter.Functions;
using Agilent.CommandCenter.Options;
using Agilent.CommandCenter.Scope;
using Agilent.CommandCenter.Setups;
using Agilent.CommandCenter.WaveformMemory;
using Agilent;
using Agilent.CommandCenter.Automation.Internal;
using TestStepLib.Steps;
using TestStepLib;


namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Summary description for SleepingStep.
    /// </summary>
    public class SleepingStep : TestStepLib.Steps.TestStep
    {
        [XmlAttribute]
        public string SleepCount = "0";

        public SleepingStep()
        {

        }

        public override bool ImplementPerformStep()
        {

            // The count is substituted from run variables before parsing, so it may come from a
            // variable; the result is milliseconds, and a non-numeric value throws FormatException
            // here.
            int sleeptime = int.Parse(Eval.SubstituteVars(SleepCount));
            System.Threading.Thread.Sleep(sleeptime);
            
            // Sleeping happens before the base step runs, so the pause always precedes whatever
            // the base implementation does.
            return base.ImplementPerformStep();

        }

    }
}
