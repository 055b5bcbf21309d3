/*
 * Keeps process-wide static debug flags and the helpers that use them: tracing with extra
 * indentation or a stack trace, an optional debug output window, a release status that gates
 * developer features, and exception reporting. All state is in static fields, so every caller in
 * the process shares the same settings. ShowException has three paths, checked in order. It can
 * stop in the debugger. It can hand a remote exception to RemoteTestUtils and rethrow what comes
 * back. Otherwise it writes exception.log to the report directory and then tells the user.
 * DoException wraps an exception in a new one whose message grows with details when verbose or
 * debug is on.
 */
using System;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using AgtAppUtilClass;
using Reporter;
using System.Xml.Serialization;

namespace TestStepLib
{
    /// <summary>
    /// Class containing debug functions
    /// </summary>
    public class AppDebug
    {
        /// <summary>
        /// Defaults to true, so GetExceptionMsg appends the error text and details until
        /// SetVerbose(false) is called.
        /// </summary>
        private static bool sVerbose = true;
        private static bool sDebug = false;
        private static bool sKeepOnTop = true;
        /// <summary>
        /// When true, ShowException breaks into the debugger and returns before writing the log or
        /// telling the user.
        /// </summary>
        private static bool sBreak = false;
        /// <summary>
        /// Exposed read-only through QuickTest.
        /// </summary>
        private static bool msQuickTest = false;
        private static bool mSingleStep = false;
        /// <summary>
        /// Defaults to true until the ScopePresent setter changes it.
        /// </summary>
        private static bool mScopePresent = true;
        static public bool Exiting = false;

        /// <summary>
        /// Set only by SetDebug: it holds a window while debug is on and is null while debug is
        /// off, in which case ShowDebugOutput does nothing.
        /// </summary>
        public static DebugOutput mDebugOutputWindow = null;

        public AppDebug()
        {
        }

        public static void Break()
        {
        }

        //----------
        public static bool GetDebug()
        {
            return sDebug;
        }

        //----------
        public static bool GetVerbose()
        {
            return sVerbose;
        }

        public static bool KeepOnTop
        {
            get { return sKeepOnTop; }
            set { sKeepOnTop=value; }
        }

        //----------
        public static bool QuickTest
        {
            get { return msQuickTest; }
        }

        public static void ShowDebugOutput()
        {
            if(mDebugOutputWindow != null)
            {
                mDebugOutputWindow.Show();
            }
        }
        public static DebugOutput GetDebugOutput()
        {
            return mDebugOutputWindow;
        }

        /// <summary>
        /// Shifts the System.Diagnostics.Debug indent just for this message. For example, with
        /// RelativeIndent 2 at level 1, the message is written at level 3 and the level goes back
        /// to 1.
        /// </summary>
        public static void TraceRelative(int RelativeIndent, string str)
        {
            Debug.IndentLevel += RelativeIndent;
            AppDebug.Trace(str);
            Debug.IndentLevel -= RelativeIndent;
        }
        /// <summary>
        /// Writes the message first, then a stack trace one indent level deeper, and restores the
        /// level afterwards.
        /// </summary>
        public static void Trace(string str, bool DumpStackTrace )
        {
			Trace(str);
            if (DumpStackTrace)
            {
                Debug.IndentLevel ++;
                // The trace is captured here, so its frames start at this method rather than at
                // the caller.
                StackTrace strace = new StackTrace();
                AppDebug.Trace("\r\nStackTrace: " + strace.ToString() + "\r\n");
                Debug.IndentLevel--;
            }
        }

        /*****************************************************************************
			FUNCTION NAME:	Trace(string str)
			PURPOSE:		Trace out, if necessary.
			RETURN VALUE:	
				/-/
			PARAMETERS:
				str		-- message for trace out
			PERFORMANCE:
				/-/
        ******************************************************************************/
		static public void Trace(string str)
		{
		}

        /*****************************************************************************
        FUNCTION NAME:	SetDebug(bool debug)
        PURPOSE:		Turns debug on or off
        RETURN VALUE:	
            /-/
        PARAMETERS:
            debug		-- debug enabled
        PERFORMANCE:
            /-/
        ******************************************************************************/
		public static void SetDebug(bool debug)
		{
			// The flag is set before the window is changed, so GetDebug already reflects the new
			// state.
			sDebug = debug;

            if(debug)
            {
                // Each call with true creates a new DebugOutput, so any earlier window is no
                // longer returned by GetDebugOutput.
                mDebugOutputWindow = new DebugOutput();
            }
            else
            {
                mDebugOutputWindow = null;
            }
		}

