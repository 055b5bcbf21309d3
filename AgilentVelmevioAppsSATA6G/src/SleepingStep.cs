/*
 * Pauses the test sequence for a configured number of milliseconds, then continues with the base
 * step behaviour.
 */
using System.Xml;
using System.Xml.Serialization;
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

            // int.Parse throws if the substituted value is not an integer, and Thread.Sleep treats
            // -1 as an infinite wait.
            int sleeptime = int.Parse(Eval.SubstituteVars(SleepCount));
            System.Threading.Thread.Sleep(sleeptime);
            
            return base.ImplementPerformStep();

        }

    }
}
