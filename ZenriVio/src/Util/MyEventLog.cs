/*
 * Writes warning entries to the Windows event log under a named source, and registers that source
 * in the Application log when it does not exist yet.
 */
using System.Diagnostics;

namespace ZenriVio.Util
{    
    public class MyEventLog
    {
        EventLog mLog;

        public MyEventLog(string Source)
        {
            mSetupSource(Source);
        }

        private void mSetupSource(string Source)
        {
            // Registering a new source requires administrative rights, so the first run with an
            // unregistered name must have them.
            if (!EventLog.SourceExists(Source))
            {                
                EventSourceCreationData e = new EventSourceCreationData(Source, "Application");
                EventLog.CreateEventSource(e);
            }
            
            mLog = new EventLog();
            mLog.Source = Source;
        }
        
        public void WriteWarningEntry(string Str)
        {            
            mLog.WriteEntry(Str, EventLogEntryType.Warning);           
        }
                
        ~MyEventLog()
        {
            EventLog t = mLog;
        }
    }
}
