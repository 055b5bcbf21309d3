using System;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace ZenriVio
{
    /// <summary>
    /// This class checks to make sure that only one instance of this application is running on the 
    /// current system.  IsSingleInstance tells whether this is the only instance.
    /// This code assumes that the Application name has been changed from the default "WindowsApplication1".
    /// </summary>
    public class SingleProgramInstance : IDisposable
    {
        #region PInvoke

        private const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        static extern bool IsIconic(IntPtr hWnd);  

        #endregion PInvoke
        

        private Mutex _processSync;
        private bool _owned;

        // Constructors
        
        public SingleProgramInstance()
        {
            // The mutex name is the assembly name, so any process with the same assembly name
            // counts as another instance. _owned is true only when this process created the mutex
            // and holds it.
            _processSync = new Mutex(true, System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, out _owned);
        }

        public SingleProgramInstance(string identifier)
        {
            // The identifier is appended to the assembly name, which lets separate groups each
            // allow a single instance.
            _processSync = new Mutex(true, System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + identifier, out _owned);
        }

        /// <summary>
        /// A safety net for when Dispose is never called. Release only releases the mutex when this
        /// instance owns it.
        /// </summary>
        ~SingleProgramInstance()
        {
            try
            {
                Release();
            }
            catch (ApplicationException)
            {
                // The finalizer thread does not own the mutex; the system frees it when the process exits.
            }
        }

        // Properties
        public bool IsSingleInstance
        {
            get { return _owned; }
        }
                        
        private string DirToAppName(string Dir)
        {
            // Keeps everything from the last backslash onward, including the backslash itself. A
            // path without a backslash makes LastIndexOf return -1 and Substring throw.
            string res = Dir.Substring(Dir.LastIndexOf("\\"));
            return res;
        }
        
        /// <summary>
        ///  Bring up any other instances of this application that may be running
        /// </summary>
        public void RaiseOtherProcess()
        {
            Process thisProc = Process.GetCurrentProcess();

            // Looks up processes by the calling assembly's name, which is assumed to match the
            // process name.
            string CallingProc = System.Reflection.Assembly.GetCallingAssembly().GetName().Name;
            string MessageBoxMessage = null;

            IntPtr WindowHandle = IntPtr.Zero;

            // Only the first other process with that name is used, and the loop stops there.
            foreach (Process test in Process.GetProcessesByName(CallingProc))
            {
                if (thisProc.Id != test.Id)
                {
                    string str = test.MainModule.FileName;
                    string str2 = thisProc.MainModule.FileName;

                    // If the 2 applications were started from different files,
                    // display a MessageBox saying that another test application is running.
                    if (str != str2)
                    {
                        MessageBoxMessage = "Another test application is currently running." +
                            "\n\nYou must first close it before starting the new application.";
                    }

                    IntPtr handle = test.MainWindowHandle;
                    WindowHandle = handle;
                    break;
                }
            }
         
            if (MessageBoxMessage != null)
                MessageBox.Show(MessageBoxMessage, "Application already running");

            // A process with no main window reports a zero handle, and then nothing is raised.
            if (WindowHandle != System.IntPtr.Zero)
            {
                // Restores a minimised window first, because bringing a minimised window to the
                // front would leave it minimised.
                if (IsIconic(WindowHandle))
                {
                    ShowWindowAsync(WindowHandle, SW_RESTORE);
                }
                SetForegroundWindow(WindowHandle);
            }            
        }

        private void Release()
        {
            if (_owned)
            {
                // ReleaseMutex must run on the thread that acquired the mutex, so Dispose should
                // be called from the thread that created this object.
                _processSync.ReleaseMutex();
                _owned = false;
            }
        }
              
        #region IDisposable Implementation

        public void Dispose()
        {
            Release();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