        /*****************************************************************************
        FUNCTION NAME:	SetVerbose(bool verbose)
        PURPOSE:		Turns verbose on or off ("extra info")
        RETURN VALUE:	
            /-/
        PARAMETERS:
            verbose		-- verbose enabled
        PERFORMANCE:
            /-/
        ******************************************************************************/
		public static void SetVerbose(bool verbose)
		{
			sVerbose = verbose;
		}

        /*****************************************************************************
        FUNCTION NAME:	SingleStep
        PURPOSE:		Whether to do single step in application
        RETURN VALUE:	
            bool
        PARAMETERS:
            /-/
        PERFORMANCE:
            /-/
        ******************************************************************************/
        public static bool SingleStep
        {
            get
            {
                return mSingleStep;
            }
            set               
            {
                mSingleStep = value;
            }
        }

        /*****************************************************************************
        FUNCTION NAME:	ScopePresent
        PURPOSE:		If no scope is present
        RETURN VALUE:	
            bool
        PARAMETERS:
            /-/
        PERFORMANCE:
            /-/
        ******************************************************************************/
        public static bool ScopePresent
        {
            get
            {
                return mScopePresent;
            }
            set
            {
                mScopePresent = value;
            }
        }

		/*****************************************************************************
			FUNCTION NAME:	ShowException(Exception e, string title, string msg)
			PURPOSE:		Handler for exceptions that may be either local or from a remoted object
			RETURN VALUE:	
				/-/
			PARAMETERS:
				e		-- Exception received
				title	-- type of exception
				msg		-- message for user
			PERFORMANCE:
				/-/
		******************************************************************************/

