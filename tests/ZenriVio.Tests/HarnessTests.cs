using System;
using System.IO;
using System.Reflection;
using Agilent.Velmevio.Apps.SATA6G;
using AgtAppUtilClass;
using TestStepLib;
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
            AppDomain domain = AppDomain.CreateDomain(Path.GetFileName(dir), null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("dir", dir);
                domain.SetData("body", body);
                domain.DoCallBack(RunBody);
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
                typeof(HarnessTests).GetMethod((string)domain.GetData("body"), BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                domain.SetData("failure", e.InnerException.ToString());
            }
        }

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
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string sl = Directory.CreateDirectory(Path.Combine(dir, "sl")).FullName;
            string plugin = typeof(SATA6GDeviceDescription).Assembly.Location;
            File.Copy(plugin, Path.Combine(sl, Path.GetFileName(plugin)));
            string config = Directory.CreateDirectory(Path.Combine(dir, "distrib_CSIDL_COMMON_APPDATA", "app")).FullName;
            foreach (string file in Directory.GetFiles(Path.Combine(bin, "AppData", "app")))
                File.Copy(file, Path.Combine(config, Path.GetFileName(file)));
            string[] args = new string[2 + more.Length];
            args[0] = "app=" + dir;
            args[1] = "sl=" + sl;
            more.CopyTo(args, 2);
            return args;
        }

        static object Call(object target, string method, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            MethodInfo m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return m.Invoke(target is Type ? null : target, args);
        }

        [Fact]
        public void DocsStartWritesTestAndConfigInfoOfTheLoadedApp()
        {
            InOwnDomain(TestDirs.Fresh("Harness-Docs"), "DocsStart");
        }

        static void DocsStart()
        {
            string dir = Dir;
            Call(typeof(TestHarness), "Main", new object[] { AppLayout(dir, "docs=true") });

            string data = Path.Combine(dir, "distrib_CSIDL_COMMON_APPDATA");
            string[] testInfo = File.ReadAllLines(Path.Combine(data, "TestInfo.txt"));
            Assert.Equal("ID|Name|Reference|Description", testInfo[0]);
            Assert.Contains(testInfo, l => l.StartsWith("10111|Gen1 Channel Speed (Unit Interval)|"));
            string[] configInfo = File.ReadAllLines(Path.Combine(data, "ConfigInfo.txt"));
            Assert.Equal("GUI Location|Label|Variable|Values|Description", configInfo[0]);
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
            string[] args = AppLayout(dir);
            // Two tests that start in different connections of the plug-in's connections.xml.
            string data = Path.Combine(dir, "distrib_CSIDL_COMMON_APPDATA");
            File.WriteAllText(Path.Combine(data, "app", "tests.xml"),
                "<Tests><Test><Header><Name>Tx</Name><ID>10111</ID><StartingConfigTag>DUT_Tx_Connection</StartingConfigTag></Header><Steps /></Test>" +
                "<Test><Header><Name>OOB</Name><ID>20111</ID><StartingConfigTag>DUT_FERT_Connection</StartingConfigTag></Header><Steps /></Test></Tests>");
            File.WriteAllText(Path.Combine(data, "app", "testgroups.xml"),
                "<TestGroup><LongName>Tests</LongName><Tests><TestID>10111</TestID><TestID>20111</TestID></Tests></TestGroup>");
            string help = Directory.CreateDirectory(Path.Combine(data, "help")).FullName;
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", "help", "DUT_Tx_Connection.html"), Path.Combine(help, "DUT_Tx_Connection.html"));

            UserMsg.ShowInformationDialogs = UserMsg.ShowWarningDialogs = UserMsg.ShowErrorDialogs = false;
            TestHarness window = new TestHarness(new SplashScreen(), args);
            Globals.licenseType = "SATA6G";   // behind the licence check: Drive / Gen I / i offers tests 10111 and 20111
            Func<object, string, object> field = (o, name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
            try
            {
                window.Show();
                window.SelectTests(new System.Collections.Generic.List<int> { 10111, 20111 });

                Assert.Equal("2 Different physical configurations are required", ((System.Windows.Forms.Label)field(window, "lblNumPhysicalConnections")).Text);
                Assert.Equal("Instructions For: DUT transmitter to the oscilloscope", ((System.Windows.Forms.Label)field(window, "lblFirstConnection")).Text);
                Assert.Equal(Path.Combine(help, "DUT_Tx_Connection.html"), field(field(window, "mWebConnectHTML"), "mReportFile"));
            }
            finally
            {
                window.ExitApp(true, false);
                window.Dispose();
            }
        }

        [Fact]
        public void ProjectSavedAndReopenedKeepsItsResults()
        {
            InOwnDomain(TestDirs.Fresh("Harness-Project"), "SaveAndReopen");
        }

        static void SaveAndReopen()
        {
            string dir = Dir;
            string[] args = AppLayout(dir);
            // One test that needs no instrument, in a group of its own.
            string config = Path.Combine(dir, "distrib_CSIDL_COMMON_APPDATA", "app");
            File.WriteAllText(Path.Combine(config, "tests.xml"),
                "<Tests xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><Test><Header><Name>Sum</Name><ID>10111</ID></Header><Steps>" +
                "<Step xsi:type=\"ComputeStep\"><StepDescriptor>stSum = 2 + 3</StepDescriptor></Step>" +
                "<Step xsi:type=\"ComplianceStep\"><ActualDescriptor>Sum</ActualDescriptor><ActualValue>stSum</ActualValue>" +
                "<PassLimits><Type>RANGE_INCLUSIVE</Type><Max>10</Max><Min>0</Min></PassLimits></Step></Steps></Test></Tests>");
            File.WriteAllText(Path.Combine(config, "testgroups.xml"),
                "<TestGroup><LongName>Tests</LongName><Tests><TestID>10111</TestID></Tests></TestGroup>");
            File.Delete(Path.Combine(config, "connections.xml"));

            UserMsg.ShowInformationDialogs = UserMsg.ShowWarningDialogs = UserMsg.ShowErrorDialogs = false;
            SplashScreen splash = new SplashScreen();
            TestHarness window = new TestHarness(splash, args);
            try
            {
                window.Show();
                window.SelectTests(new System.Collections.Generic.List<int> { 10111 });
                window.RunSelectedTests();
                Assert.Equal("5.000", window.ComplianceReporter.GetReportedTest(10111).TrialSummary.SummaryActualValue);

                string projects = Path.Combine(dir, "projects");
                Settings.GetInstance().UserProjectBaseDir = projects;
                Settings.GetInstance().UserProjectDir = Path.Combine(projects, "Sum");
                Settings.GetInstance().UserProjectName = "Sum";
                window.SaveProject();
                string projectFile = Path.Combine(projects, "Sum", "Sum.proj");
                Assert.True(File.Exists(projectFile));

                window.CreateNewDevice(true);
                Assert.Empty(window.ComplianceReporter.ReportedTests);

                Assert.True(window.OpenProject(projectFile, true));
                ReportedTest result = window.ComplianceReporter.GetReportedTest(10111);
                Assert.Equal("5.000", result.TrialSummary.SummaryActualValue);
                Assert.True(result.TrialSummary.Pass);
                Assert.Equal(new[] { 10111 }, window.SelectedTestIDs);
            }
            finally
            {
                window.ExitApp(true, false);
                window.Dispose();
            }
        }
    }
}
