using System;
using Agilent.Velmevio.AppFW.Remote;

namespace Agilent.Velmevio.Apps.SATA6G.Remote
{
    /// <summary>
    /// Each value is a test ID used by remote scripts, so renumbering or reordering explicit values
    /// changes which test a given number selects. Declaration order is not numeric order.
    /// </summary>
    [Serializable]
    public enum TestID
    {
        // General test configuration
        Gen1_ChannelSpeed = 40,
        Gen2_ChannelSpeed = 41,
        Gen1im_PreDCCoupledCommonModeVoltage = 50,
        SpreadSpectrumModulationFrequency = 70,
        SpreadSpectrumModulationDeviation = 71,
        LTFS_SSCEnabled = 90,
        /// <summary>
        /// Implicit values continue from the previous member, so this is 91 and the next is 92.
        /// </summary>
        Gen1_LTFS_SSCDisabled,
        Gen2_LTFS_SSCDisabled,

        // Transmitter Tests - Tx OOB Signal Levels
        TransmitterMinAmplitudeGen1im = 10,
        /// <summary>
        /// These take 11 to 13. The maximum-amplitude group restarts at 15, so 14 is unused.
        /// </summary>
        TransmitterMinAmplitudeGen1x,
        TransmitterMinAmplitudeGen2im,
        TransmitterMinAmplitudeGen2x,

        TransmitterMaxAmplitudeGen1im = 15,
        TransmitterMaxAmplitudeGen2im,
        TransmitterMaxAmplitudeGen1x,
        TransmitterMaxAmplitudeGen2x,

        //Transmitter Rise Tests
        Gen1imRiseTimeMeasurement = 63,
        Gen1xRiseTimeMeasurement,
        Gen2imxRiseTimeMeasurement,

        //Transmitter Fall Tests
        Gen1imFallTimeMeasurement = 66,
        Gen1xFallTimeMeasurement,
        Gen2imxFallTimeMeasurement,

        //Tx Differential Skew
        TxDifferentialSkew = 80,
        /// <summary>
        /// This is 81, and the AC common-mode test after it becomes 82.
        /// </summary>
        Gen2xTxDifferentialSkew,
        //Tx AC Common Mode Voltage
        Gen2imTXACCommonModeVoltage,

        //Rise/Fall Imbalance
        Gen2imRiseFallImbalanceMeasurement = 69,

        //Tx Amplitude Imbalance
        TxAmplitudeImbalance = 75,

        //Tx Jitter Tests With Pattern As Fbaud/2
        //Tx J 500 Fbaud/2
        Gen2Jitter_TJ_Clk_Data_Fbaud_500 = 22,
        Gen2Jitter_DJ_Clk_Data_Fbaud_500 = 23,

        //Tx J 1667 Fbaud/2
        Gen2Jitter_TJ_Clk_Data_Fbaud_1667 = 24,
        Gen2Jitter_DJ_Clk_Data_Fbaud_1667 = 25,

        Gen1Jitter_TJ_Clk_Data_Fbaud_1667 = 26,
        Gen1Jitter_DJ_Clk_Data_Fbaud_1667 = 27,

        Gen1Jitter_TJ_Clk_Data_Fbaud_500 = 28,
        Gen1Jitter_DJ_Clk_Data_Fbaud_500 = 29,

        // COMRESET COMINIT Tests
        HostCOMRESETInterBurstTiming = 299,
        /// <summary>
        /// This run counts up from 299, so the host group ends at 311 with HostRejMinOutCOMWAKE.
        /// </summary>
        HostCOMWAKEInterBurstTiming,
        HostUIDuringOOB,
        HostCOMRESETBurstLength,
        HostCOMWAKEBurstLength,
        HostResMaxInCOMINIT,
        HostResMinInCOMINIT,
        HostRejMaxOutCOMINIT,
        HostRejMinOutCOMINIT,
        HostResMaxInCOMWAKE,
        HostResMinInCOMWAKE,
        HostRejMaxOutCOMWAKE,
        HostRejMinOutCOMWAKE,
        COMINITInterBurstTiming = 330,
        /// <summary>
        /// The drive group counts up from 330 and ends at 342.
        /// </summary>
        DriveCOMWAKEInterBurstTiming,
        DriveUIDuringOOB,
        DriveCOMINITBurstLength,
        DriveCOMWAKEBurstLength,
        DriveResMaxInCOMRESET,
        DriveResMinInCOMRESET,
        DriveRejMaxOutCOMRESET,
        DriveRejMinOutCOMRESET,
        DriveResMaxInCOMWAKE,
        DriveResMinInCOMWAKE,
        DriveRejMaxOutCOMWAKE,
        DriveRejMinOutCOMWAKE,

        //Vthresh tests
        Gen12imHostRespondsMaxInVthresh = 350,
        Gen1imHostRejectsMinInVthresh,
        Gen2imHostRejectsMinInVthresh,
        /// <summary>
        /// This restarts at 355, leaving 353 and 354 unused, and the group ends at 357.
        /// </summary>
        Gen12imDriveRespondsMaxInVthresh = 355,
        Gen1imDriveRejectsMinInVthresh,
        Gen2imDriveRejectsMinInVthresh,
    }


    public class RemoteAppUtilities : IRemoteAppUtilities
    {
        /// <summary>
        /// Utility factory method that creates an instance and returns it.
        /// This is needed to be exported so that we can obtain utility methods in remote scope.
        /// </summary>
        /// <returns></returns>
        [UtilityFactoryMethod()]
        public static IRemoteAppUtilities CreateInstance()
        {
            return new RemoteAppUtilities();
        }

        /// <summary>
        /// Return the app name.
        /// </summary>
        public string ApplicationName
        {
            get { return "SATA6G Test"; }
        }

        /// <summary>
        /// Return test id given a test name.
        /// </summary>
        /// <param name="test">test name</param>
        /// <returns>test id</returns>
        public int TestNameToId(string test)
        {
            // Matching ignores case. A numeric string such as "41" also parses, and an undefined
            // number comes back unchanged. An unknown name throws ArgumentException, and null
            // throws ArgumentNullException.
            return (int)Enum.Parse(typeof(TestID), test, true);
        }

        /// <summary>
        /// Return a test name given a test id.
        /// </summary>
        /// <param name="testId">test id</param>
        /// <returns>test name</returns>
        public string TestIdToName(int testId)
        {
            // An ID with no matching member returns null rather than throwing.
            return Enum.GetName(typeof(TestID), testId);
        }
    }
}
