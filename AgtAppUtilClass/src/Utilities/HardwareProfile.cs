using System;
using System.Collections.Generic;
using System.IO;

namespace AgtAppUtilClass.Utilities
{
    /// <summary>
    /// What the instrument on which the program runs can do, and where the program keeps its
    /// data there. Chosen by the "profile" argument of the command line.
    /// </summary>
    public abstract class HardwareProfile
    {
        private string mPrimaryInstrumentNickname = "Infiniium";

        /// <summary>The program talks to its instrument by SCPI (Sicl).</summary>
        public virtual bool UseScpiInterface { get { return true; } }
        /// <summary>The program runs on the instrument itself (the scope is at the local host).</summary>
        public virtual bool SupportsLocalHost { get { return true; } }
        /// <summary>At start the scope's options are checked against those the application needs.</summary>
        public virtual bool VerifyScopeConfiguration { get { return true; } }
        /// <summary>The connection check shows the scope's trigger state.</summary>
        public virtual bool CheckConnectionTriggers { get { return true; } }
        public virtual bool CanInvertScreenShots { get { return true; } }
        public virtual bool HasColorGrade { get { return true; } }
        public virtual bool HasSuperFrameMode { get { return false; } }
        /// <summary>The remote programming interface needs the scope's licence option "cri".</summary>
        public virtual bool RemoteInterfaceRequiresLicense { get { return true; } }

        /// <summary>The name the program uses for its instrument in texts.</summary>
        public string PrimaryInstrumentNickname
        {
            get { return mPrimaryInstrumentNickname; }
            set { mPrimaryInstrumentNickname = value; }
        }

        /// <summary>The folder of the program's data (settings, logs, saved set-ups).</summary>
        public virtual string GetApplicationDataDir(string appDir)
        {
            return Path.Combine(appDir, "AppData");
        }

        /// <summary>The folder of the user's documents (projects, reports).</summary>
        public virtual string GetCommonDocumentsDir(string appDir)
        {
            return Path.Combine(appDir, "Documents");
        }

        /// <summary>
        /// The option identifiers of a *OPT? reply, e.g. "DSA,SA6 , 0" gives [DSA, SA6]. Quotes
        /// and blanks are dropped, and "0" (no option installed) is not an option.
        /// </summary>
        public virtual List<string> ParseOptions(string optReply)
        {
            List<string> options = new List<string>();
            if (optReply == null) return options;
            foreach (string part in optReply.Trim().Trim('"').Split(','))
            {
                string option = part.Trim().Trim('"').Trim();
                if (option.Length > 0 && option != "0")
                {
                    options.Add(option);
                }
            }
            return options;
        }
    }

    /// <summary>An Infiniium oscilloscope: the program runs on the scope.</summary>
    public class HardwareProfileInfiniium : HardwareProfile
    {
        public override bool HasSuperFrameMode { get { return true; } }
    }

    /// <summary>An InfiniiVision oscilloscope, driven from a PC over LAN/USB.</summary>
    public class HardwareProfileInfiniiVision : HardwareProfile
    {
        public HardwareProfileInfiniiVision()
        {
            PrimaryInstrumentNickname = "InfiniiVision";
        }

        public override bool SupportsLocalHost { get { return false; } }
        public override bool CheckConnectionTriggers { get { return false; } }
        public override bool HasColorGrade { get { return false; } }
    }

    /// <summary>A DCA sampling scope, driven from a PC.</summary>
    public class HardwareProfileDca : HardwareProfile
    {
        public HardwareProfileDca()
        {
            PrimaryInstrumentNickname = "DCA";
        }

        public override bool SupportsLocalHost { get { return false; } }
        public override bool CheckConnectionTriggers { get { return false; } }
        public override bool CanInvertScreenShots { get { return false; } }
    }

    /// <summary>A PC with no instrument: no SCPI, no scope checks.</summary>
    public class HardwareProfileGeneric : HardwareProfile
    {
        public HardwareProfileGeneric()
        {
            PrimaryInstrumentNickname = "";
        }

        public override bool UseScpiInterface { get { return false; } }
        public override bool SupportsLocalHost { get { return false; } }
        public override bool VerifyScopeConfiguration { get { return false; } }
        public override bool CheckConnectionTriggers { get { return false; } }
        public override bool CanInvertScreenShots { get { return false; } }
        public override bool HasColorGrade { get { return false; } }
        public override bool RemoteInterfaceRequiresLicense { get { return false; } }
    }
}
