/*
 * Exposes whether the test-plan manager's capability is enabled, as a static property.
 */
using System.Windows.Forms;
using Agilent.Velmevio.AppFW.Remote;

namespace ZenriVio.Remote
{
    public class RemoteAdapter
    {
        public static bool TestPlanApp
        {
            get { return TestStepLib.TestPlan.TestPlanMgr.I.CapabilityEnabled; }
        }
    }
}
