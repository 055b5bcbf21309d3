using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Media;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using AgtAppUtilClass.Utilities;

namespace AgtAppUtilClass
{
    /// <summary>
    /// Something that can tell whether tests are running (the test manager).
    /// </summary>
    public interface IRunStatusProvider
    {
        bool IsRunning { get; }
    }

    /// <summary>
    /// General helpers of the applications: XML files, number formatting, the main window and
    /// its options, the host hardware profile and the scope set-up that is saved at start.
    /// </summary>
    public static partial class Utils
    {
        private static Form sMainGui;
        private static Form sParentDialog;
        private static bool sKeepApplicationOnTop;
        private static HardwareProfile sHostHardwareProfile = new HardwareProfileInfiniium();
        private static List<string> sCurrentInstrumentOptions = new List<string>();
        private static string sSavedSetupFile;

        /// <summary>Raised when KeepApplicationOnTop changes.</summary>
        public static event EventHandler KeepAppOnTopSettingChanged;

        /// <summary>The main window; owner of the program's dialogs.</summary>
        public static Form MainGui { get { return sMainGui; } set { sMainGui = value; } }
        /// <summary>The window that dialogs are shown over (and invoked on).</summary>
        public static Form ParentDialog { get { return sParentDialog ?? sMainGui; } set { sParentDialog = value; } }

