/*
 * Runs SATA plug-in tests and steps against simulated instruments. Each fact writes the signal it
 * wants as key = value lines to a file, whose path goes into the SimulatedSignalFile setting.
 * Describe writes that file, points ApplicationDataDir at the AppData folder beside the binaries,
 * loads its device list and sets the transmitter channels. RunThroughTestManager then applies the
 * plug-in's user-config defaults and start-up, registers the plug-in's step assembly and runs one
 * test through a manager built by ServicesTests.WireManager. The OOB fact instead loads the pulse
 * generator and calls two steps directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Agilent.Velmevio.Apps.SATA6G;
using AgtAppUtilClass;
using TestStepLib;
using TestStepLib.Objects;
using TestStepLib.Steps;
using Xunit;

namespace ZenriVio.Tests
{
    /// <summary>
    /// The SATA steps against the simulated scope and pulse generator, measuring a signal that
    /// the test describes in the file named by the setting SimulatedSignalFile.
    /// </summary>
    [Collection("UserMsg")]
    public class SimScopeTests : IDisposable
    {
        public void Dispose()
        {
            Settings.GetInstance().SetSetting("SimulatedSignalFile", "");
        }

        /// <summary>
        /// The plug-in's AppData tree beside the test binaries; app/tests.xml, app/userconfig.xml
        /// and app/devices.xml are read from it.
        /// </summary>
        static readonly string sAppData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData");

        /// <summary>
        /// The name chooses the fresh directory, and the signal text is written to it unchanged.
        /// </summary>
        static void Describe(string name, string signal)
        {
            string file = Path.Combine(TestDirs.Fresh(name), "signal.txt");
            File.WriteAllText(file, signal);
            Settings.GetInstance().SetSetting("SimulatedSignalFile", file);
            Settings.GetInstance().SetSetting("ApplicationDataDir", sAppData);
            SiclDevices.ReadFromFile(Path.Combine(sAppData, "app", "devices.xml"));
            // The positive and negative transmitter legs sit on channels 1 and 3.
            Config.GetInstance().SetVariable("DutTxPos", "CHAN1");
            Config.GetInstance().SetVariable("DutTxNeg", "CHAN3");
        }

        /// <summary>
        /// Runs a test of the plug-in's tests.xml through TestManager, wired to the report as the
        /// main window wires it, and returns the test.
        /// </summary>
        static Test RunThroughTestManager(int id, out ReportedTest reported)
        {
            // The configuration the program starts with: userconfig.xml's defaults, then the plug-in's start-up.
            UserConfigs configs = (UserConfigs)Utils.GetObjectFromFile(typeof(UserConfigs), Path.Combine(sAppData, "app"), "userconfig.xml");
            configs.Validate();
            // SetupCtrl on each combo writes its default into Config before the plug-in's start-up
            // runs.
            foreach (OneOfNCombo combo in configs.Configs) combo.SetupCtrl();
            new AppEvents().OnAppStartup();
            // Registers the plug-in assembly so that the cache can resolve the custom step types
            // named in tests.xml.
            XmlTestCache.Instance.AddStepAssembly(typeof(SATA6GDeviceDescription).Assembly);
            TestList list;
            ComplianceReporter reporter;
            // No selected-tests provider is passed, since RunTests receives the ID directly, and
            // the connection list is empty.
            TestManager manager = ServicesTests.WireManager(Path.Combine(sAppData, "app"), null, new ConnectionDefs(new ConnectionDefinition[0]), out list, out reporter);

            manager.RunTests(new List<int> { id });

            // The tracker's message serves as the assertion text, so a skipped test shows why it
            // was skipped.
            Assert.False(manager.SkippedTestTracker.HasEntries, manager.SkippedTestTracker.Message);
            reported = reporter.GetReportedTest(id);
            return list.GetTest(id);
        }

        /// <summary>
        /// A leg of 0.2 gives 4 × 0.2 = 0.8 V, under 900 mV, so the test passes; a leg of 0.25
        /// gives 1.0 V, over the limit, so it fails.
        /// </summary>
        [Theory]
        [InlineData(0.2, Test.TestState.PASS)]
        [InlineData(0.25, Test.TestState.FAIL)]
        public void Gen3iMaximumAmplitudeIsMeasuredOnTheDescribedSignal(double legAmplitude, Test.TestState state)
        {
            Describe("simscope-vdiff", "BitRate = 6e9\nPattern = LFTP\nEdgeTime = 40e-12\nAmplitude = " + legAmplitude + "\n");
            Config.GetInstance().SetVariable("Generation", "Gen III");

            ReportedTest reported;
            Test test = RunThroughTestManager(20125, out reported);

            // The differential swing is four times a leg's amplitude; the limit is 900 mV.
            Assert.Equal(4 * legAmplitude, Evaluator.Instance.GetVar("VdiffTX_Max_Gen3i"), 2);
            Assert.Equal(state, test.State);
            Assert.Equal(state == Test.TestState.PASS, reported.TrialSummary.Pass);
        }

        /// <summary>
        /// Each case pairs a test ID, the Generation it runs under, its signal keys and the
        /// expected verdict. For 20115 the cases differ in amplitude; for 20911 they differ in RJ,
        /// with SSCDeviation added in the passing case.
        /// </summary>
        [Theory]
        [InlineData(20115, "Gen III", "BitRate = 6e9\nAmplitude = 0.15\nEdgeTime = 40e-12", true)]
        [InlineData(20115, "Gen III", "BitRate = 6e9\nAmplitude = 0.05\nEdgeTime = 40e-12", false)]
        [InlineData(20911, "Gen I", "Pattern = LBP\nRJ = 1e-12\nSSCDeviation = -5000", true)]
        [InlineData(20911, "Gen I", "Pattern = LBP\nRJ = 3e-11", false)]
        public void EyeHeightAndJitterAreMeasuredOnTheDescribedSignal(int id, string generation, string signal, bool pass)
        {
            Describe("simscope-" + id, signal + "\n");
            Config.GetInstance().SetVariable("Generation", generation);

            ReportedTest reported;
            Test test = RunThroughTestManager(id, out reported);

            Assert.Equal(pass ? Test.TestState.PASS : Test.TestState.FAIL, test.State);
            Assert.Equal(pass, reported.TrialSummary.Pass);
        }

        [Theory]
        [InlineData(320e-9, 0)]
        [InlineData(400e-9, 1)]
        public void DriveCominitResponseIsFoundInTheDescribedTimeline(double cominitGap, double status)
        {
            // Only the gap after COMINIT varies between cases: 320e-9 is expected to give status 0
            // and 400e-9 status 1.
            Describe("simscope-oob", "Oob = COMINIT,COMWAKE,ALIGN\nComInitGap = " + cominitGap + "\nAmplitude = 0.2\nOobThreshold = 0.1\n");
            foreach (string tolerance in new[] { "OOBResTestBurstTol", "OOBResTestGapTol", "OOBSpeedNegotiationGapTol" })
            {
                // Zero tolerances leave the detection no slack around the burst and gap timings.
                Config.GetInstance().SetVariable(tolerance, "0");
            }
            Config.GetInstance().SetVariable("tVoltThresh", "50");
            Config.GetInstance().SetVariable("OOBGapVthreshErrorMesssage", "N/A");
            XmlTestCache.Instance.AddStepAssembly(typeof(SATA6GDeviceDescription).Assembly);
            // Only the test object is taken from tests.xml; its steps are not run through a
            // manager here.
            Test test = new TestList(Path.Combine(sAppData, "app", "tests.xml"), Evaluator.Instance).GetTest(30131);

            // The stimulus as Cust_OOBSignalDetectionThreshold loads it, then its two steps.
            Cust_LoadPulsegen.LoadToPulsegen("SimScopeTests", "\\app\\81134\\OOB\\DRIVEHOSTCOMINIT320nsIDEAL.CMD");
            Sicl pulse = ZenriVio.Framework.FW.IO.GetConnection("pulsegen");
            pulse.Output(":VOLT1 400mV");
            pulse.Output(":VOLT2 400mV");
            pulse.Output(":ARM:START");
            // The divisor reply is read from its second character onward and converted to an
            // integer.
            Evaluator.Instance.SetVar("CurrentTriggerOutDivisor", Convert.ToInt32(pulse.Query(":OUTPUT0:DIV?").Substring(1)));
            Cust_OOBResponseDetectionSetup setup = new Cust_OOBResponseDetectionSetup();
            setup.SetObjRefs(Evaluator.Instance, test);
            // The setup step runs first because its voltage point is copied into tVoltVoltagePoint
            // before the detection step runs.
            setup.ImplementPerformStep();
            Evaluator.Instance.SetVar("tVoltVoltagePoint", setup.DutTxDifftVoltPoint);
            Cust_OOBDriveCOMWAKEResponseDetection detection = new Cust_OOBDriveCOMWAKEResponseDetection("COMINIT");
            detection.SetObjRefs(Evaluator.Instance, test);
            detection.ImplementPerformStep();

            // Half of the squared, twice low-passed differential burst (0.4 V)².
            Assert.InRange(setup.DutTxDifftVoltPoint, 0.06, 0.085);
            Assert.Equal(status, detection.OOBResponseStatus);
            // The variable is preset to N/A, and the assertion expects it to remain N/A only when
            // status is 0.
            Assert.Equal(status == 0, Config.GetInstance().GetVariable("OOBGapVthreshErrorMesssage") == "N/A");
        }
    }
}
