using AgtAppUtilClass;

namespace TestStepLib
{
    /// <summary>
    /// An external device (a name of devices.xml) that a test needs (TestHeader.Devices), and the
    /// connection IOManager checks for it when checking is enabled.
    /// </summary>
    public class ExternalDeviceTestPair
    {
        public readonly int TestID;
        public readonly string DeviceName;
        public bool DoCheck;
        public Sicl Device;

        public ExternalDeviceTestPair(int testId, string deviceName)
        {
            TestID = testId;
            DeviceName = deviceName;
        }
    }
}
