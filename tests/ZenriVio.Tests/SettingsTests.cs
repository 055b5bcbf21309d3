/*
 * Checks the Settings change events and the saving of Config variables with a project, inside a
 * collection that xUnit runs without parallelization because both facts change process-wide
 * singletons. One fact shows a SettingChanging handler vetoing a change unless the caller forces
 * it. The other writes variables into a project under a fresh data directory, reloads them, then
 * deletes the project's settings file and sees them disappear.
 */
using System.IO;
using TestStepLib;
using Xunit;

namespace ZenriVio.Tests
{
    /// <summary>The tests that change the Settings, Config and Evaluator singletons run alone.</summary>
    [CollectionDefinition("TestStepLib singletons", DisableParallelization = true)]
    public class SingletonsCollection
    {
    }

    [Collection("TestStepLib singletons")]
    public class SettingsTests
    {
        [Fact]
        public void AHandlerCancelsASettingChange()
        {
            Settings s = Settings.GetInstance();
            s.SetSetting("stGuarded", "old");
            int changed = 0;
            // Vetoes only stGuarded, so changes to other settings still go through while the
            // handler is attached.
            Settings.SettingChangedHandler cancel = (o, e) => { if (e.Setting == "stGuarded") e.Cancel = true; };
            Settings.SettingChangedHandler count = (o, e) => { if (e.Setting == "stGuarded") changed++; };
            s.SettingChanging += cancel;
            s.SettingChanged += count;
            try
            {
                // The vetoed change keeps the old value and raises no SettingChanged.
                s.SetSetting("stGuarded", "new");
                Assert.Equal("old", s.GetSetting("stGuarded"));
                Assert.Equal(0, changed);
                // a change the user has confirmed is not offered to the handlers
                s.SetSetting("stGuarded", "forced", true);
                Assert.Equal("forced", s.GetSetting("stGuarded"));
                Assert.Equal(1, changed);
            }
            finally
            {
                // Settings is a singleton, so handlers left attached would also act on later
                // facts.
                s.SettingChanging -= cancel;
                s.SettingChanged -= count;
            }
        }

        [Fact]
        public void ConfigVariablesAreSavedWithTheProjectAndReadBack()
        {
            Settings s = Settings.GetInstance();
            string oldDataDir = s.ApplicationDataDir;
            try
            {
                s.ApplicationDataDir = TestDirs.Fresh("settings-data");
                s.UpdatePathSettings();
                Directory.CreateDirectory(s.ProjectDir);
                Config cfg = Config.GetInstance();
                cfg.InitializeProjectVariables();   // the project's variables are read before they change
                int configChanged = 0;
                cfg.ConfigChanged += (o, e) => configChanged++;
                cfg.SetVariable("stRate", "Gen II");
                Assert.Equal(1, configChanged);
                // Config variables are stored as settings whose names carry the _cfg_ prefix.
                Assert.Equal("Gen II", s.GetSetting("_cfg_stRate"));

                cfg.SetVariable("stRate", "Gen III");
                // Reloading reads the saved Gen III back from the project.
                cfg.InitializeProjectVariables();
                Assert.Equal("Gen III", cfg.GetVariable("stRate"));

                // a new (empty) project has none of them
                File.Delete(Path.Combine(s.ProjectDir, "settings.xml"));
                cfg.InitializeProjectVariables();
                Assert.False(cfg.VariableExists("stRate"));
                Assert.Equal("", cfg.GetVariable("stRate"));
            }
            finally
            {
                s.ApplicationDataDir = oldDataDir;
                s.UpdatePathSettings();
            }
        }
    }
}
