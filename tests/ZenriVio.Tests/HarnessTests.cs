/*
 * Each test starts the main window in an application domain of its own: InOwnDomain passes the
 * scratch directory and the name of a static body through domain data, RunBody invokes that body
 * by reflection inside the new domain, and any failure comes back as text that fails the test.
 * AppLayout builds the development folders and start arguments, and SumTestLayout narrows them to
 * one computed test. The bodies reach private fields and handlers through Field and Call, and they
 * answer modal dialogs with Windows Forms timers that tick while the dialog's loop runs. The crash
 * test runs two bodies one after the other on the same directory, so the second sees only what the
 * first left on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Agilent.Velmevio.AppFW.Remote;
using Agilent.Velmevio.AppFW.Remote.Exceptions;
using Agilent.Velmevio.Apps.SATA6G;
using AgtAppUtilClass;
using TestStepLib;
using TestStepLib.Objects;
using TestStepLib.Steps;
using Xunit;

namespace ZenriVio.Tests
{
    /// <summary>
    /// The main window and the program's start, with the SATA 6G plug-in in a development layout
    /// (app=, sl=) against the simulated scope.
    /// </summary>
    [Collection("UserMsg")]
    public class HarnessTests
    {
        /// <summary>
        /// The window joins the program's singletons (settings, run manager, ...) for the process's
        /// life, as the program does: each test starts it in an application domain of its own.
        /// </summary>
        static void InOwnDomain(string dir, string body)
        {
            // The new domain gets the current setup information, so it probes the same base
            // directory for the test and plug-in assemblies, and AppData is found beside them.
            AppDomain domain = AppDomain.CreateDomain(Path.GetFileName(dir), null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // Both values are set before DoCallBack, because RunBody and the Dir property read
                // them back from the new domain.
                domain.SetData("dir", dir);
                domain.SetData("body", body);
                // RunBody is static, so the delegate carries no instance into the other domain.
                domain.DoCallBack(RunBody);
                // "failure" is set only when the body threw, so null means the body passed; the
                // text is the inner exception's full ToString, stack included.
                string failure = (string)domain.GetData("failure");
                if (failure != null)
                    throw new Xunit.Sdk.XunitException(failure);
            }
            finally
            {
                // The domain stays loaded: unloading one that ran a window can crash Mono's runtime.
            }
        }

        /// <summary>
        /// Runs the named test body in this domain; its failure goes back as text.
        /// </summary>
        static void RunBody()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            try
            {
                // Bodies are looked up among static non-public methods only, and are invoked with
                // no target and no arguments. A name that matches nothing gives null here and
                // fails outside the catch below.
                typeof(HarnessTests).GetMethod((string)domain.GetData("body"), BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                // Invoke wraps whatever the body throws, so the inner exception holds the
                // assertion's own message.
                domain.SetData("failure", e.InnerException.ToString());
            }
        }

        /// <summary>
        /// This is only meaningful inside a domain that InOwnDomain prepared; in any other domain
        /// "dir" was never set and the property is null.
        /// </summary>
        static string Dir
        {
            get { return (string)AppDomain.CurrentDomain.GetData("dir"); }
        }

        /// <summary>
        /// The development layout the program takes from app= and sl=: the plug-in in the support
        /// folder, its data (tests.xml, testgroups.xml, ...) in the application data folder.
        /// </summary>
        static string[] AppLayout(string dir, params string[] more)
        {
            // This is the same base directory that InOwnDomain's domain inherits, so AppData/app
            // holds the shipped tests.xml, testgroups.xml and connections.xml.
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string sl = Directory.CreateDirectory(Path.Combine(dir, "sl")).FullName;
            // The plug-in's path is taken from its loaded type, and the copy goes into sl so that
            // the sl= argument finds it.
            string plugin = typeof(SATA6GDeviceDescription).Assembly.Location;
            // File.Copy does not overwrite, so a second layout in the same directory throws; that
            // is why RestoreAfterCrash writes its arguments by hand.
            File.Copy(plugin, Path.Combine(sl, Path.GetFileName(plugin)));
            // Every file from AppData/app lands in dir/distrib_CSIDL_COMMON_APPDATA/app; the
            // bodies then overwrite or delete files there before the window starts.
            string config = Directory.CreateDirectory(Path.Combine(dir, "distrib_CSIDL_COMMON_APPDATA", "app")).FullName;
            foreach (string file in Directory.GetFiles(Path.Combine(bin, "AppData", "app")))
                File.Copy(file, Path.Combine(config, Path.GetFileName(file)));
            // The two fixed arguments come first and the extras follow; for example,
            // AppLayout(dir, "docs=true") gives { "app=" + dir, "sl=" + dir/sl, "docs=true" }.
            string[] args = new string[2 + more.Length];
            args[0] = "app=" + dir;
            args[1] = "sl=" + sl;
            more.CopyTo(args, 2);
            return args;
        }

        static object Call(object target, string method, params object[] args)
        {
            // Passing a Type selects a static method on it; any other object is searched on its
            // own runtime type.
            Type type = target as Type ?? target.GetType();
            // All visibilities and both static and instance methods are searched; if the name is
            // overloaded, GetMethod throws AmbiguousMatchException.
            MethodInfo m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            // Static methods are invoked with a null target.
            return m.Invoke(target is Type ? null : target, args);
        }

        /// <summary>
        /// Runs open, which shows a modal dialog: a timer closes the form of that name once it is
        /// shown. True when it was shown.
        /// </summary>
        internal static bool ClosesWhenShown(string formName, Action open)
        {
            // The tick handler runs on this thread, inside the modal loop that open enters, so the
            // flag needs no locking.
            bool shown = false;
            // A Windows Forms timer ticks only while messages are pumped; the dialog's modal loop
            // pumps them, checking every 200 ms.
            Timer close = new Timer { Interval = 200 };
            close.Tick += delegate
            {
                // OpenForms is indexed by the form's Name and yields null while no such form is
                // open.
                Form form = Application.OpenForms[formName];
                // The Visible check stops the timer from closing a form before it is shown; until
                // then, later ticks try again.
                if (form != null && form.Visible)
                {
                    shown = true;
                    form.Close();
                }
            };
            close.Start();
            try
            {
                // open blocks until its dialog closes. If the form never appears, open returns by
                // itself and shown stays false.
                open();
            }
            finally
            {
                // The timer is stopped in finally, so no tick reaches later code even when open
                // throws.
                close.Stop();
            }
            return shown;
        }

        static object Field(object target, string name)
        {
            // Only instance non-public fields declared on the runtime type are found; GetField
            // returns null for a base class's private field, and GetValue then throws.
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        [Fact]
        public void SetUpFilterOffersNoTestUnlicensedAndTheCombinationsTestsBehindTheCheck()
        {
            // The body name must match a private static method of this class.
            InOwnDomain(TestDirs.Fresh("Harness-Filter"), "SetUpFilter");
        }

        static void SetUpFilter()
        {
            // The three flags are cleared before the window is built, so they also cover its
            // start-up.
            UserMsg.ShowInformationDialogs = UserMsg.ShowWarningDialogs = UserMsg.ShowErrorDialogs = false;
            // This uses the plain layout with the shipped tests and groups.
            TestHarness window = new TestHarness(new SplashScreen(), AppLayout(Dir));
            try
            {
                window.Show();
                // The simulated scope lists no SATA option: the panel's empty filter offers nothing.
                Assert.Equal("NONE", Globals.licenseType);
                // The test tree is read from the window's private field.
                TreeView tree = (TreeView)Field(window, "tvctlTests");
                Assert.Empty(tree.Nodes);
                Assert.Empty(window.AvailableTests);
                // While nothing is offered, selecting even a valid ID throws.
                Assert.Throws<TestNotAvailableException>(() => window.SelectTests(new List<int> { 10111 }));

                // Behind the check, as it leaves a scope with the SATA 6G option; the user picks
                // Drive / Gen I / i (Drive and i are the defaults).
                Globals.licenseType = "SATA6G";
                // The device description panel is the private control that the set-up choices are
                // made on.
                Control panel = (Control)Field(window, "mCustomDeviceDescription");
                Sata6gTests.Choose(panel, "Generation", "Gen II");
                // The Gen II tests have 16 IDs. Both sides are compared in ascending order, so the
                // order of AvailableTests does not matter.
                int[] genII = { 10121, 10221, 20113, 20122, 20213, 20223, 20311, 20321, 20411, 20511, 20611, 20612, 21111, 21112, 21211, 21212 };
                Assert.Equal(genII, window.AvailableTests.Select(t => t.ID).OrderBy(id => id));
                UserMsg.RemoteSuppressAllMessages = true;   // the user agrees to uncheck the Gen II tests
                Sata6gTests.Choose(panel, "Generation", "Gen I");
                int[] genI = { 10111, 10211, 20111, 20121, 20211, 20221, 20311, 20321, 20911, 20912, 21011, 21012 };
                Assert.Equal(genI, window.AvailableTests.Select(t => t.ID).OrderBy(id => id));
                Assert.Equal(genI, window.SelectedTestIDs.OrderBy(id => id));
                // The root node's text ends with the filter and the test count, 12.
                Assert.EndsWith("(Tree Filter: Drive,Gen Ii (12 Tests))", tree.Nodes[0].Text);

                // A new project's set-up (Drive, the default) is what the tree follows.
                Sata6gTests.Choose(panel, "DeviceType", "Host");
                // Although Host was chosen on the panel, after the new device the tree still shows
                // the Drive filter with the same 12 tests.
                window.CreateNewDevice(true);
                Assert.EndsWith("(Tree Filter: Drive,Gen Ii (12 Tests))", tree.Nodes[0].Text);
                Assert.Equal(genI, window.AvailableTests.Select(t => t.ID).OrderBy(id => id));

                // Refused, the set-up keeps its choice and the tree its tests.
                UserMsg.RemoteSuppressAllMessages = false;
                // In remote mode the prompt is not shown; it is answered by the response
                // registered below for its exact text.
                RemoteAppUtils.IsRemote = true;
                UserMsg.RegisterAutoResponse("This set-up does not offer all of the checked tests; they will be unchecked. Change the set-up?", DialogResult.No);
                Sata6gTests.Choose(panel, "Generation", "Gen II");
                // The answer No leaves the Config singleton at Gen I, and the checked tests stay
                // unchanged.
                Assert.Equal("Gen I", Config.GetInstance().GetVariable("Generation"));
                Assert.Equal(genI, window.SelectedTestIDs.OrderBy(id => id));
            }
            finally
            {
                // Exit and disposal run even when an assertion fails; the domain itself stays
                // loaded, as InOwnDomain leaves it.
                window.ExitApp(true, false);
                window.Dispose();
            }
        }

        [Fact]
        public void DocsStartWritesTestAndConfigInfoOfTheLoadedApp()
        {
            InOwnDomain(TestDirs.Fresh("Harness-Docs"), "DocsStart");
        }

        static void DocsStart()
        {
            string dir = Dir;
            // Main is static, so the Type itself is passed as the target. The string array is
            // wrapped in object[] so that it arrives as Main's single parameter rather than being
            // spread as params.
            Call(typeof(TestHarness), "Main", new object[] { AppLayout(dir, "docs=true") });

            string data = Path.Combine(dir, "distrib_CSIDL_COMMON_APPDATA");
            // With docs=true the start writes TestInfo.txt and ConfigInfo.txt into the data
            // folder: pipe-separated lines under a header line.
            string[] testInfo = File.ReadAllLines(Path.Combine(data, "TestInfo.txt"));
            Assert.Equal("ID|Name|Reference|Description", testInfo[0]);
            Assert.Contains(testInfo, l => l.StartsWith("10111|Gen1 Channel Speed (Unit Interval)|"));
            string[] configInfo = File.ReadAllLines(Path.Combine(data, "ConfigInfo.txt"));
            Assert.Equal("GUI Location|Label|Variable|Values|Description", configInfo[0]);
            // The run-repeat variable from the shipped configuration is expected to be listed
            // under "Run".
            Assert.Contains(configInfo, l => l.StartsWith("Run|N Times Runs|RunRep_N Times_NumRuns|"));
        }

        [Fact]
        public void ConnectTabListsTheConnectionsOfTheCheckedTestsAndTheFirstOnesInstructions()
        {
            InOwnDomain(TestDirs.Fresh("Harness-Connect"), "ConnectTab");
        }

        static void ConnectTab()
        {
            string dir = Dir;
            // The layout is built first; tests.xml and testgroups.xml are then overwritten, so
            // only the two tests below are known.
            string[] args = AppLayout(dir);
            // Two tests that start in different connections of the plug-in's connections.xml.
            string data = Path.Combine(dir, "distrib_CSIDL_COMMON_APPDATA");
            // Both tests have empty steps and differ only in their StartingConfigTag.
            File.WriteAllText(Path.Combine(data, "app", "tests.xml"),
                "<Tests><Test><Header><Name>Tx</Name><ID>10111</ID><StartingConfigTag>DUT_Tx_Connection</StartingConfigTag></Header><Steps /></Test>" +
                "<Test><Header><Name>OOB</Name><ID>20111</ID><StartingConfigTag>DUT_FERT_Connection</StartingConfigTag></Header><Steps /></Test></Tests>");
            File.WriteAllText(Path.Combine(data, "app", "testgroups.xml"),
                "<TestGroup><LongName>Tests</LongName><Tests><TestID>10111</TestID><TestID>20111</TestID></Tests></TestGroup>");
            // Only the first connection's help page is copied, and that is the page the tab is
            // expected to point at.
            string help = Directory.CreateDirectory(Path.Combine(data, "help")).FullName;
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", "help", "DUT_Tx_Connection.html"), Path.Combine(help, "DUT_Tx_Connection.html"));

            UserMsg.ShowInformationDialogs = UserMsg.ShowWarningDialogs = UserMsg.ShowErrorDialogs = false;
            TestHarness window = new TestHarness(new SplashScreen(), args);
            // The licence type is set after construction and before Show.
            Globals.licenseType = "SATA6G";   // behind the licence check: Drive / Gen I / i offers tests 10111 and 20111
            // This lambda does the same private field lookup as Field.
            Func<object, string, object> field = (o, name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
            try
            {
                window.Show();
                window.SelectTests(new System.Collections.Generic.List<int> { 10111, 20111 });

                // Two distinct StartingConfigTags produce the count 2.
                Assert.Equal("2 Different physical configurations are required", ((System.Windows.Forms.Label)field(window, "lblNumPhysicalConnections")).Text);
                Assert.Equal("Instructions For: DUT transmitter to the oscilloscope", ((System.Windows.Forms.Label)field(window, "lblFirstConnection")).Text);
                // Two lookups are chained: the help viewer field, then its report file path.
                Assert.Equal(Path.Combine(help, "DUT_Tx_Connection.html"), field(field(window, "mWebConnectHTML"), "mReportFile"));
            }
            finally
            {
                window.ExitApp(true, false);
                window.Dispose();
            }
        }

        [Fact]
        public void ProjectSavedAndReopenedKeepsItsResultsAndOffersItsTrialsForDeletion()
        {
            InOwnDomain(TestDirs.Fresh("Harness-Project"), "SaveAndReopen");
        }

        /// <summary>
        /// The development layout with one test that needs no instrument (10111: 2 + 3 within 0..10),
        /// in a group of its own, and no connection to make.
        /// </summary>
        static string[] SumTestLayout(string dir)
        {
            // This starts from the plain layout, then replaces its tests, groups and connections.
            string[] args = AppLayout(dir);
            string config = Path.Combine(dir, "distrib_CSIDL_COMMON_APPDATA", "app");
            // The ComputeStep sets stSum to 5, and the ComplianceStep judges it against 0..10
            // inclusive, so the test passes with no instrument.
            File.WriteAllText(Path.Combine(config, "tests.xml"),
                "<Tests xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><Test><Header><Name>Sum</Name><ID>10111</ID></Header><Steps>" +
                "<Step xsi:type=\"ComputeStep\"><StepDescriptor>stSum = 2 + 3</StepDescriptor></Step>" +
                "<Step xsi:type=\"ComplianceStep\"><ActualDescriptor>Sum</ActualDescriptor><ActualValue>stSum</ActualValue>" +
                "<PassLimits><Type>RANGE_INCLUSIVE</Type><Max>10</Max><Min>0</Min></PassLimits></Step></Steps></Test></Tests>");
            File.WriteAllText(Path.Combine(config, "testgroups.xml"),
                "<TestGroup><LongName>Tests</LongName><Tests><TestID>10111</TestID></Tests></TestGroup>");
            // With connections.xml deleted, no connection is asked for.
            File.Delete(Path.Combine(config, "connections.xml"));
            return args;
        }

        static void SaveAndReopen()
        {
            string dir = Dir;
            string[] args = SumTestLayout(dir);
            UserMsg.ShowInformationDialogs = UserMsg.ShowWarningDialogs = UserMsg.ShowErrorDialogs = false;
            SplashScreen splash = new SplashScreen();
            TestHarness window = new TestHarness(splash, args);
            Globals.licenseType = "SATA6G";   // behind the licence check: Drive / Gen I / i offers test 10111
            try
            {
                window.Show();
                window.SelectTests(new System.Collections.Generic.List<int> { 10111 });
                window.RunSelectedTests();
                // The summary value is text, formatted to three decimals: 5 gives "5.000".
                Assert.Equal("5.000", window.ComplianceReporter.GetReportedTest(10111).TrialSummary.SummaryActualValue);
                // KeepBoth makes the second run add a trial rather than replace one, so the
                // project holds two trials, which the deletion dialog below must offer.
                RemoteTestUtils.ExistingResultsAction = ExistingResultsAction.KeepBoth;
                window.RunSelectedTests();

                string projects = Path.Combine(dir, "projects");
                // The Settings singleton fixes where SaveProject writes: projects/Sum/Sum.proj.
                Settings.GetInstance().UserProjectBaseDir = projects;
                Settings.GetInstance().UserProjectDir = Path.Combine(projects, "Sum");
                Settings.GetInstance().UserProjectName = "Sum";
                window.SaveProject();
                string projectFile = Path.Combine(projects, "Sum", "Sum.proj");
                Assert.True(File.Exists(projectFile));

                // A new device clears the reporter, which shows that the reopened results come
                // from the file.
                window.CreateNewDevice(true);
                Assert.Empty(window.ComplianceReporter.ReportedTests);

                // OpenProject returns true, and the result, its pass and the selection of 10111
                // come back.
                Assert.True(window.OpenProject(projectFile, true));
                ReportedTest result = window.ComplianceReporter.GetReportedTest(10111);
                Assert.Equal("5.000", result.TrialSummary.SummaryActualValue);
                Assert.True(result.TrialSummary.Pass);
                Assert.Equal(new[] { 10111 }, window.SelectedTestIDs);

                // Delete One Trial offers the opened project's two trials; trial 2 is picked and
                // confirmed. Any other prompt is closed, which deletes nothing.
                RemoteAppUtils.IsRemote = true;
                UserMsg.RegisterAutoResponse("Delete the following results:\n\nSum, Trial 2\n\nConfirm?", DialogResult.OK);
                // The value -1 means no DeleteTrialDialog was seen.
                int offered = -1;
                Timer pick = new Timer { Interval = 200 };
                pick.Tick += delegate
                {
                    // The forms are copied with ToList first, because closing a form changes
                    // OpenForms while it is being enumerated.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f != window && f.Visible).ToList())
                    {
                        ListView trials = form is DeleteTrialDialog ? (ListView)Field(form, "lstTrials") : null;
                        if (trials != null)
                            offered = trials.Items.Count;
                        // Only a DeleteTrialDialog with two trials gets a choice: index 1 (Trial
                        // 2) is checked and its OK handler is called. Every other form is closed
                        // instead.
                        if (trials != null && offered == 2)
                        {
                            trials.Items[1].Checked = true;
                            Call(form, "btnOK_Click", form, EventArgs.Empty);
                        }
                        else
                            form.Close();
                    }
                };
                pick.Start();
                ((ListView)Field(window, "lstResults")).Items[0].Selected = true;
                // The handler blocks in its modal dialog while the pick timer answers it.
                Call(window, "mDeleteAnyTrial", window, EventArgs.Empty);
                pick.Stop();
                Assert.Equal(2, offered);
                // NumTrials is a long: the two trials minus the deleted one leave 1.
                Assert.Equal(1L, window.ComplianceReporter.GetReportedTest(10111).ReportedTestTrials.NumTrials);
            }
            finally
            {
                window.ExitApp(true, false);
                window.Dispose();
            }
        }

        [Fact]
        public void LimitSetMadeInTheEditorJudgesARerun()
        {
            InOwnDomain(TestDirs.Fresh("Harness-Limits"), "MakeAndActivateLimitSet");
        }

        static void MakeAndActivateLimitSet()
        {
            string dir = Dir;
            string[] args = AppLayout(dir);
            // Two tests that need no instrument, 5 and 6, both within [0 to 10].
            string config = Path.Combine(dir, "distrib_CSIDL_COMMON_APPDATA", "app");
            // The shared step text also closes Steps and Test, so each test's string ends by
            // appending it.
            string step = "<Step xsi:type=\"ComplianceStep\"><ActualDescriptor>Value</ActualDescriptor><ActualValue>stValue</ActualValue>" +
                "<PassLimits><Type>RANGE_INCLUSIVE</Type><Max>10</Max><Min>0</Min></PassLimits></Step></Steps></Test>";
            // Sum computes 5 and Product computes 6; both pass the shipped 0..10 limits.
            File.WriteAllText(Path.Combine(config, "tests.xml"), "<Tests xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" +
                "<Test><Header><Name>Sum</Name><ID>10111</ID></Header><Steps><Step xsi:type=\"ComputeStep\"><StepDescriptor>stValue = 2 + 3</StepDescriptor></Step>" + step +
                "<Test><Header><Name>Product</Name><ID>20121</ID></Header><Steps><Step xsi:type=\"ComputeStep\"><StepDescriptor>stValue = 2 * 3</StepDescriptor></Step>" + step +
                "</Tests>");
            File.WriteAllText(Path.Combine(config, "testgroups.xml"),
                "<TestGroup><LongName>Tests</LongName><Tests><TestID>10111</TestID><TestID>20121</TestID></Tests></TestGroup>");
            File.Delete(Path.Combine(config, "connections.xml"));

            UserMsg.ShowInformationDialogs = UserMsg.ShowWarningDialogs = UserMsg.ShowErrorDialogs = false;
            TestHarness window = new TestHarness(new SplashScreen(), args);
            Globals.licenseType = "SATA6G";   // behind the licence check: Drive / Gen I / i offers tests 10111 and 20121
            try
            {
                window.Show();
                List<int> both = new List<int> { 10111, 20121 };
                window.SelectTests(both);
                window.RunSelectedTests();
                // Before any limit set is active, 6 passes.
                Assert.True(window.ComplianceReporter.GetReportedTest(20121).TrialSummary.Pass);

                // The editor's model as CreateLimitSetDialog drives it: a limit per test, one
                // limit's maximum changed, the two combined with its limits, then split again.
                LimitModel model = new LimitModel("Load", window);
                model.LimitSet.Name = "Tighter";
                foreach (string[] test in new[] { new[] { "Sum", "10111" }, new[] { "Product", "20121" } })
                {
                    TestLimit limit = new TestLimit { Name = test[0], ID = test[1] };
                    // Each limit starts as the same 0..10 range that tests.xml uses.
                    limit.PassLimits.Type = ComplianceLimits.LimitsType.Range;
                    limit.PassLimits.Min = "0";
                    limit.PassLimits.Max = "10";
                    model.LimitSet.TestLimits.Add(limit);
                }
                TestLimit sum = model.LimitSet.TestLimits[0];
                string reason = string.Empty;
                // "n/a" is refused as a maximum, while "5.5" is accepted; reason is passed by
                // reference.
                Assert.False(model.AreLimitsValid("0", "n/a", null, sum, ref reason));
                Assert.True(model.AreLimitsValid("0", "5.5", null, sum, ref reason));
                // With a maximum of 5.5, 5 is still inside and 6 is above.
                sum.PassLimits.Max = "5.5";
                model.UpdateTestLimit(sum);
                // Combining puts both tests under one limit named "Both", whose ID joins theirs
                // with a comma.
                model.CombineTestLimits(new List<TestLimit>(model.LimitSet.TestLimits), sum, "Both", string.Empty);
                Assert.Equal("10111,20121", model.LimitSet.TestLimits[0].ID);
                // The split gives each test back its name and ID, with empty strings in the third
                // list.
                model.SplitTestLimit(model.LimitSet.TestLimits[0], new List<string> { "Sum", "Product" },
                    new List<string> { string.Empty, string.Empty }, new List<string> { "10111", "20121" });
                // If saving is refused, reason becomes the assertion's message.
                Assert.True(model.IsOkayToSave(ref reason), reason);
                model.SaveAs(Path.Combine(dir, "limits", "Tighter.lim"));

                // The folder and the file name are given separately, for a limit set of type FILE.
                ActivateLimitSetOptions options = new ActivateLimitSetOptions { Type = LimitSetType.FILE, Path = Path.Combine(dir, "limits"), Name = "Tighter.lim" };
                // With conflicting results deleted, the reporter is expected to be empty after
                // activation.
                options.DeleteConflictingResults = true;
                window.ActivateLimitSet(options);
                // The label shows the set's Name, not the file name.
                Assert.Equal("Tighter", ((System.Windows.Forms.Label)typeof(TestHarness).GetField("lblActiveLimitSet",
                    BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window)).Text);
                Assert.Empty(window.ComplianceReporter.ReportedTests);

                window.SelectTests(both);
                // On the rerun, 10111 (5 ≤ 5.5) passes and 20121 (6 > 5.5) fails.
                window.RunSelectedTests();
                Assert.True(window.ComplianceReporter.GetReportedTest(10111).TrialSummary.Pass);
                Assert.False(window.ComplianceReporter.GetReportedTest(20121).TrialSummary.Pass);
            }
            finally
            {
                window.ExitApp(true, false);
                window.Dispose();
            }
        }

        [Fact]
        public void UnsavedResultsAndConfigurationComeBackWhenRestoredAfterACrash()
        {
            // Both domains share this one directory, so the second start finds what the first left
            // behind.
            string dir = TestDirs.Fresh("Harness-Crash");
            InOwnDomain(dir, "RunAndEndWithoutSaving");
            InOwnDomain(dir, "RestoreAfterCrash");
        }

        static void RunAndEndWithoutSaving()
        {
            UserMsg.ShowInformationDialogs = UserMsg.ShowWarningDialogs = UserMsg.ShowErrorDialogs = false;
            TestHarness window = new TestHarness(new SplashScreen(), SumTestLayout(Dir));
            Globals.licenseType = "SATA6G";   // behind the licence check: Drive / Gen I / i offers test 10111
            window.Show();
            // This value is set before the run so that its return can be checked after the
            // restore.
            Config.GetInstance().SetVariable("TxVdiff_SampleSize", "500");
            window.SelectTests(new System.Collections.Generic.List<int> { 10111 });
            // The window is neither exited nor disposed, and its domain stays loaded.
            window.RunSelectedTests();
            // The session ends here as if the program were killed: nothing is saved or closed.
        }

        static void RestoreAfterCrash()
        {
            // "Restore recovered data?" takes its default answer, Yes.
            UserMsg.RemoteSuppressAllMessages = true;
            // The arguments are written by hand, because AppLayout would copy the plug-in again
            // and that copy would throw on the existing file.
            TestHarness window = new TestHarness(new SplashScreen(), new[] { "app=" + Dir, "sl=" + Path.Combine(Dir, "sl") });
            try
            {
                window.Show();
                // Both the run's result and the changed variable are expected to come back.
                Assert.Equal("5.000", window.ComplianceReporter.GetReportedTest(10111).TrialSummary.SummaryActualValue);
                Assert.Equal("500", Config.GetInstance().GetVariable("TxVdiff_SampleSize"));
            }
            finally
            {
                window.ExitApp(true, false);
                window.Dispose();
            }
        }

        [Fact]
        public void ViewPreferencesOpensTheDialog()
        {
            InOwnDomain(TestDirs.Fresh("Harness-Prefs"), "OpenPreferences");
        }

        static void OpenPreferences()
        {
            UserMsg.ShowInformationDialogs = UserMsg.ShowWarningDialogs = UserMsg.ShowErrorDialogs = false;
            string[] args = AppLayout(Dir);
            // A preferences file cut short by a save that failed partway: the start warns and
            // writes the file anew.
            string prefs = Path.Combine(Dir, "distrib_CSIDL_COMMON_APPDATA", "userprefs.xml");
            // The XML is cut off inside an element, with FileVersion 4.
            File.WriteAllText(prefs, "<?xml version=\"1.0\"?><UserPrefs FileVersion=\"4\"><ShowInformat");
            TestHarness window = new TestHarness(new SplashScreen(), args);
            try
            {
                window.Show();
                // Assigning InnerXml throws on malformed XML, so this parse alone shows the file
                // was rewritten whole, still at version "4".
                Assert.Equal("4", new System.Xml.XmlDocument { InnerXml = File.ReadAllText(prefs) }.DocumentElement.GetAttribute("FileVersion"));
                // The menu handler is called through Call, and ClosesWhenShown closes
                // frmPreferences once it is visible.
                Assert.True(ClosesWhenShown("frmPreferences", () => Call(window, "mnuViewPreferences_Click", window, EventArgs.Empty)));
            }
            finally
            {
                window.ExitApp(true, false);
                window.Dispose();
            }
        }
    }
}