		public static void ShowException(Exception e, string title, string msg)
		{
			if(sBreak)
			{
				Debugger.Break();
				return;
			}

			// A converted remote exception is thrown from here, so the caller of ShowException
			// receives it instead of a message box. If the conversion returns null, nothing is
			// logged or shown.
			if(RemoteAppUtils.IsRemote)
			{
				// This exception came from an RPC call so it is worthless as a .NET application language exception.
				// We need to convert it and any SICL exceptions to Agilent application exceptions so that what the user
				// sees are SICL or Agilent application specific exceptions.

				Exception exception = RemoteTestUtils.HandleRemoteException(e);

				if(exception != null)
				{
					throw exception;
				}
				return;
			}
            // Holds the exception's ToString text plus any SiclIOException action history; it is
            // used only in the log file.
            string exceptionDetails = GetExceptionDetails( e,  msg);
            FileStream fs = null;
            StreamWriter sw = null;
            // Any failure while writing the log is swallowed so that the user message below still
            // appears; finally closes the writer and then the stream.
            try
            {
                // The old file is deleted before a new one is created, so exception.log holds only
                // the most recent exception.
                string exceptionFile = Path.Combine( Settings.GetInstance().ReportDir, "exception.log");

                if (File.Exists( exceptionFile))
                {
                    File.Delete( exceptionFile);
                }
                fs = File.Create( exceptionFile);
                sw = new StreamWriter( fs);

                sw.WriteLine("Exception Log: " + DateTime.Now);
                // Each header line is written only when its value is non-null, so unknown values
                // drop the line instead of printing a blank field.
                if (Config.GetInstance().LongAppName != null)
                {
                    sw.WriteLine("Application: " + Config.GetInstance().LongAppName);
                }
                if (Config.GetInstance().AppVersion != null)
                {
                    sw.WriteLine("Application Version: " + Config.GetInstance().AppVersion);
                }

                if (Settings.GetInstance().ReportDir != null)
                {
                    sw.WriteLine("Report Directory: " + Settings.GetInstance().ReportDir);
                }
                if (Settings.GetInstance().CurrentConnnection != null)
                {
                    sw.WriteLine("Current Connection: " + Settings.GetInstance().CurrentConnnection);
                }
                if (Settings.GetInstance().GetTestConfigDir() != null)
                {
                    sw.WriteLine("Test Config Dir: " + Settings.GetInstance().GetTestConfigDir());
                }
                if (Config.GetInstance().InfiniiumSWVersion != null)
                {
                    sw.WriteLine("Infiniium SW Version: " + Config.GetInstance().InfiniiumSWVersion);
                }
                if (Config.GetInstance().ModelNumber != null)
                {
                    sw.WriteLine("Model Number: " + Config.GetInstance().ModelNumber);
                }
                if (Config.GetInstance().IdnString != null)
                {
                    sw.WriteLine("IDN: " + Config.GetInstance().IdnString);
                }
                if (Config.GetInstance().OptString != null)
                {
                    sw.WriteLine("OPT: " + Config.GetInstance().OptString);
                }
                if (Config.GetInstance().SerialNumber != null)
                {
                    sw.WriteLine("Serial Number: " + Config.GetInstance().SerialNumber + "\n\n");
                }

                sw.Write(exceptionDetails);

                // The "Settings:" heading is written only when at least one setting exists.
                Setting[] settings = Settings.GetInstance().GetSettings();
                if (settings != null)
                {
                    if (settings.Length > 0)
                    {
                        sw.WriteLine("\n\nSettings:\n");
                    }
                }

                foreach (Setting setting in settings)
                {
                    sw.WriteLine("{0} = {1}", setting.Name, setting.Value);
                }

                // Records the name and version of every assembly loaded in the current AppDomain
                // at the time of the exception.
                Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                sw.WriteLine("\n\nAssemblies Loaded:\n");
                foreach (Assembly assm in loadedAssemblies)
                {
                    sw.WriteLine("Name: " + assm.GetName().Name);
                    sw.WriteLine("Version: " + assm.GetName().Version);
                }

            }
            catch
            {
            }
            finally
            {
                // Closing the writer first flushes its buffered text into the stream before the
                // stream is closed.
                if (sw != null)
                {
                    sw.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }

			// For title "IO", msg "Read failed" and e.Message "Timeout", the text is "Exception:
			// IO\r\nRead failed\r\n\r\nTimeout". With an empty msg, the line break after the title
			// is skipped, giving "Exception: IO\r\n\r\nTimeout".
			UserMsg.Tell("Exception: " + title + (String.IsNullOrEmpty(msg) ? String.Empty : "\r\n") + msg + "\r\n" + "\r\n" + e.Message, UserMsg.EMsgType.Error);
		}

        public static ProductReleaseStatus ReleaseStatus
        {
            get
            {
                return mReleaseStatus;
            }
            set
            {
                mReleaseStatus = value;
            }
        }

        /// <summary>
        /// Defaults to BETA, so ShowDeveloperStuff is true until ReleaseStatus is set to
        /// RELEASE_CANDIDATE or RELEASED.
        /// </summary>
        private static ProductReleaseStatus mReleaseStatus = ProductReleaseStatus.BETA;


        public enum ProductReleaseStatus
        {
            DEVELOPMENT, 
            PRE_ALPHA, 
            ALPHA, 
            BETA, 
            RELEASE_CANDIDATE, 
            RELEASED
        }

        public static bool ShowDeveloperStuff
        {
            get
            {
                // True for DEVELOPMENT, PRE_ALPHA, ALPHA and BETA.
                bool showDeveloperStuff = (ReleaseStatus != ProductReleaseStatus.RELEASED && ReleaseStatus != ProductReleaseStatus.RELEASE_CANDIDATE);
                return showDeveloperStuff;
            }
        }




        /// <summary>
        /// Returns an empty string for a null exception. Otherwise it returns the exception's
        /// ToString text, with the SiclIOException ActionHistory appended when either the exception
        /// itself or its innermost cause is of that type.
        /// </summary>
        private static string GetExceptionDetails(Exception e, string msg)
        {
            string msgOut = "";

            if (e != null)
            {

                msgOut = "\r\n\r\nDetails: " + e.ToString();
                    AgtAppUtilClass.Sicl.SiclIOException exception = e as AgtAppUtilClass.Sicl.SiclIOException;
                    if (exception == null)
                    {
                        // GetBaseException walks the InnerException chain to the innermost
                        // exception, so a SiclIOException wrapped by other exceptions is still
                        // found.
                        exception = e.GetBaseException() as AgtAppUtilClass.Sicl.SiclIOException;
                    }

                    if (exception != null)
                    {
                       msgOut +=  exception.ActionHistory;
                    }
                    

            }

            return msgOut;
        }

        /// <summary>
        /// Starts from the caller's msg. Only when verbose or debug is on, and the exception is
        /// non-null, are the error message and full details appended.
        /// </summary>
        private static string GetExceptionMsg(Exception e, string msg)
        {
            string msgOut = msg;

            if (e != null)
            {
                if (sVerbose || sDebug)
                {

                    msgOut = msgOut + "\r\n\r\nError: " + e.Message;
                    msgOut += GetExceptionDetails(e,  msg);
                    
                }
            }

            return msgOut;
        }

       






        /*****************************************************************************
        FUNCTION NAME:	DoException(Exception e, string msg)
        PURPOSE:		If user specifies the exception instead of a string, we do this...
        RETURN VALUE:	
            /-/
        PARAMETERS:
            e		-- exception specified
            msg		-- message to accompany
        PERFORMANCE:
            /-/
        ******************************************************************************/
		public static void DoException(Exception e, string msg)
		{
			// Always throws. The new exception carries the extended message and keeps e as its
			// InnerException.
			throw new Exception(GetExceptionMsg(e, msg), e);
		}

	}
}
