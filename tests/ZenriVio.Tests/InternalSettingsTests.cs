/*
 * Checks how InternalSettingsMgr reads config.txt from a directory: framework settings by their
 * names, and app settings registered with AddProperty, whose text is written into a static
 * property. Each test writes its own config.txt into a fresh directory first.
 */
using System.IO;
using Agilent.Velmevio.AppFW.Basics;
using Xunit;

namespace ZenriVio.Tests
{
    public class InternalSettingsTests
    {
        [Fact]
        public void ConfigTxtSetsAGoodSettingAndSkipsABadLine()
        {
            string dir = TestDirs.Fresh("config-txt");
            File.WriteAllLines(Path.Combine(dir, "config.txt"), new[]
            {
                "# framework settings",
                "TraceTestStepFlow\t3",
                "NoScope  true",
                "InhibitScreenCapture",
            });
            InternalSettingsMgr mgr = new InternalSettingsMgr();
            mgr.ProcessFwSettings(dir);

            // Only the tab-separated line takes effect: NoScope and InhibitScreenCapture stay
            // false, the comment line sets nothing, and ActiveSettings lists just the one setting.
            Assert.Equal(3, mgr.TraceTestStepFlow);
            Assert.False(mgr.NoScope);
            Assert.False(mgr.InhibitScreenCapture);
            Assert.Single(mgr.ActiveSettings);
            Assert.Equal("TraceTestStepFlow", mgr.ActiveSettings[0].Name);
        }

        /// <summary>
        /// The target of the app setting; being static, its value persists after the test.
        /// </summary>
        public static string Station { get; set; }

        [Fact]
        public void AnAppSettingOfAPluginsOwnTypeIsConvertedFromItsText()
        {
            string dir = TestDirs.Fresh("config-txt-app");
            File.WriteAllLines(Path.Combine(dir, "config.txt"), new[] { "Station bench2" });
            InternalSettingsMgr mgr = new InternalSettingsMgr();
            // Maps the setting name "Station" to the static property of that name on this class,
            // which ProcessAppSettings then fills from the line's text.
            mgr.AddProperty("Station", typeof(InternalSettingsTests), "Station");
            mgr.ProcessAppSettings(dir);

            Assert.Equal("bench2", Station);
        }
    }
}
