/*
 * Keeps file-name lists in small text index files, maps connection tags to definitions, and models
 * a tree of test groups along with the path of groups that leads to a test. FileIndex loads its
 * names from disk or starts empty, rewrites the whole file when saving is on, and deletes the
 * listed files relative to the index's own folder. TestTree loads the root TestGroup, re-raises
 * its state events, and holds the filter state: SetTestFilter writes mApplyTestFilter and
 * mAllowedTests, and the pruning methods read them, so a filter only shapes GetAllowedTestTree
 * after SetTestFilter has run. GroupIdHierarchy stores the group IDs that TestTree produces, which
 * are the groups' GetHashCode values, and compares two such paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;
using AgtAppUtilClass;
using TestStepLib;

namespace ZenriVio
{
    //! Manages the project index files, "sysfiles.dat" and "reportfiles.dat.  Also allows for generic read-only-file deleting through the Add interface.
    public class FileIndex
    {
        /// <summary>
        /// Path of the index file itself; its directory is also the base for every name in the
        /// list.
        /// </summary>
        readonly string mFullPath;
        /// <summary>
        /// Names in load and add order, kept unique by Add; FileNames hands out this same list, so
        /// callers that add to it directly skip both the duplicate check and saving.
        /// </summary>
        readonly List<string> mFileNames = new List<string>();
        /// <summary>
        /// Starts false and only AddRange sets it true; until then mSave returns without writing,
        /// which is what keeps the load pass from rewriting the file line by line.
        /// </summary>
        bool mEnableSave;

        public FileIndex(string fullPath)
        {
            mFullPath = fullPath;
            // Initialize list
            if (File.Exists(mFullPath))
            {
                // Each line goes through Add, so duplicate lines in the file collapse to one
                // entry.
                mLoad();
            }
            else
            {
                // Saving is still off at this point, so this call writes nothing and a missing
                // index file is not created here.
                mSave();
            }
        }
        public List<string> FileNames
        {
            get
            {
                return mFileNames;
            }
        }

        public static readonly string PROJECT_FILE_INDEX_FILENAME = "sysfiles.dat";
        public static readonly string REPORT_FILE_INDEX_FILENAME = "reportfiles.dat";

        /// <summary>
        /// List.Contains uses ordinal, case-sensitive string equality, so "A.txt" and "a.txt" are
        /// kept as two entries.
        /// </summary>
        public void Add(string fileName)
        {
            if (FileNames.Contains(fileName))
            {
                return;
            }
            FileNames.Add(fileName);
            mSave();
        }

        public void AddRange(IEnumerable<string> fileNames)
        {
            // Turns saving off so the Add calls inside the loop do not each rewrite the file; the
            // single mSave after the loop writes all of them, e.g. one write for three new names
            // instead of three.
            mEnableSave = false;
            foreach (string fileName in fileNames)
            {
                Add(fileName);
            }
            // Saving stays on from here, so every later Add and DeleteFiles also writes the file.
            mEnableSave = true;
            mSave();
        }

        public void DeleteFiles()
        {
            string fullPath;
            foreach (string fileName in FileNames)
            {
                // Names resolve against the index file's folder, e.g. index proj/sysfiles.dat and
                // name a.txt give proj/a.txt.
                fullPath = Path.Combine(Path.GetDirectoryName(mFullPath), fileName);
                Utils.DeleteReadOnlyFile(fullPath);
            }
            // Reached only if every delete returns normally; an exception from the loop leaves the
            // list and the file unchanged.
            FileNames.Clear();
            mSave();
        }

        void mSave()
        {
            if (!mEnableSave)
            {
                return;
            }
            StreamWriter outputFile = null;
            try
            {
                string dir = Path.GetDirectoryName(mFullPath);
                // Creates the folder first so that the StreamWriter can open a path whose folder
                // does not exist yet.
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // false means overwrite: the file is rewritten with the whole current list, one
                // name per line.
                outputFile = new StreamWriter(mFullPath, false);

                foreach (string fileName in FileNames)
                {
                    outputFile.WriteLine(fileName);
                }
            }
            finally
            {
                // Closes the writer even when a write throws; the exception still propagates to
                // the caller.
                if (outputFile != null)
                {
                    outputFile.Close();
                }
            }
        }

        void mLoad()
        {
            StreamReader inputFile = null;
            try
            {
                inputFile = new StreamReader(mFullPath);

                while (!inputFile.EndOfStream)
                {
                    // An empty line becomes an empty-string entry, and only once, because Add
                    // drops duplicates.
                    Add(inputFile.ReadLine());
                }
            }
            finally
            {
                if (inputFile != null)
                {
                    inputFile.Close();
                }
            }
        }
    }

    /// <summary>
    /// Looks up connection definitions by their Tag through a Hashtable.
    /// </summary>
    public class ConnectionDefs
    {
        /// <summary>
        /// Stays null with the parameterless constructor; only the array constructor creates it.
        /// </summary>
        private Hashtable mConnections;

        public ConnectionDefs()
        {
        }

        public ConnectionDefinition this[string s]
        {
            get
            {
                // A null key gives null; a tag that is not present also gives null, because the
                // Hashtable indexer returns null for a missing key.
                if (s == null)
                    return null;

                return (ConnectionDefinition)mConnections[s];
            }
        }

        public ConnectionDefs(ConnectionDefinition[] Defs)
        {
            mConnections = new Hashtable();

            foreach (ConnectionDefinition Def in Defs)
            {
                // The first definition with a given tag is kept; each later repeat shows a
                // critical UserMsg and is skipped.
                if (mConnections.Contains(Def.Tag))
                {
                    UserMsg.Tell(null, "You have repeated a connection tag.  Please correct this error.", "Error Reading Connections.xml", UserMsg.EMsgType.Critical);
                    continue;
                }
                mConnections.Add(Def.Tag, Def);
            }
        }
    }
}

namespace ZenriVio.Framework
{
    /// <summary>
    /// Ordered list of group IDs; as filled by TestTree.GetCurrentGroupIdHierarchy it runs from the
    /// root group down to the group that holds the test.
    /// </summary>
    public class GroupIdHierarchy
    {
        /// <summary>
        /// Used only by ToString, to turn IDs into group names; it is null when built with the
        /// parameterless constructor.
        /// </summary>
        private readonly TestTree mTestTree;
        private readonly List<int> mGroupIdHierarchy = new List<int>();

        public GroupIdHierarchy()
        {
        }

        public GroupIdHierarchy(TestTree testTree)
        {
            mTestTree = testTree;
        }

        public void Reset()
        {
            mGroupIdHierarchy.Clear();
        }

        /// <summary>
        /// Equal only when both lists have the same length and the same ID at each position, so
        /// [1,2] and [2,1] differ.
        /// </summary>
        public bool Equals(GroupIdHierarchy other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (mGroupIdHierarchy.Count != other.mGroupIdHierarchy.Count) return false;
            for (int i = 0; i < mGroupIdHierarchy.Count; i++)
            {
                if (mGroupIdHierarchy[i] != other.mGroupIdHierarchy[i]) return false;
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so an instance of a derived type is never equal to
            // this one.
            if (obj.GetType() != typeof (GroupIdHierarchy)) return false;
            return Equals((GroupIdHierarchy) obj);
        }

        public override int GetHashCode()
        {
            if (mGroupIdHierarchy == null)
            {
                return 0;
            }
            return mGroupIdHierarchy.GetHashCode();
        }

        // adds a group to the the group hierarchy
        public void Add(int groupID)
        {
           mGroupIdHierarchy.Add(groupID);
        }

        // returns the changes from Old group
        // note: > 0 when new group has added parts
        public List<int> ChangesFrom(GroupIdHierarchy oldGroup)
        {
            // Only the shared leading positions are compared; the result is this hierarchy's IDs
            // from the first differing position onward.
            int minCount = Math.Min(mGroupIdHierarchy.Count, oldGroup.mGroupIdHierarchy.Count);
            int changeStartIndex = -1;
            int ii;
            for (ii = 0; ii < minCount; ii++)
            {
                if (mGroupIdHierarchy[ii] != oldGroup.mGroupIdHierarchy[ii])
                {
                    changeStartIndex = ii;
                    break;
                }
            }
            List<int> changes = new List<int>();
            if (changeStartIndex == -1)
            {
                // common branches unchanged
                if (mGroupIdHierarchy.Count > oldGroup.mGroupIdHierarchy.Count)
                {
                    int changesCount = mGroupIdHierarchy.Count - oldGroup.mGroupIdHierarchy.Count;
                    // Shared prefix identical and this one longer: only the extra tail is
                    // returned, e.g. [1,2,3,4] against [1,2] gives [3,4]; if this one is the same
                    // length or shorter, the result is empty.
                    changes.AddRange(mGroupIdHierarchy.GetRange(oldGroup.mGroupIdHierarchy.Count, changesCount));
                }
            }
            else
            {
                // truncate what hasn't changed
                int changesCount = mGroupIdHierarchy.Count - changeStartIndex;
                // Example: [1,2,5,6] against [1,2,3] first differs at index 2, so the result is
                // [5,6].
                changes.AddRange(mGroupIdHierarchy.GetRange(changeStartIndex, changesCount));
            }
            return changes;
        }

        public override string ToString()
        {
            string returnBuffer = string.Empty;
            // Without a tree, IDs [10,20] give "10,20"; with a tree each ID is replaced by
            // GroupNameOfGroupID, which is empty for an unknown ID; an empty hierarchy gives "".
            foreach (int i in mGroupIdHierarchy)
            {
                if (mTestTree == null)
                {
                    returnBuffer+= i;
                }
                else
                {
                    returnBuffer += mTestTree.GroupNameOfGroupID(i);
                }
                returnBuffer += ",";
            }
            // Strips the separator after the last entry, and with it any commas that end the last
            // group name.
            returnBuffer = returnBuffer.TrimEnd(',');
            return returnBuffer;

        }
    }
}

namespace ZenriVio
{
    /// <summary>
    /// Wraps the root TestGroup that is loaded from a file, together with the TestList that
    /// resolves test IDs, and the current test filter.
    /// </summary>
    public class TestTree 
    {
        /// <summary>
        /// The event subscriptions are made on the group loaded in the constructor, so assigning
        /// another group here does not carry them over.
        /// </summary>
        public TestGroup Group;
        private TestList mTestList;
        /// <summary>
        /// Set only by SetTestFilter; while false, every group and test counts as allowed in the
        /// pruning helpers.
        /// </summary>
        private bool mApplyTestFilter;
        /// <summary>
        /// Starts empty, so until a filter is set, any non-empty list compares as different.
        /// </summary>
        private int[] mAllowedTests = new int[] { };

        public TestConnectivity GetTestConnectivity(int TestID)
        {
            // Always returns null.
            return null;
        }

        public TestTree(string Filename, TestList l)
        {
            mTestList = l;
            // Reads the group file named Filename from the configured ConfigDir and casts the
            // result to TestGroup.
            this.Group = (TestGroup)Utils.GetObjectFromFile(typeof(TestGroup),
                                                            Settings.GetInstance().ConfigDir,
                                                            Filename);
            Group.SetTestList(mTestList);
            // These handlers re-raise the group's events from TestTree, so listeners subscribe
            // here and not on Group.
            Group.GroupStateChanged += new TestGroup.GroupStateHandler(Group_StateChanged);
            Group.TestStateChanged += new Test.StateHandler(Group_TestStateChanged);
        }

        void Group_StateChanged(object sender, TestGroup.GroupStateEventArgs e)
        {
            if (GroupStateChanged != null)
            {
                // Passes the original sender and args through unchanged; does nothing when no one
                // is subscribed.
                GroupStateChanged(sender, e);
            }
        }

        void Group_TestStateChanged(object sender, Test.TestStateEventArgs e)
        {
            if (TestStateChanged != null)
            {
                TestStateChanged(sender, e);
            }
        }

        public void UpdateAllPrereqs()
        {
            throw new Exception("finish this");
        }

        /// <summary>
        /// True when testIDs is another set than the applied filter's, or no filter is applied
        /// (an empty list is a filter that allows nothing). A null argument gives false.
        /// </summary>
        public bool IsFilterDifferent(int[] testIDs)
        {
            if (testIDs != null)
            {
                List<int> list = Utils.DifferenceList(new List<int>(testIDs), new List<int>(mAllowedTests));
                // While no filter is applied the result is true even for an identical list, so
                // SetTestFilter still applies a list that was set before and then switched off.
                return list.Count > 0 || testIDs.Length != mAllowedTests.Length || !mApplyTestFilter;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when a filter is applied. If the same filter is already applied,
        /// it returns false with no change at all. Duplicate IDs in Allowed make Hashtable.Add
        /// throw.
        /// </summary>
        public bool SetTestFilter(int[] Allowed, bool ApplyFilter)
        {
            // Same list already applied: returns at once without touching any test's Filtered
            // flag.
            if (ApplyFilter && Allowed != null && !IsFilterDifferent(Allowed))
            {
                return false;
            }
            if (Allowed == null)
            {
                // A null list switches filtering off, whatever ApplyFilter says.
                mApplyTestFilter = false; // No point in running tests we are keeping
            }
            else
            {
                mApplyTestFilter = ApplyFilter;
            }
            // Switching off clears Filtered on every test but keeps mAllowedTests as it was.
            if (!mApplyTestFilter)
            {
                // Reset the filters on the tests
                foreach (Test t in mTestList.Tests)
                {
                    t.Filtered = false;
                }
                return false;
            }
            else
            {
                // Set up the filters on the tests
                Hashtable ht = new Hashtable();
                foreach (int i in Allowed)
                {
                    ht.Add(i, i);
                }
                mAllowedTests = Allowed;
                foreach (Test t in mTestList.Tests)
                {
                    // The Hashtable returns null for a missing key; e.g. Allowed {3,7} with tests
                    // 3, 5 and 7 marks only test 5 as Filtered.
                    if (ht[t.Header.ID] == null)
                    {
                        t.Filtered = true;
                    }
                    else
                    {
                        t.Filtered = false;
                    }
                }
                return true;
            }
        }

        public TestStepLib.Objects.TestGroupInfo GetTestGroupInfo()
        {
            TestStepLib.Objects.TestGroupInfo tinfo = Group.GetInfo();
            return tinfo;
        }

        public TestGroup GetAllowedTestTree()
        {
            // With no filter the live root is returned, not a copy, so changes to it change this
            // tree.
            if (!mApplyTestFilter)
            {
                return Group;
            }
            TestGroup RefGroup = Group;
            TestGroup NewGroup = new TestGroup();
            // Builds a pruned copy; this is null when the root itself fails GroupHasAnyAllowed,
            // and in that case SetTestList is skipped.
            NewGroup = mRecursiveGetAllowedTree(RefGroup, null);
            if (NewGroup != null)
            {
                NewGroup.SetTestList(mTestList);
            }
            return NewGroup;
        }

        // return all the test ids in the test tree that are not hidden
        public List<int> GetDisplayableTestIds()
        {
            List<int> ids = new List<int>();
            // Depth-first: a group's own tests come before those of its subgroups, in stored
            // order.
            mRecursiveGetDisplayableTestIds(Group, ref ids);
            return ids;
        }

        // recursively traverse the group hierarchy and add the ids to the testIds list
        private void mRecursiveGetDisplayableTestIds(TestGroup referenceGroup, ref List<int> testIds)
        {
            // don't add test ids that are in hidden groups - they aren't displayed in the gui
            if (!referenceGroup.Hidden)
            {
                // Tests are listed only when both the group and the test are not hidden.
                foreach (int id in referenceGroup.TestIDs)
                {
                    if (!GetTest(id).Hidden)
                    {
                        testIds.Add(id);
                    }
                }
            }
            // Subgroups are visited even under a hidden group, so visible groups beneath a hidden
            // one still add their IDs.
            foreach (TestGroup subGroup in referenceGroup.SubGroups)
            {
                mRecursiveGetDisplayableTestIds(subGroup, ref testIds);
            }
        }


        // Used by ConfigForm to do data recording and such until we actually run a test.
        public TestGroup GetConfigurableTestTree()
        {
            TestGroup RefGroup = Group;
            TestGroup NewGroup = new TestGroup();
            // The copy has only groups whose own or descendant ConfigVars qualify, with no
            // TestIDs; the result is null when nothing qualifies.
            NewGroup = mRecursiveGetConfigurableTree(RefGroup, null);
            return NewGroup;
        }

        // Used when filtering tests.
        private bool GroupHasAnyAllowed(TestGroup Group, bool ConfigTree)
        {
            // Group here is the parameter, which hides the Group field; with no filter every group
            // counts as allowed.
            if (!mApplyTestFilter)
            {
                return true;
            }

            // When getting the config tree we want to show the DataRecord and other hidden groups.
            // But when we are not showing the config tree (i.e. normal) we want to not show
            // this group and any subgroups.
            if (!ConfigTree && Group.Hidden)
            {
                return false;
            }

            // A group is allowed if any subgroup is allowed, checked recursively, or if any of its
            // own TestIDs is in mAllowedTests.
            bool retval = false;

            // Check the subgroups.
            foreach (TestGroup tg in Group.SubGroups)
            {
                if (GroupHasAnyAllowed(tg, ConfigTree))
                {
                    retval = true;
                    break;
                }
            }
            // Check all the tests at this level.
            foreach (int i in Group.TestIDs)
            {
                // Linear scan of the allowed list, repeated for each test ID of the group.
                foreach (int j in mAllowedTests)
                {
                    if (j == i)
                    {
                        retval = true;
                        break;
                    }
                }
                if (retval)
                {
                    break;
                }
            }
            if (!retval)
            {
                // If this group is hidden and has no tests. We want to no list
                // with the config tree.
                if (ConfigTree && Group.Hidden && (Group.TestIDs.Count == 0))
                {
                    // In config mode, a hidden group with no tests of its own stays listed even
                    // without allowed tests; a hidden group that has tests, none of them allowed,
                    // is dropped.
                    return true;
                }
            }
            // return true if any of the allowed tests are found.
            return retval;
        }

        /// <summary>
        /// Returns true if a test group or any of its subgroups has configuration variables and allowed tests.
        /// </summary>
        /// <param name="Group">The group object refered to</param>
        /// <param name="ConfigTree">Compensates for datarecord group not being hidden - even though it is.</param>
        /// <returns>true if group needs variables from an aplication.  false otherwise.</returns>
        private bool HasAnyVariables(TestGroup Group, bool ConfigTree)
        {
            // Non-null ConfigVars count only if the group also passes GroupHasAnyAllowed in config
            // mode.
            if (Group.ConfigVars != null)
            {
                if (GroupHasAnyAllowed(Group, ConfigTree))
                {
                    return true;
                }
            }
            bool retval = false;
            // If the group's own variables do not qualify, any qualifying descendant still makes
            // the group return true, so it is kept as a container on the path.
            foreach (TestGroup tg in Group.SubGroups)
            {
                if (HasAnyVariables(tg, ConfigTree))
                {
                    retval = true;
                    break;
                }
            }
            return retval;
        }
        
        // Gets the variables only.
        private TestGroup mRecursiveGetConfigurableTree(TestGroup ReferenceGroup, TestGroup Parent)
        {
            TestGroup Node = null;

            // Copies LongName, Description and ConfigVars, but no TestIDs, because this tree is
            // only used for configuration.
            if (HasAnyVariables(ReferenceGroup, true))
            {
                Node = new TestGroup();
                Node.LongName = ReferenceGroup.LongName;
                Node.Description = ReferenceGroup.Description;
                Node.ConfigVars = ReferenceGroup.ConfigVars;
                Node.Parent = Parent;
                TestGroup child;
                foreach (TestGroup tg in ReferenceGroup.SubGroups)
                {
                    // Each child is built with the new node as its Parent, so the copy's Parent
                    // links stay inside the copy.
                    child = mRecursiveGetConfigurableTree(tg, Node);
                    if (child != null)
                    {
                        if (Node.SubGroups == null)
                        {
                            Node.SubGroups = new List<TestGroup>();
                        }
                        
                        Node.SubGroups.Add(child);
                    }
                }
            }
            return Node;
        }

        private TestGroup mRecursiveGetAllowedTree(TestGroup ReferenceGroup, TestGroup Parent)
        {
            TestGroup Node = null;
            // In normal mode, hidden groups and branches with no allowed test are dropped together
            // with all their subgroups.
            if (GroupHasAnyAllowed(ReferenceGroup, false))
            {
                Node = new TestGroup();
                Node.LongName = ReferenceGroup.LongName;
                Node.Description = ReferenceGroup.Description;
                Node.ConfigVars = ReferenceGroup.ConfigVars;
                Node.Parent = Parent;
                // Starts empty and receives only the allowed IDs of the reference group, in their
                // original order.
                Node.TestIDs = new List<int>();
                if (Node.SubGroups == null)
                {
                    Node.SubGroups = new List<TestGroup>();
                }
                TestGroup child;
                foreach (TestGroup tg in ReferenceGroup.SubGroups)
                {
                    child = mRecursiveGetAllowedTree(tg, Node);
                    if (child != null)
                    {
                        if (Node.SubGroups == null)
                        {
                            Node.SubGroups = new List<TestGroup>();
                        }
                        Node.SubGroups.Add(child);
                    }
                }
                foreach (int tg in ReferenceGroup.TestIDs)
                {
                    if (mAllowedTest(tg))
                    {
                        Node.TestIDs.Add(tg);
                    }
                }
            }
            return Node;
        }

        private bool mAllowedTest(int ID)
        {
            // With no filter, every ID is allowed.
            if (!mApplyTestFilter)
            {
                return true;
            }
            bool retval = false;
            foreach (int i in mAllowedTests)
            {
                if (i == ID)
                {
                    retval = true;
                    break;
                }
            }
            return retval;
        }

        private void SetupTests()
        {
        }

        #region Recursive search stuff
        public int GroupIDOfTestID(int TestID)
        {
            return mGroupIDOfTestID(TestID, Group);
        }

        public string GroupNameOfTestID(int TestID)
        {
            return mGroupNameOfTestID(TestID, Group);
        }

        private int mGroupIDOfTestID(int TestID, TestGroup G)
        {
            // Searches a group's own tests first, then its subgroups depth-first; the first group
            // found wins, and the result is -1 when no group holds the test.
            int retval = -1;
            foreach (int i in G.TestIDs)
            {
                if (i == TestID)
                {
                    // A group's GetHashCode value serves as its ID, the same value that
                    // GetCurrentGroupIdHierarchy records and GroupNameOfGroupID matches.
                    int ID = G.GetHashCode();
                    return ID;
                }
            }
            foreach (TestGroup g in G.SubGroups)
            {
                retval = mGroupIDOfTestID(TestID, g);
                if (retval != -1)
                {
                    return retval;
                }
            }
            return retval;
        }

        private string mGroupNameOfTestID(int TestID, TestGroup G)
        {
            // Returns an empty string when not found; a match whose LongName is empty is taken as
            // not found, and the search goes on in the sibling subgroups.
            string retval = string.Empty;
            foreach (int i in G.TestIDs)
            {
                if (i == TestID)
                {
                    return G.LongName;
                }
            }
            foreach (TestGroup g in G.SubGroups)
            {
                retval = mGroupNameOfTestID(TestID, g);
                if (!string.IsNullOrEmpty(retval))
                {
                    return retval;
                }
            }
            return retval;
        }

        public Test GetTest(int TestNum)
        {
            return mTestList.GetTest(TestNum);
        }

        /// <summary>
        /// Appends the test's GroupPrereqs that are not already in a; nothing is added when GetTest
        /// returns null or the test has none.
        /// </summary>
        public void GetGroupPrereqs(int testid, List<int> a)
        {
            Test test = GetTest(testid);
            if (test != null)
            {
                if (test.Header.GroupPrereqs != null)
                {
                    foreach (int i in test.Header.GroupPrereqs)
                    {
                        if (!a.Contains(i))
                        {
                            a.Add(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Post-order: all prerequisites are added before the test itself, e.g. 5 needs 3 and 3
        /// needs 1 gives [1,3,5].
        /// </summary>
        public void RecursivePrereqHelper(int testid, List<int> list)
        {
            Test test = GetTest(testid);
            if (test.Header.Prereqs != null)
            {
                foreach (int i in test.Header.Prereqs)
                {
                    RecursivePrereqHelper(i, list);
                }
            }
            // The duplicate check keeps a shared prerequisite at its first position: 5 needs
            // [3,4], and both 3 and 4 need 1, gives [1,3,4,5].
            if (!list.Contains(testid))
            {
                list.Add(testid);
            }
        }

        public List<int> GetAllPrereqs(int testid)
        {
            List<int> list = new List<int>();
            RecursivePrereqHelper(testid, list);
            // Drops the starting test, so the example above returns [1,3,4].
            list.Remove(testid);
            return list;
        }
        #endregion

        // Used to send passed objects to the file indicated.
        // Not really needed, but could be helpful for people who like to write schema files by hand.
        public static void SendObjectToFile(object obj, Type type, string filename)
        {
            try
            {
                System.Xml.Serialization.XmlSerializer xmls = new System.Xml.Serialization.XmlSerializer(type);
                StreamWriter sw = new StreamWriter(filename);
                xmls.Serialize(sw, obj);
                sw.Close();
            }
            catch (Exception e)
            {
                // Failures go only to the console and are not rethrown, so the caller cannot tell
                // that nothing was written.
                Console.WriteLine("Invalid configs in {0}\n{1}", filename, e.Message);
                return;
            }
        }

        // writes out an example test group file
        public void WriteExampleFile(string Filename)
        {
            // Create the component for serialization, only way it would work at all.
            Test T2 = new Test();
            T2.Header.Name = "bl";
            // Builds a root group "hello" with tests 0 and 1 and one subgroup "a subgroup" with
            // tests 2 and 3, then serializes the root.
            TestGroup TG = new TestGroup();
            TG.LongName = "a subgroup";
            TG.Description = "duh";
            
            TestGroup TG3 = new TestGroup();
            TG3.Description = "blah";
            TG3.LongName = "hello";
            TG3.TestIDs = new List<int>();
            TG3.TestIDs.Add(0);
            TG3.TestIDs.Add(1);
            TG3.SubGroups = new List<TestGroup>();
            TG.TestIDs = new List<int>();
            TG.TestIDs.Add(2);
            TG.TestIDs.Add(3);
            TG3.SubGroups.Add(TG);

            // Serialize the test group to file.
            SendObjectToFile(TG3, typeof(TestGroup), Filename);
        }

        /// <summary>
        /// Raised by the forwarding handlers that the constructor subscribes to the root group.
        /// </summary>
        public event Test.StateHandler TestStateChanged;
        public event TestGroup.GroupStateHandler GroupStateChanged;

        //! Gets the group hierarchy of a test, specifying the root test group has last. 
        public Framework.GroupIdHierarchy GetCurrentGroupIdHierarchy(int testIDInTree)
        {
            // The group holding the test is pushed first and each ancestor is pushed as the
            // recursion unwinds, and a Stack enumerates the last pushed first; so with root R,
            // subgroup A and the test in A, the pushes are A then R and the result is [R, A]. The
            // result is empty when no group holds the test.
            Stack<int> idStack = new Stack<int>();
            mGetCurrentGroupIdHierarchyRecursive(testIDInTree, Group, ref idStack);
            Framework.GroupIdHierarchy retval = new Framework.GroupIdHierarchy(this);
            foreach (int id in idStack)
            {
                retval.Add(id);
            }
            return retval;
        }

        private static bool mGetCurrentGroupIdHierarchyRecursive(int testIDInTree, TestGroup group, ref Stack<int> idStack)
        {
            if (@group == null)
            {
                return false;
            }
            // A direct hit records this group and stops; the first match in depth-first order
            // wins.
            if (group.TestIDs.Contains(testIDInTree))
            {
                idStack.Push(@group.GetHashCode());
                return true;
            }
            foreach (TestGroup subgroup in group.SubGroups)
            {
                bool subGroupContainsMyTestID = mGetCurrentGroupIdHierarchyRecursive(testIDInTree, subgroup, ref idStack);
                if (subGroupContainsMyTestID)
                {
                    // An ancestor is recorded only after one of its subgroups has reported the
                    // test.
                    idStack.Push(@group.GetHashCode());
                    return true;
                }
            }
            return false;
        }

        //! Returns the name of the specified test group.
        public string GroupNameOfGroupID(int groupID)
        {
            // Checks the root first, then its subgroups depth-first; returns an empty string when
            // no group has that ID.
            string retval = mGetGroupNameOfGroupIdRecursive(groupID, Group);
            return retval;
        }

        private static string mGetGroupNameOfGroupIdRecursive(int groupID, TestGroup group)
        {
            if (group.GetHashCode() == groupID)
            {
                return group.LongName;
            }
            foreach (TestGroup subgroup in group.SubGroups)
            {
                var retval = mGetGroupNameOfGroupIdRecursive(groupID, subgroup);
                if (!string.IsNullOrEmpty(retval))
                {
                    return retval;
                }
            }
            return string.Empty;
        }
    }
}
