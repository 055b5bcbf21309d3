/*
 * Exercises the run manager singleton, the test-plan manager, user-config combos, a persistent
 * config combo and plug-in discovery, with most facts working in a fresh directory from
 * TestDirs.Fresh. The run-manager facts share one pattern. mSetUpRunMgr registers a result source
 * with RunMgr.I together with fail and pass run events. mRun then drives the OnStartingRun,
 * OnTrialComplete and OnRunComplete sequence, feeding one pass or fail result per trial until the
 * manager stops asking for more. Because RunMgr.I is shared, Dispose resets it after each fact.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using AgtAppUtilClass;
using Agilent.Velmevio.AppFW.Basics;
using TestStepLib;
using TestStepLib.Objects;
using TestStepLib.RunUntil;
using TestStepLib.Steps;
using TestStepLib.TestPlan;
using Xunit;

namespace ZenriVio.Tests
{
    /// <summary>
    /// Implements IDisposable so that xUnit calls Dispose after each fact, on the fresh instance it
    /// creates for every fact.
    /// </summary>
    public class RunMgrTests : System.IDisposable
    {
        /// <summary>The run set-up is the program's singleton: later tests run once, as the program starts.</summary>
        public void Dispose()
        {
            RunMgr.I.Reset();
        }

        /// <summary>The results side of the test runner (TestManager implements ITestRunner).</summary>
        class ResultSource : ITestRunner
        {
            /// <summary>
            /// RunEventTestFailed and RunEventTestPassed are built on this runner in mSetUpRunMgr,
            /// so this event is how a trial's pass or fail reaches them.
            /// </summary>
            public event TestStep.ReportResultHandler NewResult;

            public void Report(bool passed)
            {
                // Passes null for the step and test arguments and sets only the pass flag, so the
                // run events see a bare result with nothing attached.
                NewResult(this, new TestStep.ReportResultArgs(null, null, passed));
            }
        }

        /// <summary>
        /// Registration comes before Reset, and the facts activate their own repetition mode and
        /// run events on the returned runner afterwards.
        /// </summary>
        static ResultSource mSetUpRunMgr()
        {
            ResultSource runner = new ResultSource();
            RunMgr.I.Initialize(runner);
            RunMgr.I.RegisterRunEvent(new RunEventTestFailed(runner));
            RunMgr.I.RegisterRunEvent(new RunEventTestPassed(runner));
            RunMgr.I.Reset();
            return runner;
        }

        /// <summary>
        /// Returns the number of trials run. Each pass of the loop reports resultPerTrial[trials]
        /// and then asks OnTrialComplete whether another trial follows, so the array must hold at
        /// least as many entries as the manager will run. With true, true, false, true under
        /// run-until-fail and a stop action, the third result ends the loop and 3 is returned.
        /// </summary>
        static int mRun(ResultSource runner, params bool[] resultPerTrial)
        {
            RunMgr.I.OnStartingRun();
            int trials = 0;
            do
            {
                // The result is reported before OnTrialComplete, so the run events have seen this
                // trial's outcome when the manager decides whether to go on.
                runner.Report(resultPerTrial[trials++]);
            } while (RunMgr.I.OnTrialComplete());
            RunMgr.I.OnRunComplete();
            return trials;
        }

        [Fact]
        public void RunUntilManualStopEndsAtTheTrialWhereATestFails()
        {
            TestDirs.Fresh("runmgr");
            ResultSource runner = mSetUpRunMgr();
            // Repetition has no count limit, so only the primary event, a failing test, combined
            // with the stop action set below, can end this run.
            RunMgr.I.ActivateRunRepetition(AteConstants.RUN_UNTIL_MANUAL_STOP);
            RunMgr.I.ActivatePrimaryRunEvent(AteConstants.RUN_UNTIL_FAIL);
            RunMgr.I.RunEventAction = RunMgr.I.RunEventActionFromString("stop");
            RunMgr.I.RunEventActionEnabled = true;

            // Trial 3 carries the first false, so the run stops there and the fourth entry is
            // never reported.
            Assert.Equal(3, mRun(runner, true, true, false, true));
            Assert.True(RunMgr.I.RunEvent.EventDefined);
            // The text lists the primary event, Fail, and then None, because no secondary event
            // was activated.
            Assert.Equal("Fail,None", RunMgr.I.RunEvent.ToString());
            Assert.Equal("Run event 'Fail' occurred in run 3: a test failed.", RunMgr.I.CompletionStatusMessage);
        }

        [Fact]
        public void NTimesRunsTheConfiguredCountAndRefusesABadCount()
        {
            TestDirs.Fresh("runmgr-n");
            ResultSource runner = mSetUpRunMgr();
            RunMgr.I.ActivateRunRepetition(AteConstants.RUN_UNTIL_N_TIMES);
            // The run count is set as a config string under this key; the run below expects 4
            // trials.
            RunMgr.I.SetConfig("RunRep_N Times_NumRuns", "4");

            // the event is watched for the store mode only: no action, the run goes on
            RunMgr.I.SetStoreMode(RunMgr.StoreModeType.Event, true);
            // Returns 4 even though trial 2 fails, matching the configured NumRuns.
            Assert.Equal(4, mRun(runner, true, false, true, true));
            Assert.Equal("4", RunMgr.I.GetConfig("RunRep_N Times_NumRuns"));
            // A count of zero is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => RunMgr.I.SetConfig("RunRep_N Times_NumRuns", "0"));
            // Activating the fail event as the secondary event is refused as well.
            Assert.Throws<ArgumentException>(() => RunMgr.I.ActivateSecondaryRunEvent(AteConstants.RUN_UNTIL_FAIL));
        }

        [Fact]
        public void TestPlanStepsThroughItsCombinationsLessTheExcludedOne()
        {
            TestDirs.Fresh("testplan");
            // The predicate names the combination to leave out: Rate Gen3 together with SSC On.
            PermutationPredicate exclude = new PermutationPredicate("Rate=Gen3 & SSC=On");
            // Registers test 10, named Rise Time, with the exclusion attached through a predicate
            // container.
            TestPlanMgr.I.Initialize(new List<TestInfo> { new TestInfo(10, "Rise Time",
                new PermutationPredicateContainer(new[] { exclude })) }, null);
            // Terms that share a name form one axis: Rate has three values and SSC has two, which
            // gives 3 × 2 = 6 combinations for test 10.
            TestPlanMgr.I.CreateTestPlan(new List<PermutationTerm> {
                new PermutationTerm("Rate", "Gen1"), new PermutationTerm("Rate", "Gen2"), new PermutationTerm("Rate", "Gen3"),
                new PermutationTerm("SSC", "Off"), new PermutationTerm("SSC", "On") }, 10);

            List<string> run = new List<string>();
            TestPlanMgr.I.OnStartingRun(new List<int> { 10 });
            // Each permutation's values are read back from Config inside the loop, which shows
            // that NextPermutation applies them there.
            while (TestPlanMgr.I.NextPermutation())
            {
                // Returns false for the excluded Gen3/On combination, so that combination is
                // missing from the list.
                if (TestPlanMgr.I.IsTestInCurrentPermutation(10))
                    run.Add(Config.GetInstance().GetVariable("Rate") + "/" + Config.GetInstance().GetVariable("SSC"));
            }
            // Rate varies fastest: Gen1 to Gen3 run under SSC Off, then under SSC On with Gen3/On
            // left out, which leaves five of the six combinations.
            Assert.Equal(new[] { "Gen1/Off", "Gen2/Off", "Gen3/Off", "Gen1/On", "Gen2/On" }, run);
            // A predicate written without the name=value form is refused when it is placed in a
            // container.
            Assert.Throws<ArgumentException>(() => new PermutationPredicateContainer(new[] { new PermutationPredicate("Rate Gen3") }));
        }

        [Fact]
        public void UserConfigComboWritesItsValueToConfig()
        {
            string dir = TestDirs.Fresh("userconfig");
            // The combo declares the variable Lanes, the compliance default Lane2, and two choices
            // whose values are Lane1 and Lane2.
            File.WriteAllText(Path.Combine(dir, "userconfig.xml"),
                "<UserConfigs><Configs>" +
                "<OneOfNCombo variable='Lanes' label='Lanes' compliancedefault='Lane2'><Choices>" +
                "<Choice value='Lane1' text='Lane 1'/><Choice value='Lane2' text='Lane 2'/></Choices></OneOfNCombo>" +
                "</Configs></UserConfigs>");
            // The lookup two lines below goes through the UserConfigs singleton, not through this
            // local object.
            UserConfigs configs = (UserConfigs)Utils.GetObjectFromFile(typeof(UserConfigs), dir, "userconfig.xml");
            configs.Validate();
            OneOfNCombo combo = UserConfigs.GetInstance().GetConfig("Lanes");
            // SetupCtrl puts the compliance default, Lane2, into Config, as the next assertion
            // checks.
            combo.SetupCtrl();
            Assert.Equal("Lane2", Config.GetInstance().GetVariable("Lanes"));

            // Besides Lanes itself, each choice value becomes its own Config variable: 1.0 for the
            // chosen one and 0.0 for the rest. The control then shows the chosen text.
            combo.SetValue("Lane1");
            Assert.Equal("Lane1", Config.GetInstance().GetVariable("Lanes"));
            Assert.Equal("1.0", Config.GetInstance().GetVariable("Lane1"));
            Assert.Equal("0.0", Config.GetInstance().GetVariable("Lane2"));
            Assert.Equal("Lane 1", combo.GetCombo().Text);
            // A value outside the choice list is refused.
            Assert.Throws<ArgumentException>(() => combo.SetValue("Lane3"));
        }

        [Fact]
        public void CfgComboKeepsItsPromptOutOfConfigButPersistsTypedText()
        {
            // With no default choice index and the prompt as its Text, the control starts out
            // showing the prompt.
            using (PersistentCfgCombo combo = new PersistentCfgCombo { ConfigVar = "DeviceIdentifier", DefaultChoiceIndex = -1, Text = "(Select or Type)" })
            {
                Config.GetInstance().SetVariable("DeviceIdentifier", "");
                // Syncs the control from the empty Config value before any text is typed.
                combo.SyncWithPersistedValue(true);

                // Leaving the untouched control changes nothing, so the project stays unchanged.
                combo.PersistSetting();
                Assert.Equal("", Config.GetInstance().GetVariable("DeviceIdentifier"));

                combo.Text = "Drive 7";
                // Typed text that differs from the prompt is written to Config as it was typed.
                combo.PersistSetting();
                Assert.Equal("Drive 7", Config.GetInstance().GetVariable("DeviceIdentifier"));
            }
        }

        [Fact]
        public void CustomTypesFindsThePlugInAndItsAppInfo()
        {
            string dir = TestDirs.Fresh("plugin");
            // The GUID part keeps each dynamic assembly's name distinct, so a name already loaded
            // in the AppDomain is never reused.
            string name = "PlugIn" + Guid.NewGuid().ToString("N");
            // Save access lets the assembly be written to dir, the folder that
            // LoadSatelliteAssemblies scans later.
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, dir);
            ModuleBuilder module = assembly.DefineDynamicModule(name, name + ".dll");
            // The type derives from CustomDeviceDescription, and its namespace, Acme.Apps.Demo, is
            // what AppNamespace is expected to report.
            TypeBuilder panel = module.DefineType("Acme.Apps.Demo.DemoDeviceDescription", TypeAttributes.Public, typeof(CustomDeviceDescription));
            // Marks the type with ATEApplicationAttribute through that attribute's parameterless
            // constructor.
            panel.SetCustomAttribute(new CustomAttributeBuilder(typeof(ATEApplicationAttribute).GetConstructor(Type.EmptyTypes), new object[0]));
            panel.DefineDefaultConstructor(MethodAttributes.Public);
            panel.CreateType();
            // The resource name is the namespace plus .AppInfo.xml, the same name the assertion
            // below builds from AppNamespace.
            module.DefineManifestResource("Acme.Apps.Demo.AppInfo.xml",
                new MemoryStream(Encoding.UTF8.GetBytes("<AppInfo><Name>Demo</Name></AppInfo>")), ResourceAttributes.Public);
            assembly.Save(name + ".dll");
            // A .dll file that is not an assembly sits in the same folder, and the load must still
            // find the plug-in beside it.
            File.WriteAllText(Path.Combine(dir, "notes.dll"), "not an assembly");

            CustomTypes.LoadSatelliteAssemblies(dir);

            Assert.Equal("Acme.Apps.Demo", CustomTypes.AppNamespace);
            Assert.Equal(name, CustomTypes.CustomStepsAssembly.GetName().Name);
            using (StreamReader reader = new StreamReader(CustomTypes.CustomStepsAssembly.GetManifestResourceStream(CustomTypes.AppNamespace + ".AppInfo.xml")))
                Assert.Contains("<Name>Demo</Name>", reader.ReadToEnd());
            // The derived type appears among the custom controls under its simple name.
            Assert.Contains(CustomTypes.CustomControls, t => t.Name == "DemoDeviceDescription");
        }
    }
}