        public static bool KeepApplicationOnTop
        {
            get { return sKeepApplicationOnTop; }
            set
            {
                bool changed = sKeepApplicationOnTop != value;
                sKeepApplicationOnTop = value;
                if (changed && KeepAppOnTopSettingChanged != null)
                {
                    KeepAppOnTopSettingChanged(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>Screen shots of the scope are taken with inverted colours.</summary>
        public static bool InvertScreenShots { get; set; }
        /// <summary>The loaded application is a user-defined one.</summary>
        public static bool UserDefinedApp { get; set; }
        /// <summary>The installed MATLAB runtime suits the scope frame.</summary>
        public static bool GoodMcrVersion { get; set; }
        /// <summary>The instrument on which the program runs, from the command line.</summary>
        public static HardwareProfile HostHardwareProfile { get { return sHostHardwareProfile; } set { sHostHardwareProfile = value; } }
        /// <summary>The options of the connected scope (HardwareProfile.ParseOptions of *OPT?).</summary>
        public static List<string> CurrentInstrumentOptions { get { return sCurrentInstrumentOptions; } set { sCurrentInstrumentOptions = value; } }
        /// <summary>Tells whether tests are running.</summary>
        public static IRunStatusProvider RunStatusProvider { get; set; }

        internal static bool IsRunning { get { return RunStatusProvider != null && RunStatusProvider.IsRunning; } }

        /// <summary>True once SaveScopeSetup has stored the scope's set-up.</summary>
        public static bool SetupSaved { get { return sSavedSetupFile != null; } }

        #region Files and XML

        /// <summary>
        /// Returns file itself when it exists, else dir + file when that exists, else null.
        /// </summary>
        public static string GetFile(string dir, string file)
        {
            if (string.IsNullOrEmpty(file)) return null;
            if (File.Exists(LocalPath(file))) return file;
            if (dir != null)
            {
                string combined = Path.Combine(LocalPath(dir), LocalPath(file).TrimStart(Path.DirectorySeparatorChar));
                if (File.Exists(combined)) return combined;
            }
            return null;
        }

        /// <summary>A file of the program's folder, or null.</summary>
        public static string GetFile(string file)
        {
            return GetFile(AppDomain.CurrentDomain.BaseDirectory, file);
        }

        /// <summary>Reads an object of type t from the XML file dir\file (FileNotFoundException if it is missing).</summary>
        public static object GetObjectFromFile(Type t, string dir, string file)
        {
            return GetObjectFromFile(t, Path.Combine(LocalPath(dir), LocalPath(file)));
        }

        public static object GetObjectFromFile(Type t, string path)
        {
            string local = LocalPath(path);
            if (!File.Exists(local))
            {
                throw new FileNotFoundException("File not found: " + path, path);
            }
            using (FileStream s = File.OpenRead(local))
            {
                return GetObjectFromStream(t, s);
            }
        }

        public static object GetObjectFromStream(Type t, Stream s)
        {
            return new XmlSerializer(t).Deserialize(s);
        }

        /// <summary>Writes o as XML of type t to path.</summary>
        public static void SendObjectToFile(object o, Type t, string path)
        {
            using (StreamWriter w = new StreamWriter(LocalPath(path)))
            {
                new XmlSerializer(t).Serialize(w, o);
            }
        }

        /// <summary>Copies src to dst, making the folders of dst and replacing a read-only dst.</summary>
        public static void CopyOverwriteFullPath(string src, string dst)
        {
            string target = LocalPath(dst);
            string dir = Path.GetDirectoryName(target);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            if (File.Exists(target)) ClearReadOnlyFlag(target);
            File.Copy(LocalPath(src), target, true);
        }

        public static void ClearReadOnlyFlag(string path)
        {
            string local = LocalPath(path);
            FileAttributes a = File.GetAttributes(local);
            if ((a & FileAttributes.ReadOnly) != 0)
            {
                File.SetAttributes(local, a & ~FileAttributes.ReadOnly);
            }
        }

        public static void DeleteReadOnlyFile(string path)
        {
            if (!File.Exists(LocalPath(path))) return;
            ClearReadOnlyFlag(path);
            File.Delete(LocalPath(path));
        }

        /// <summary>
        /// Writes TestInfo.txt: one line "ID|Name|Reference|Description" for each test of
        /// configDir\tests.xml that is not hidden.
        /// </summary>
        public static void MakeTestInfoFile(string configDir, string outFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(LocalPath(configDir), "tests.xml"));
            StringBuilder sb = new StringBuilder("ID|Name|Reference|Description" + Environment.NewLine);
            foreach (XmlElement header in doc.GetElementsByTagName("Header"))
            {
                if (mChildText(header, "Hidden") == "true") continue;
                sb.Append(mChildText(header, "ID") + "|" + mChildText(header, "Name") + "|" + mChildText(header, "Reference") + "|"
                    + mOneLine(mChildText(header, "Description")) + Environment.NewLine);
            }
            File.WriteAllText(LocalPath(outFile), sb.ToString());
        }

        /// <summary>
        /// Writes InstrumentInfo.txt: one line "Name|Address" for each instrument declared in
        /// configDir\devices.xml.
        /// </summary>
        public static void MakeInstrumentInfoFile(string configDir, string outFile)
        {
            StringBuilder sb = new StringBuilder("Name|Address" + Environment.NewLine);
            if (File.Exists(Path.Combine(LocalPath(configDir), "devices.xml")))
            {
                TestStepLib.SiclDevices.DeviceFile devices = (TestStepLib.SiclDevices.DeviceFile)GetObjectFromFile(
                    typeof(TestStepLib.SiclDevices.DeviceFile), configDir, "devices.xml");
                foreach (TestStepLib.SiclDevices.DeviceEntry device in devices.Devices ?? new TestStepLib.SiclDevices.DeviceEntry[0])
                {
                    sb.Append(device.Name + "|" + device.Address + Environment.NewLine);
                }
            }
            File.WriteAllText(LocalPath(outFile), sb.ToString());
        }

        private static string mChildText(XmlElement e, string name)
        {
            XmlElement c = e[name];
            return c == null ? "" : c.InnerText.Trim();
        }

        private static string mOneLine(string s)
        {
            return s.Replace("\r", " ").Replace("\n", " ");
        }

        /// <summary>The path with the separators of this machine.</summary>
        internal static string LocalPath(string path)
        {
            if (path == null || Path.DirectorySeparatorChar == '\\') return path;
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        #endregion

        #region Program and windows

        /// <summary>Opens a file, program or URL; waits for it to end when wait is set.</summary>
        public static void Launch(string file, string workingDir, bool wait, bool useShell)
        {
            ProcessStartInfo info = new ProcessStartInfo(file);
            info.UseShellExecute = useShell;
            if (!string.IsNullOrEmpty(workingDir) && Directory.Exists(LocalPath(workingDir)))
            {
                info.WorkingDirectory = LocalPath(workingDir);
            }
            Process p = Process.Start(info);
            if (wait && p != null)
            {
                p.WaitForExit();
            }
        }

        /// <summary>Draws the user's attention to the program (the system's exclamation sound).</summary>
        public static void AttentionBeep()
        {
            SystemSounds.Exclamation.Play();
        }

        /// <summary>Brings the window with this handle to the front.</summary>
        public static void RaiseWindow(IntPtr hwnd)
        {
            Control c = Control.FromHandle(hwnd);
            Form f = c == null ? null : c.FindForm();
            if (f == null) return;
            if (f.WindowState == FormWindowState.Minimized) f.WindowState = FormWindowState.Normal;
            f.BringToFront();
            f.Activate();
        }

        /// <summary>Shows the scope's own screen: the program's main window steps back.</summary>
        public static void RaiseScope()
        {
            if (sMainGui != null) sMainGui.SendToBack();
        }

        /// <summary>Gives memory back after a large job.</summary>
        public static void ReduceMemoryFootprint()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>Sets the label's height to that of its wrapped text.</summary>
        public static void AutoHeightLabel(Label label)
        {
            using (Graphics g = label.CreateGraphics())
            {
                SizeF size = g.MeasureString(label.Text, label.Font, label.Width);
                label.Height = (int)Math.Ceiling(size.Height) + label.Padding.Vertical;
            }
        }

        public static string MakeMcrVersionErrorString(string requiredVersion, string installedVersion)
        {
            return "This application needs version " + requiredVersion + " of the MATLAB Compiler Runtime, but version "
                + installedVersion + " is installed.\n\nMeasurements that use MATLAB may fail. Please install the required version.";
        }

        /// <summary>
        /// Marks a setter that exists only for the XML serializer: in a debug build it asserts
        /// that the caller is the serializer reading a report.
        /// </summary>
        [Conditional("DEBUG")]
        public static void AssertSerializingReport()
        {
            foreach (StackFrame frame in new StackTrace(1, false).GetFrames())
            {
                MethodBase m = frame.GetMethod();
                string ns = (m == null || m.DeclaringType == null) ? "" : m.DeclaringType.Namespace ?? "";
                if (ns.StartsWith("System.Xml.Serialization") || ns.StartsWith("Microsoft.Xml.Serialization"))
                {
                    return;
                }
            }
            Debug.WriteLine("Report property set outside of deserialization");
        }

        public static string CopyString(string s)
        {
            return s == null ? null : string.Copy(s);
        }

        /// <summary>The items of a that are not in b.</summary>
        public static List<int> DifferenceList(List<int> a, List<int> b)
        {
            return a.FindAll(delegate(int i) { return !b.Contains(i); });
        }

        #endregion

        #region Scope

        /// <summary>Puts the scope in a known state without a full default set-up.</summary>
        public static void DoScopeLightweightDefault(Sicl scope)
        {
            scope.Output("*CLS");
            scope.Output(":SYSTem:HEADer OFF");
            scope.Output(":RUN");
        }

        /// <summary>Saves the scope's set-up (:SYSTem:SETup?) to file; RestoreScopeSetup sends it back.</summary>
        public static void SaveScopeSetup(Sicl scope, string file)
        {
            scope.Output(":SYSTem:SETup?");
            byte[] block = ReadBlock(scope);
            scope.ReadBinary(1);
            File.WriteAllBytes(LocalPath(file), block);
            sSavedSetupFile = file;
        }

        /// <summary>Sends the set-up saved by SaveScopeSetup back to the scope.</summary>
        public static void RestoreScopeSetup(Sicl scope)
        {
            if (sSavedSetupFile == null) return;
            byte[] setup = File.ReadAllBytes(LocalPath(sSavedSetupFile));
            string len = setup.Length.ToString();
            scope.Output(":SYSTem:SETup #" + len.Length + len + Encoding.ASCII.GetString(setup));
        }

        /// <summary>Reads an IEEE 488.2 definite-length block (#&lt;n&gt;&lt;length&gt;&lt;data&gt;).</summary>
        internal static byte[] ReadBlock(Sicl io)
        {
            while (io.ReadByte() != (byte)'#')
            {
            }
            int digits = io.ReadByte() - '0';
            int length = int.Parse(io.ReadString(digits));
            return io.ReadBinary(length);
        }

        /// <summary>The scaling of source's waveform data: value = code * yInc + yOrg, time = index * xInc + xOrg.</summary>
        public static void GetVoltageConversionFactors(string source, Sicl io, ref double yInc, ref double yOrg, ref double xInc, ref double xOrg)
        {
            io.Output(":WAVeform:SOURce " + source);
            yInc = io.QueryDouble(":WAVeform:YINCrement?");
            yOrg = io.QueryDouble(":WAVeform:YORigin?");
            xInc = io.QueryDouble(":WAVeform:XINCrement?");
            xOrg = io.QueryDouble(":WAVeform:XORigin?");
        }

        #endregion
    }
}
