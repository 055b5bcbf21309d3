using System;
using TestStepLib.Objects;

namespace TestStepLib
{
    /// <summary>
    /// Base of a plug-in application's event handler: the framework calls it at start-up and
    /// exit, at each run, trial and permutation, on project loads and when a configuration
    /// control changes. Every member does nothing here; OnLoadProject accepts every project.
    /// </summary>
    public class AppEventSink : IHandleAppEvents
    {
        public AppEventSink() { }

        public virtual void OnAppStartup() { }
        public virtual void OnAppExit() { }
        public virtual bool OnLoadProject(Version appVersion) { return true; }
        public virtual void OnProjectLoaded() { }
        public virtual void OnStartingRun() { }
        public virtual void OnStartingTrial() { }
        public virtual void OnStartingPermutation() { }
        public virtual void OnUserDebugModeChanged(bool isDebugMode) { }
        public virtual void OnControlChanging(OneOfNCombo combo) { }
    }
}
