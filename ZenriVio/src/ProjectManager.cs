/*
 * Manages a working project directory (Settings.ProjectDir) and moves projects between it and a
 * user-chosen project directory. New empties the working directory and writes a fresh
 * Project.proj. Save rewrites that file, copies the working tree to the user directory and renames
 * the copy. Load validates a project file (XML first, then the legacy one-line form), asks
 * AppEventConnector for access, checks data format and may offer conversion, then copies the
 * project into the working directory and restores its limit set. AppInfo, AppEventConnector and
 * ComplianceReporter must be assigned before these calls, because MakeProjectFile and the load and
 * save paths dereference them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;

using Agilent.Velmevio.AppFW.Remote;
using ZenriVio.Events;
using System.Text;
using System.Xml;
using System.Reflection;
using TestStepLib;
using TestStepLib.Objects;
using TestStepLib.Transforms;
using ZenriVio.Framework;
using AgtAppUtilClass.Utilities;
using AgtAppUtilClass;
using ProjectAccess = TestStepLib.Objects.ProjectAccess;

namespace ZenriVio
{
	public class ProjectManager
	{
        /// <summary>
        /// Validation result for one project file. The defaults mean invalid, an empty name and
        /// versions 0.0.
        /// </summary>
        private class ProjectInfo
        {
            public bool Valid = false;
            public string ApplicationName = "";
            public System.Version ApplicationVersion = new Version();
            /// <summary>
            /// Filled from the SupportLayer element only when fileFormat is 2 or more, and passed
            /// to the ASL verifier delegate in CheckDataCharacteristics.
            /// </summary>
            public System.Version AslVersion = new Version();
            public ProjectAccess ProjectAccess;
            /// <summary>
            /// Set to true when the user answers Yes to the conversion prompt. In Load it stops a
            /// Stale project from being forced to ReadOnly.
            /// </summary>
            public bool ConversionRequested = false;
            public string ReadOnlyReason = "";
        }

        public enum LoadStatus
        {
            NotLoaded,
            LoadedConversionRequired,
            LoadedNoChangesRequired
        };

        #region "constants"
        /// <summary>
        /// Written as the fileFormat attribute. ValidateProjectFileXml reads the application name
        /// only for format 1 or higher, and the SupportLayer version only for 2 or higher.
        /// </summary>
        private const int PROJECT_FILE_FORMAT = 2;
        private const string XML_ELEMENT_PROJECT = "Project";
        private const string XML_ATTRIBUTE_PROJECT_FILE_FORMAT = "fileFormat";
        private const string XML_ELEMENT_FRAMEWORK = "Framework";
        private const string XML_ATTRIBUTE_VERSION = "version";
        private const string XML_ELEMENT_SL = "SupportLayer";
        private const string XML_ELEMENT_APPLICATION = "Application";
        private const string XML_ATTRIBUTE_APPLICATION_NAME = "name";
        public const string SCRATCH_PAD = "Project";
        /// <summary>
        /// Name of the subdirectory that New creates under the working directory and that Load
        /// copies from the project source.
        /// </summary>
        public const string SCRATCH_PAD_APP = "app";
        /// <summary>
        /// The READ_ONLY text and the REASON texts below are joined by mMakeReadOnlyReason as
        /// READ_ONLY, CRLF, then one reason.
        /// </summary>
        public const string READ_ONLY = "This is project is being treated as read-only.";
        public const string READ_ONLY_REASON_INCOMPATIBLE = "Reason: It was created by a previous, incompatible version of this application.";
        public const string READ_ONLY_REASON_DIFFERENT_LIMITS = "Reason: It contains results evaluated with different compliance limits.";
        public const string READ_ONLY_REASON_CORRUPT = "Reason: There is a problem with one of its components.";
        /// <summary>
        /// An empty marker file in ProjectDir whose existence alone signals unsaved results.
        /// mGetNonProjFileNames leaves it out of the saved-name list, and Save deletes the copy
        /// that lands in the target.
        /// </summary>
        private const string UNSAVED_RESULTS_INDICATOR_FILENAME = "unsavedresults";
        #endregion

        #region "properties"
        internal AppInfo AppInfo
        {
            get { return mAppInfo; }
            set { mAppInfo = value; }
        }
        internal ComplianceReporter ComplianceReporter
        {
            get { return mComplianceReporter; }
            set { mComplianceReporter = value; }
        }
        internal AppEventConnector AppEventConnector
        {
            get { return mAppEventConnector; }
            set { mAppEventConnector = value; }
        }
        /// <summary>
        /// This getter and the two below read mLoadedProjectInfo, which New and Load replace and
        /// CheckDataCharacteristics assigns directly.
        /// </summary>
        internal string ApplicationName
        {
            get { return mLoadedProjectInfo.ApplicationName; }
        }
        internal ProjectAccess Access
        {
            get { return mLoadedProjectInfo.ProjectAccess; }
        }
        internal string ReadOnlyReason
        {
            get { return mLoadedProjectInfo.ReadOnlyReason; }
        }
        /// <summary>
        /// Always ProjectDir\Project.proj. MakeProjectFile writes here, and Load moves or renames
        /// incoming project files to this name.
        /// </summary>
        public string ScratchPadProjectPathFileName
        {
            get
            {
                return System.IO.Path.Combine(Settings.GetInstance().ProjectDir, "Project.proj");
            }
        }
        public bool ConversionRequested
        {
            get { return mLoadedProjectInfo.ConversionRequested; }
        }
        /// <summary>
        /// The delegate maps the project's SupportLayer version to a
        /// DataFormatConverter.Characteristic. When it is not set, CheckDataCharacteristics treats
        /// the support layer as CurrentFormat.
        /// </summary>
        public AslProjectVerifier AslProjectVerifier
        {
            set { mAslProjectVerifier = value; }
        }
        /// <summary>
        /// Static check for the marker file in the current ProjectDir. Load combines it with the
        /// source location to decide whether to keep the working copy.
        /// </summary>
        internal static bool UnsavedResultsExist
        {
            get { return System.IO.File.Exists(GetUnsavedResultsIndicatorFullPath()); }
        }
        public bool RestoreSavedTestSelection
        {
            get { return mRestoreSavedTestSelection; }
            set { mRestoreSavedTestSelection = value; }
        }

        /// <summary>
        /// Assigning through this setter also sets the global Settings.ReadOnly flag: any access
        /// other than ReadAndWrite marks the application read-only. CheckDataCharacteristics writes
        /// the field directly and does not update the flag.
        /// </summary>
        private ProjectInfo LoadedProjectInfo
        {
            set
            {
                mLoadedProjectInfo = value;
                Settings.GetInstance().ReadOnly = !(mLoadedProjectInfo.ProjectAccess == ProjectAccess.ReadAndWrite);
            }
        }

        /// <summary>
        /// Falls back to DefaultDocumentsDir when UserProjectBaseDir is null or empty.
        /// </summary>
        public string ProjectPath
        {
            get
            {
                if (string.IsNullOrEmpty(TestStepLib.Settings.GetInstance().UserProjectBaseDir))
                {
                    return TestStepLib.Settings.GetInstance().DefaultDocumentsDir;
                }
                else
                {
                    return TestStepLib.Settings.GetInstance().UserProjectBaseDir;
                }
            }
        }
        #endregion

        #region "variables"
        /// <summary>
        /// Starts as a default ProjectInfo so the getters above have an object to read before any
        /// load.
        /// </summary>
        private ProjectInfo mLoadedProjectInfo = new ProjectInfo();
        private AppInfo mAppInfo;
        private ComplianceReporter mComplianceReporter;
        private AppEventConnector mAppEventConnector;
        private bool mRestoreSavedTestSelection = true;
        private AslProjectVerifier mAslProjectVerifier;
        #endregion

        /// <summary>
        /// Created when the type initializes. The constructor is still public, so separately
        /// constructed instances carry their own state.
        /// </summary>
        private static ProjectManager sInstance = new ProjectManager();
        public static ProjectManager Instance
        {
            get
            {
                return sInstance;
            }
        }

		public ProjectManager()
		{
		}

        #region "Internals"
        /// <summary>
        /// Creates ProjectDir if it is missing. Directory.CreateDirectory also creates any missing
        /// parent directories.
        /// </summary>
        internal static void Initialize()
        {
            if (!System.IO.Directory.Exists(Settings.GetInstance().ProjectDir))
            {
                System.IO.Directory.CreateDirectory(Settings.GetInstance().ProjectDir);
            }
        }

        internal void New()
        {
            string projectPath = Settings.GetInstance().ProjectDir;
            
            // The one-argument overload deletes everything inside projectPath but keeps
            // projectPath itself. It returns early if the directory does not exist, which is why
            // it is created again next.
            BlastDirectoryTree(projectPath);

            System.IO.Directory.CreateDirectory(projectPath);
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(projectPath, SCRATCH_PAD_APP));
            // A new project is always read/write. Its name falls back to "Unknown" when AppInfo or
            // its internal name is null or empty.
            ProjectInfo projectInfo = new ProjectInfo();
            projectInfo.ApplicationName = "Unknown";
            projectInfo.ProjectAccess = ProjectAccess.ReadAndWrite;
            if ((mAppInfo != null) && (mAppInfo.InternalAppName != null) && ("" != mAppInfo.InternalAppName))
            {
                projectInfo.ApplicationName = mAppInfo.InternalAppName;
            }
            // Assigned through the property so Settings.ReadOnly is cleared before the project
            // file is written.
            LoadedProjectInfo = projectInfo;
            // MakeProjectFile reads mAppInfo's version strings, so AppInfo must be set even though
            // the check above tolerates null.
            MakeProjectFile();
            
            mComplianceReporter.CopyDistribFiles(TestStepLib.Settings.GetInstance().ReportFilesDir);
        }

        internal void Save()
        {
            // Order matters: listeners are notified, Project.proj is rewritten and run data is
            // saved into the working directory before anything is copied out.
            mAppEventConnector.SavingProject();
            MakeProjectFile();
            TestStepLib.Objects.RunMgr.I.Save();

            string projSourcePath = TestStepLib.Settings.GetInstance().ProjectDir;
            string projTargetPath = TestStepLib.Settings.GetInstance().UserProjectDir;

            int maxLength = 0;
            maxLength = FileUtils.GetLongestCopiedFileFullPath(projSourcePath, projTargetPath);

            // This check runs before anything in the target is touched. For example, a longest
            // path of 265 gives excessLength 6 and the text "6 characters"; 260 gives "1
            // character".
            if (maxLength > 259)
            {
                int excessLength = maxLength - 259;
                string s = excessLength == 1 ? string.Empty : "s";
                string msg = "One or more files to be copied to target directory:\n\t"
                    + projTargetPath + "\n\nwould exceed the operating system's maximum file path length by " + excessLength + " character" + s + ".\n\nPlease retry saving the project using a shorter target directory.";
                throw new System.IO.PathTooLongException(msg);
            }
            
            string reportTargetSubdir = System.IO.Path.Combine(projTargetPath, "report_files");
            string indexPathFileName = System.IO.Path.Combine(projTargetPath, FileIndex.PROJECT_FILE_INDEX_FILENAME);
            string projName = TestStepLib.Settings.GetInstance().UserProjectName + ".proj";
            string scratchPadPathFileName = System.IO.Path.Combine(projTargetPath, projName);

            // Lower-cased names of the top-level working files except any .proj and the marker,
            // plus the final project file name.
            List<string> list = mGetNonProjFileNames(projSourcePath);
            list.Add(projName);
            try
            {
                // Empties the target report_files directory but keeps the directory. A
                // DirectoryNotFoundException is ignored so that saving to a new location proceeds.
                BlastDirectoryTree(reportTargetSubdir);
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                
            }
            // The index at the target is given the names about to be saved, and DeleteFiles runs
            // before the copy. It therefore acts on the target as it stood before this save.
            FileIndex index = new FileIndex(indexPathFileName);
            index.AddRange(list);
            index.DeleteFiles();

            // Copies the whole working tree, including Project.proj and any marker file. The two
            // statements after the log copy deal with those two files.
            CopyDirectoryTree(projSourcePath, projTargetPath);

            // CreateDirectory returns the existing directory when it is already there, so repeated
            // saves reuse the same log folder.
            string appLogTargetSubdir = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(projTargetPath, "log")).FullName;
            CopyDirectoryTree(TestStepLib.Settings.GetInstance().ApplicationDataLogDir, appLogTargetSubdir);

            // File.Move does not overwrite, so this relies on no <UserProjectName>.proj remaining
            // in the target at this point.
            System.IO.File.Move(this.mMakeScratchPadPathFileName(projTargetPath), scratchPadPathFileName);
            System.IO.File.Delete(System.IO.Path.Combine(projTargetPath, UNSAVED_RESULTS_INDICATOR_FILENAME));
            index.AddRange(list);
            // Once the target holds the saved copy, the working directory's marker is removed.
            ClearUnsavedResultsIndicator();
        }



        /// <summary>
        /// Throws when the file is missing or fails validation; a missing file reports an empty
        /// application name and version 0.0. Returns false when the user cancels conversion, the
        /// project has a newer format, or its stored limit set is invalid. The last case happens
        /// after the files have already been copied.
        /// </summary>
        internal bool Load(ZenriVio.TestHarness testHarness, string projectFile, TestStepLib.ComplianceReporter tempReporter, TestStepLib.Objects.TestLimitSet activeTestLimitSet)
        {
            ProjectInfo projectInfo = new ProjectInfo();
            if (System.IO.File.Exists(projectFile))
            {
                projectInfo = this.ValidateProjectFile(projectFile);
            }

            if(!projectInfo.Valid)
            {
                string invalidErrorMsg = "Project file:\n\tCreated by application: " + projectInfo.ApplicationName + "\n\tVersion: " + projectInfo.ApplicationVersion.ToString();
                throw new System.Exception(invalidErrorMsg);
            }

            
            // The connector decides access from the stored application version. Anything short of
            // ReadAndWrite is given the incompatible reason.
            projectInfo.ProjectAccess = AppEventConnector.LoadingProject(projectInfo.ApplicationVersion);
            if (projectInfo.ProjectAccess != ProjectAccess.ReadAndWrite)
            {
                projectInfo.ReadOnlyReason = mMakeReadOnlyReason(READ_ONLY_REASON_INCOMPATIBLE);
            }

            System.IO.FileInfo fileInfo = new System.IO.FileInfo(projectFile);
            
            // The directory that holds the project file, rebuilt from its parent and name. For
            // example, C:\Work\Proj1\Proj1.proj gives C:\Work\Proj1.
            string projectSourcePath =  System.IO.Path.Combine(fileInfo.Directory.Parent.FullName, fileInfo.Directory.Name);
            // True only when reopening the working directory itself while the marker exists. In
            // that case the working files are kept instead of being replaced.
            bool restoringUnsavedResults =(projectSourcePath == Settings.GetInstance().ProjectDir) && UnsavedResultsExist;
            
            DataFormatConverter.Characteristic mCharacteristic;
            // With NoAccess the data check is skipped and the characteristic is forced to Invalid.
            // Otherwise a false result from CheckDataCharacteristics ends the load before any file
            // is touched.
            if (projectInfo.ProjectAccess != ProjectAccess.NoAccess)
            {
                bool isAppReadWrite = (ProjectAccess.ReadAndWrite) == (projectInfo.ProjectAccess);
                bool dataCompatibilityOk = CheckDataCharacteristics(fileInfo, projectInfo, projectSourcePath, isAppReadWrite, out mCharacteristic);
                if (!dataCompatibilityOk)
                {
                    return false;
                }
            }
            else
            {
                mCharacteristic = DataFormatConverter.Characteristic.Invalid;
            }
            // Invalid and Stale adjust access and then jump into the shared Unknown/CurrentFormat
            // path. The default branch throws for any value not listed.
            switch (mCharacteristic)
            {
                case DataFormatConverter.Characteristic.Invalid:
                    projectInfo.ReadOnlyReason = mMakeReadOnlyReason(READ_ONLY_REASON_INCOMPATIBLE);
                    projectInfo.ProjectAccess = ProjectAccess.NoAccess;
                    goto case DataFormatConverter.Characteristic.Unknown;
                // A Stale project opens read-only unless the user accepted conversion. With Yes,
                // the access granted by the connector is left as it was.
                case DataFormatConverter.Characteristic.Stale:
                    if (!projectInfo.ConversionRequested)
                    {
                        projectInfo.ReadOnlyReason = mMakeReadOnlyReason(READ_ONLY_REASON_INCOMPATIBLE);
                        projectInfo.ProjectAccess = ProjectAccess.ReadOnly;
                    }
                    goto case DataFormatConverter.Characteristic.Unknown;
                default:
                    throw new ArgumentOutOfRangeException("Unknown DataFormatConverter.Characteristic");
                case DataFormatConverter.Characteristic.CurrentFormat:
                case DataFormatConverter.Characteristic.Unknown:

                    // Results held by the reporter are cleared before the working files are
                    // replaced.
                    ComplianceReporter.ClearResults(false);

                   
                    // CopyDirectoryTree returns silently when a source subdirectory is missing, so
                    // projects without report_files, app or sl still load.
                    if (!restoringUnsavedResults)
                    {
                        BlastDirectoryTree(Settings.GetInstance().ProjectDir);

                        string reportSourceSubdir = System.IO.Path.Combine(projectSourcePath, "report_files");
                        CopyDirectoryTree(reportSourceSubdir, Settings.GetInstance().ReportFilesDir);

                        string appSourceSubdir = System.IO.Path.Combine(projectSourcePath, SCRATCH_PAD_APP);
                        CopyDirectoryTree(appSourceSubdir, Settings.GetInstance().ProjectAppDir);
                        string slSourceSubdir = System.IO.Path.Combine(projectSourcePath, "sl");
                        CopyDirectoryTree(slSourceSubdir, Settings.GetInstance().ProjectSLDir);
                        

                        
                        // With an index, only the listed files are copied, each flattened to its
                        // file name in the working root. For example, "report.dat" maps to
                        // ProjectDir\report.dat, while "..\x.dat" resolves outside
                        // projectSourcePath and is skipped. File.Copy here does not overwrite, so
                        // an index that names the same file twice throws.
                        string indexFilePath = System.IO.Path.Combine(projectSourcePath, FileIndex.PROJECT_FILE_INDEX_FILENAME);
                        if (System.IO.File.Exists(indexFilePath))
                        {
                            using (System.IO.StreamReader sr = new System.IO.StreamReader(indexFilePath))
                            {
                                while (!sr.EndOfStream)
                                {
                                    string sourcefilePathFileName = System.IO.Path.Combine(projectSourcePath,sr.ReadLine());
                                    if (!IsPathInsideDirectory(sourcefilePathFileName, projectSourcePath))
                                    {
                                        continue;
                                    }
                                    System.IO.File.Copy(sourcefilePathFileName, System.IO.Path.Combine(Settings.GetInstance().ProjectDir, System.IO.Path.GetFileName(sourcefilePathFileName)));
                                }
                            }

                            // If ReportDir already holds a file named like the opened project, it
                            // becomes the working Project.proj. Otherwise the opened file is
                            // copied into ReportDir as Project.proj.
                            string reportDirProjFilePathFileName = System.IO.Path.Combine(Settings.GetInstance().ReportDir, System.IO.Path.GetFileName(projectFile));
                            if (System.IO.File.Exists(reportDirProjFilePathFileName))
                            {
                                System.IO.File.Move(reportDirProjFilePathFileName,ScratchPadProjectPathFileName);
                            }
                            else
                            {
                                System.IO.File.Copy(projectFile, System.IO.Path.Combine(Settings.GetInstance().ReportDir, System.IO.Path.GetFileName(ScratchPadProjectPathFileName)));
                            }
                        }
                        else//older project
                        {
                            // Without an index, every top-level file is copied. The copied project
                            // file is then renamed to Project.proj unless it already has exactly
                            // that name; the comparison is case-sensitive.
                            string[] filePathFileNamesToCopy = System.IO.Directory.GetFiles(projectSourcePath);

                            foreach (string sourcefilePathFileName in filePathFileNamesToCopy)
                            {
                                System.IO.File.Copy(sourcefilePathFileName, System.IO.Path.Combine(Settings.GetInstance().ProjectDir, System.IO.Path.GetFileName(sourcefilePathFileName)));
                            }

                            string legacyProjPathFileName = System.IO.Path.Combine(Settings.GetInstance().ProjectDir, fileInfo.Name);

                            if (legacyProjPathFileName != ScratchPadProjectPathFileName)
                            {
                                System.IO.File.Move(legacyProjPathFileName, ScratchPadProjectPathFileName);
                            }
                        }
                    }

                    // Clears read-only and other attributes on every copied file before the file
                    // manager loads the directory.
                    MakeTreeWriteable(TestStepLib.Settings.GetInstance().ProjectDir);
                    bool retValue = TestStepLib.AteFileManager.Instance.Load(TestStepLib.Settings.GetInstance().ProjectDir);
                    // A failed load only demotes ReadAndWrite to ReadOnly with the corrupt reason.
                    // ReadOnly and NoAccess stay as they are.
                    if (!retValue && (ProjectAccess.ReadAndWrite == projectInfo.ProjectAccess))
                    {
                        AgtAppUtilClass.UserMsg.Tell("There was a problem restoring the files database. Project access will be read-only.", AgtAppUtilClass.UserMsg.EMsgType.Warning);
                        projectInfo.ProjectAccess = ProjectAccess.ReadOnly;
                        projectInfo.ReadOnlyReason = mMakeReadOnlyReason(READ_ONLY_REASON_CORRUPT);
                    }

                   
                    // The user project settings, the loaded info and the marker change only when a
                    // different project was opened. When restoring, mLoadedProjectInfo keeps
                    // whatever CheckDataCharacteristics last stored.
                    if (!restoringUnsavedResults)
                    {
                        Settings.GetInstance().UserProjectBaseDir = fileInfo.Directory.Parent.FullName;
                        Settings.GetInstance().UserProjectDir = System.IO.Path.Combine(fileInfo.Directory.Parent.FullName, fileInfo.Directory.Name);
                        Settings.GetInstance().UserProjectName = System.IO.Path.GetFileNameWithoutExtension(projectFile);
                        LoadedProjectInfo = projectInfo;
                        ClearUnsavedResultsIndicator();
                    }
                    // Rewrites Project.proj so it carries the current format number and versions.
                    MakeProjectFile();
                  
                    // A limit set file stored in the working directory takes priority. An official
                    // name is activated by that name; any other set is activated from the standard
                    // file name inside ProjectDir.
                    string tmpActiveLimitSetPathName = System.IO.Path.Combine(TestStepLib.Settings.GetInstance().ProjectDir, LimitModel.ACTIVE_LIMITSET_STANDARD_FILENAME);
                    if (ProjectAccess.NoAccess != projectInfo.ProjectAccess)
                    {
                        if (System.IO.File.Exists(tmpActiveLimitSetPathName))
                        {
                            ActivateLimitSetOptions activateOptions = new ActivateLimitSetOptions();
                            TestLimitSet projectLimitSet = LimitModel.GetLimitSet(tmpActiveLimitSetPathName);
                            if (projectLimitSet.IsValid)
                            {
                                bool isOfficial = LimitModel.IsOfficial(projectLimitSet.Name);
                                activateOptions.Type = isOfficial ? LimitSetType.OFFICIAL : LimitSetType.FILE;
                                activateOptions.Name = isOfficial ? projectLimitSet.Name : LimitModel.ACTIVE_LIMITSET_STANDARD_FILENAME;
                                activateOptions.Path = TestStepLib.Settings.GetInstance().ProjectDir;
                                testHarness.ActivateLimitSet(activateOptions);
                            }
                            else
                            {
                                AgtAppUtilClass.UserMsg.Tell("The compliance limit set found in this project is not valid.", AgtAppUtilClass.UserMsg.EMsgType.Error);
                                return false;
                            }
                        }
                        else if (activeTestLimitSet.IsValid)
                        {
                            if (string.IsNullOrEmpty(tempReporter.LimitSetName))
                            {
                                Settings.LimitSetName = "(Legacy)";
                            }
                            string reportPathFileName = System.IO.Path.Combine(TestStepLib.Settings.GetInstance().ProjectDir, "report.dat");
                            tempReporter.DoLoadReport(ApplicationName, reportPathFileName, true);
                            List<TestIdLimitsPair> list = tempReporter.GetTestIdsAndLimits();
                            bool areCompatible = LimitModel.AreResultsCompatibleWithLimitSet(list, activeTestLimitSet);
                            // Only access values numerically above ReadOnly are demoted. The
                            // property setter is used so Settings.ReadOnly follows.
                            if (!areCompatible && ((int)projectInfo.ProjectAccess) > ((int)ProjectAccess.ReadOnly))
                            {
                                projectInfo.ReadOnlyReason = mMakeReadOnlyReason(READ_ONLY_REASON_DIFFERENT_LIMITS);
                                projectInfo.ProjectAccess = ProjectAccess.ReadOnly;
                                LoadedProjectInfo = projectInfo;
                            }
                        }

                    }
                    return true;
            }
        }

        private static string mMakeReadOnlyReason(string reason)
        {
            // The result is READ_ONLY, then "\r\n", then the given reason text, with no trailing
            // newline.
            string retval = ProjectManager.READ_ONLY + "\r\n" + reason;
            return retval;
        }

        internal static void SetUnsavedResultsIndicator()
        {
            // Creating the StreamWriter creates the file, or truncates an existing one, and
            // closing it leaves an empty marker.
            System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(GetUnsavedResultsIndicatorFullPath());
            streamWriter.Close();
        }

        internal static void ClearUnsavedResultsIndicator()
        {
            // Deletes only when the marker exists. After a save, the marker inside the target is
            // removed separately.
            if (UnsavedResultsExist)
            {
                System.IO.File.Delete(GetUnsavedResultsIndicatorFullPath());
            }
        }
#endregion

        #region "Privates"
        private static bool IsPathInsideDirectory(string path, string directory)
        {
            // Appends exactly one separator so that C:\proj does not match C:\project2\a. The path
            // of the directory itself returns false, and the comparison ignores case.
            string fullDirectory = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullDirectory, StringComparison.OrdinalIgnoreCase);
        }

        private string mMakeScratchPadPathFileName(string targetPath)
        {
            // Gives the same file name as ScratchPadProjectPathFileName, but under any directory.
            // Save uses it to find the copied file in the target.
            return System.IO.Path.Combine(targetPath, "Project.proj");
        }



        /// <summary>
        /// Scans only the top level of sourcePath. It drops any .proj file and the marker
        /// (case-insensitive) and returns the remaining file names in lower case, without paths.
        /// </summary>
        private static List<string> mGetNonProjFileNames(string sourcePath)
        {
            List<string> retVal = new List<string>();
            string[] pathFileNames = System.IO.Directory.GetFiles(sourcePath);
            foreach (string pathFileName in pathFileNames)
            {
                if (!
                        (System.IO.Path.GetExtension(pathFileName).ToLower() == ".proj" 
                         || System.IO.Path.GetFileName(pathFileName).ToLower() == UNSAVED_RESULTS_INDICATOR_FILENAME.ToLower())
                    ) //exclude copying scratchpad proj and unsaved results indicator file
                {
                    retVal.Add(System.IO.Path.GetFileName(pathFileName).ToLower());
                }
            }
            return retVal;
        }

        private static string GetUnsavedResultsIndicatorFullPath()
        {
            return System.IO.Path.Combine(TestStepLib.Settings.GetInstance().ProjectDir, UNSAVED_RESULTS_INDICATOR_FILENAME);
        }

        /// <summary>
        /// Combines the ASL verifier's verdict with the format found in the data files.
        /// appReportsCompatibility is true only when the connector granted ReadAndWrite. Unknown
        /// throws, Compatible means a newer format and returns false, and Cancel returns false;
        /// every other outcome stores projectInfo directly in mLoadedProjectInfo and rewrites
        /// Project.proj.
        /// </summary>
        private bool CheckDataCharacteristics(System.IO.FileInfo fileInfo, ProjectInfo projectInfo, string srcPath, bool appReportsCompatibility, out DataFormatConverter.Characteristic combinedCharacteristic)
        {
            DataFormatConverter.Characteristic aslCharacteristic = DataFormatConverter.Characteristic.CurrentFormat;
            if (this.mAslProjectVerifier != null)
            {
                aslCharacteristic = this.mAslProjectVerifier(projectInfo.AslVersion);
            }

            String dataCharacteristicMessage = string.Empty;
            DataFormatConverter.Characteristic dataCharacteristic =
                TestStepLib.Transforms.DataFormatConverter.GetDataCharacteristicsFromFile(projectInfo.ApplicationName, srcPath, ref dataCharacteristicMessage);
            
            combinedCharacteristic = DataFormatConverter.CombineCharacteristics(aslCharacteristic, dataCharacteristic);
            switch (combinedCharacteristic)
            {
                case DataFormatConverter.Characteristic.Unknown:
                    throw new NotSupportedException("Unrecognized project format.");
                case DataFormatConverter.Characteristic.Stale:
                    // A Stale project that is not read/write gets no prompt and is accepted. Load
                    // then makes it read-only.
                    if (!appReportsCompatibility)
                    {
                        goto default;
                    }
                    // The backup goes beside the project directory. For example, srcPath
                    // C:\Work\Proj1 gives C:\Work\Backups_LegacyFormat\Proj1_<time>, with '/' and
                    // ':' in the local time text replaced by '_'.
                    string backupPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(srcPath), "Backups_LegacyFormat");
                    string backupPathFileName = System.IO.Path.Combine(backupPath, fileInfo.Directory.Name + "_" + DateTime.Now.ToString().Replace('/', '_').Replace(':', '_'));
                    
                    string caption = "Project Requires Conversion";
                    
                    string message = string.Format("This project was saved using a previous version of this application that is incompatible with this version. \n\nSelect 'Yes' to convert the project to the current version.\n1. Original project will be backed up to:\n\t{0}\n2. Converted project will have these characteristics:\n{1}\n\nSelect 'No' to open the project as Read-Only", backupPathFileName, dataCharacteristicMessage);

                    // The default button is No (Button2). Yes backs up the whole source tree
                    // before continuing, No continues without conversion, and Cancel or any other
                    // answer aborts the load.
                    DialogResult result = AgtAppUtilClass.UserMsg.Ask(message, caption, MessageBoxButtons.YesNoCancel, MessageBoxDefaultButton.Button2 );
                    if (result == DialogResult.Yes)
                    {
                        projectInfo.ConversionRequested = true;
                        CopyDirectoryTree(srcPath, backupPathFileName);
                        goto default;
                    }
                    if (result == DialogResult.No)
                    {
                        projectInfo.ConversionRequested = false;
                        goto default;
                    }
                    return false;
                case DataFormatConverter.Characteristic.Compatible:
                    AgtAppUtilClass.UserMsg.Tell("This project was saved using a newer version of this application and is incompatible with this version.\n\nPlease upgrade the application to the latest version.", AgtAppUtilClass.UserMsg.EMsgType.Warning);
                    return false;
                case DataFormatConverter.Characteristic.CurrentFormat:
                default:
                    mLoadedProjectInfo = projectInfo;
                    MakeProjectFile();
                    return true;
            }
        }

        /// <summary>
        /// Tries the XML form first, then the legacy text form. If both fail, the XML result is
        /// returned, since it may hold the parsed name used in Load's error message.
        /// </summary>
        private ProjectInfo ValidateProjectFile(string file)
        {
            ProjectInfo projectInfo = this.ValidateProjectFileXml(file);
            if (projectInfo.Valid)
            {
                return projectInfo;
            }
            else
            {
                ProjectInfo legacyInfo = this.ValidateProjectFileText(file);
                if (legacyInfo.Valid)
                {
                    return legacyInfo;
                }
            }
            return projectInfo;
        }

        /// <summary>
        /// Every exception is swallowed, including a missing element (Item(0) returns null), a
        /// non-numeric fileFormat or a malformed version. Whatever was filled in before the failure
        /// is returned. A valid name followed by a bad version stays Valid with version 0.0.
        /// </summary>
        private ProjectInfo ValidateProjectFileXml(string file)
        {
            ProjectInfo projectInfo = new ProjectInfo();
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            try
            {
                doc.Load(file);

                XmlAttributeCollection projectAttributes = doc.GetElementsByTagName(XML_ELEMENT_PROJECT).Item(0).Attributes;
                string fileFormat = projectAttributes.GetNamedItem(XML_ATTRIBUTE_PROJECT_FILE_FORMAT).Value;
                int fileFormatNumber = int.Parse(fileFormat);

                XmlAttributeCollection applicationAttributes = doc.GetElementsByTagName(XML_ELEMENT_APPLICATION).Item(0).Attributes;
                if (fileFormatNumber >= 1)
                {
                    projectInfo.ApplicationName = applicationAttributes.GetNamedItem(XML_ATTRIBUTE_APPLICATION_NAME).Value;
                    projectInfo.Valid = this.ValidateApplicationName(projectInfo.ApplicationName);
                }
                if (projectInfo.Valid)
                {
                    string appVersion = applicationAttributes.GetNamedItem(XML_ATTRIBUTE_VERSION).Value;
                    projectInfo.ApplicationVersion = new System.Version(appVersion);
                }

                // The SupportLayer version is read for format 2 and above whether or not the name
                // was accepted.
                if (fileFormatNumber >= 2)
                {
                    XmlAttributeCollection aslAttributes = doc.GetElementsByTagName(XML_ELEMENT_SL).Item(0).Attributes;
                    string aslVersion = aslAttributes.GetNamedItem(XML_ATTRIBUTE_VERSION).Value;
                    projectInfo.AslVersion = new System.Version(aslVersion);
                }
            }
            catch (Exception)
            {
            }

            return projectInfo;
        }

        /// <summary>
        /// The legacy form's first line is the application name, and a valid legacy file is given
        /// version 0.0. Errors opening the file are not caught here, but both readers are closed in
        /// finally.
        /// </summary>
        private ProjectInfo ValidateProjectFileText(string file)
        {
            ProjectInfo projectInfo = new ProjectInfo();
            System.IO.FileStream fileStream = null;
            System.IO.StreamReader projectFile = null;
            try
            {
                fileStream = System.IO.File.OpenRead(file);	//just to release handle right away
                projectFile = new System.IO.StreamReader(fileStream);
                projectInfo.ApplicationName = projectFile.ReadLine();
                projectInfo.Valid = this.ValidateApplicationName(projectInfo.ApplicationName);
                if (projectInfo.Valid)
                {
                    projectInfo.ApplicationVersion = new System.Version("0.0");
                }
            }
            finally
            {
                if (null != projectFile)
                {
                    projectFile.Close();
                }
                if (null != fileStream)
                {
                    fileStream.Close();
                }
            }
            return projectInfo;
        }

        /// <summary>
        /// A null name is compared as "Unknown". The result is false whenever AppInfo is unset.
        /// Otherwise the name must equal, case-sensitively, the long name, the internal name or one
        /// of the compatible long names from Settings.
        /// </summary>
        private bool ValidateApplicationName(string name)
        {
            bool valid = false;
            if (name == null)
            {
                name = "Unknown";
            }

            if (null != mAppInfo)
            {
                if ((mAppInfo.LongAppName != null) && (name == mAppInfo.LongAppName))
                {
                    valid = true;
                }
                else if ((mAppInfo.InternalAppName != null) && (name == mAppInfo.InternalAppName))
                {
                    valid = true;
                }

                foreach (string validName in Settings.GetInstance().GetCompatibleLongAppNames())
                {
                    if (name == validName)
                    {
                        return true;
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Overwrites Project.proj in UTF-16 with Project (fileFormat), Framework (version),
        /// SupportLayer (version) and Application (name, version) elements. The Framework version
        /// is the version of the assembly containing this class, and ValidateProjectFileXml does
        /// not read it back. The writer is closed in finally, so a failure part-way leaves a
        /// partial file.
        /// </summary>
        private void MakeProjectFile()
        {
            XmlTextWriter xmlTextWriter = null;

            try
            {
                xmlTextWriter = new XmlTextWriter(this.ScratchPadProjectPathFileName, System.Text.Encoding.Unicode);
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                xmlTextWriter.WriteStartDocument();
                xmlTextWriter.WriteStartElement(XML_ELEMENT_PROJECT);
                //attributes
                xmlTextWriter.WriteStartAttribute("", XML_ATTRIBUTE_PROJECT_FILE_FORMAT, "");
                xmlTextWriter.WriteString(PROJECT_FILE_FORMAT.ToString());
                xmlTextWriter.WriteEndAttribute();

                xmlTextWriter.WriteStartElement(XML_ELEMENT_FRAMEWORK);
                xmlTextWriter.WriteStartAttribute("", XML_ATTRIBUTE_VERSION, "");
                xmlTextWriter.WriteString(Assembly.GetExecutingAssembly().GetName().Version.ToString());
                xmlTextWriter.WriteEndAttribute();
                xmlTextWriter.WriteEndElement();//Framework end

                xmlTextWriter.WriteStartElement(XML_ELEMENT_SL);
                xmlTextWriter.WriteStartAttribute("", XML_ATTRIBUTE_VERSION, "");
                xmlTextWriter.WriteString(this.mAppInfo.InternalAslVersionString);
                xmlTextWriter.WriteEndAttribute();
                xmlTextWriter.WriteEndElement();//SupportLayer end

                xmlTextWriter.WriteStartElement(XML_ELEMENT_APPLICATION);
                xmlTextWriter.WriteStartAttribute("", XML_ATTRIBUTE_APPLICATION_NAME, "");
                xmlTextWriter.WriteString(this.ApplicationName);
                xmlTextWriter.WriteEndAttribute();
                xmlTextWriter.WriteStartAttribute("", XML_ATTRIBUTE_VERSION, "");
                xmlTextWriter.WriteString(this.mAppInfo.InternalAppVersionString);
                xmlTextWriter.WriteEndAttribute();
                xmlTextWriter.WriteEndElement();//Application end

                xmlTextWriter.WriteEndElement();//Project end
                xmlTextWriter.WriteEndDocument();
            }
            finally
            {
                if (null != xmlTextWriter)
                {
                    xmlTextWriter.Close();
                }
            }
        }
        #endregion

        #region "directory"
        private void BlastDirectoryTree(string directory)
        {
            // Passing the same path as both root and current directory makes the recursive
            // overload keep the top directory while deleting its contents.
            this.BlastDirectoryTree(directory, directory);
        }

        /// <summary>
        /// Merges Src into Dst recursively and creates Dst as needed. Files already in Dst but not
        /// in Src are kept. A missing Src does nothing, and Dst must be non-empty because its last
        /// character is read.
        /// </summary>
        private static void CopyDirectoryTree(string Src, string Dst)
        {
            if (!Directory.Exists(Src))
            {
                return;
            }


            if (Dst[Dst.Length - 1] != Path.DirectorySeparatorChar)
                Dst += Path.DirectorySeparatorChar;
            if (!Directory.Exists(Dst)) Directory.CreateDirectory(Dst);

            String[] Files = Directory.GetFileSystemEntries(Src);

            foreach (string Element in Files)
            {
                if (Directory.Exists(Element))
                    CopyDirectoryTree(Element, Dst + Path.GetFileName(Element));
                else
                {
                    // File.Copy with overwrite fails on a read-only destination, so that flag is
                    // cleared first. It is cleared again after the copy, because the copy takes
                    // the source's attributes.
                    if (System.IO.File.Exists(Dst + Path.GetFileName(Element)))
                    {
                        File.SetAttributes(Dst + Path.GetFileName(Element), File.GetAttributes(Dst + Path.GetFileName(Element)) & ~FileAttributes.ReadOnly);
                    }

                    File.Copy(Element, Dst + Path.GetFileName(Element), true);

                    if (System.IO.File.Exists(Dst + Path.GetFileName(Element)))
                    {
                        File.SetAttributes(Dst + Path.GetFileName(Element), File.GetAttributes(Dst + Path.GetFileName(Element)) & ~FileAttributes.ReadOnly);
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first: subdirectories are emptied and removed before this directory's files. Each
        /// file is set to Normal so read-only files can be deleted. Any error is written to the
        /// console and rethrown, leaving a partly deleted tree.
        /// </summary>
        private void BlastDirectoryTree(string rootDirectory, string directory)
        {
            if (!Directory.Exists(directory))
            {
                return;
            }
            try
            {
                foreach (string subDir in Directory.GetDirectories(directory))
                {
                    BlastDirectoryTree(rootDirectory, subDir);
                }

                foreach (string file in Directory.GetFiles(directory))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file); 
                }

                if (directory != rootDirectory)
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(directory);                
                    directoryInfo.Attributes = FileAttributes.Normal;
                    Directory.Delete(directory);
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine("Blast: " + ex.Message);
                throw;
            }            
        }

        /// <summary>
        /// Sets every file in the tree to Normal, which removes read-only and also any hidden,
        /// system or archive flags. Directory attributes are left unchanged, and errors are logged
        /// and rethrown.
        /// </summary>
        private static void MakeTreeWriteable(string directory)
        {
            if (!Directory.Exists(directory))
            {
                return;
            }
            try
            {
                foreach (string subDir in Directory.GetDirectories(directory))
                {
                    MakeTreeWriteable(subDir);
                }

                foreach (string file in Directory.GetFiles(directory))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine("MakeTreeWriteable: " + ex.Message);
                throw;
            }
        }
        #endregion
    }
}
