/*
 * Models a tree of test groups that is deserialized from XML as names, sub-groups and test IDs,
 * and is then bound to live Test objects. After SetTestList, the group it was called on walks the
 * tree. It sets each Parent link, resolves IDs to tests, maps each test to its one visible group
 * and subscribes a single handler to each test's StateChanged event. When a test changes state,
 * that group forwards the event and recomputes pass/fail, execution and completion state from the
 * test's group up to the root. Group-state events are raised through the root's GroupStateChanged,
 * so listeners attach there. Backslash-separated paths of LongName values drive equality and
 * RemoveNode.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using TestStepLib;
using System.Collections;
using TestStepLib.Objects;
namespace ZenriVio
{
    public class TestGroup : IDisposable
    {
        /// <summary>
        /// EventArgs holding information about the test group state
        /// </summary>	
        public class GroupStateEventArgs : EventArgs
        {
            public TestGroup group;
            public GroupStateEventArgs(TestGroup g)
            {
                group = g;
            }
        }
	
	
        // declare the delegate that represents event consumers
        public delegate void GroupStateHandler(object sender, GroupStateEventArgs e);


        public string LongName
        {
            get { return mLongName; }
            set { mLongName = value; }
            
        }
        private string mLongName = "";
        public string Description = "";
        public bool Hidden;
        /// <summary>
        /// Maps a test ID to the non-Hidden group listing it. It is filled only on the instance
        /// that SetupTests() runs on, and mGetTestGroup reads that same instance's table, so the
        /// shared handler can find each test's group.
        /// </summary>
        private Hashtable mTestToVisibleGroupMap = new Hashtable();
        /// <summary>
        /// Path separator shared by FullPath and RemoveNode.
        /// </summary>
        char[] separator = new char[] { '\\' };
        public bool AnyAvailable
        {
            get { return this.mAnyAvailable(this); }
        }

        /// <summary>
        /// Depth-first search that returns true as soon as an unfiltered test is found in g or in
        /// any descendant, Hidden sub-groups included. Tests only count once SetupTests has filled
        /// the Tests lists.
        /// </summary>
        private bool mAnyAvailable(TestGroup g)
        {
            if (g == null)
                return false;
            foreach (Test t in g.Tests)
            {
                if (!t.Filtered)
                {
                    return true;
                }
            }
            foreach (TestGroup tg in g.SubGroups)
            {
                if (mAnyAvailable(tg))
                {
                    return true;
                }
            }
            return false;
        }
		
        /// <summary>
        /// The getter joins the attached config names with commas and returns null if none was ever
        /// attached. The setter appends rather than replaces, so assigning twice adds the configs
        /// again.
        /// </summary>
        public string ConfigVars
        {
            get { return this.mGetUserConfigsString(); }
            set { UpdateUserConfigs(value); }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // A TestGroup, even one from another tree, is equal when its FullPath matches; null
            // and other types fall through to reference equality.
            if (typeof(TestGroup).IsInstanceOfType(obj))
            {
                return mEquals(obj as TestGroup);
            }
            return base.Equals(obj);
        }

        private bool mEquals(TestGroup g)
        {
            return this.FullPath == g.FullPath;
        }

        public string FullPath
        {
            get { return this.mGetFullPath(); }
        }

        private string mGetFullPath()
        {
            string ret = this.LongName;
            // Prepends each ancestor's name up to the root; for example, DC under Power under All
            // gives "All\Power\DC". Before SetupTests sets Parent, the path is just LongName.
            for (TestGroup g = this.mParent; g != null; g = g.Parent)
            {
                ret = g.LongName + @"\" + ret;
            }
            return ret;
        }

        public List<OneOfNCombo> GetUserConfigs()
        {
            return mUserConfigs;
        }

        public bool RemoveNode(string FullPath)
        {
            // The path must start with this group's own name, for example "All\Power\DC" when
            // called on a root named "All". The result is true only if a group was actually
            // removed.
            string[] PathNodes = FullPath.Split(separator);

            bool result = this.mRemoveNode(PathNodes, this, 0);
            return result;
        }

        private bool mRemoveNode(string[] PathNodes, TestGroup Group, int Level)
        {
            if (Level >= PathNodes.Length)
            {
                return false;
            }
            if (Group.LongName != PathNodes[Level])
            {
                return false;
            }
            // A matching name on the last path segment removes this group from its parent. A group
            // with no Parent, such as the root, cannot be removed, and false is returned.
            if (Level == PathNodes.Length - 1 && 
                Group.LongName == PathNodes[Level])
            {
                if (Group.Parent != null)
                {
                    Group.Parent.SubGroups.Remove(Group);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            bool result = false;

            if (Group.SubGroups != null)
            {
                foreach (TestGroup g in Group.SubGroups)
                {
                    if (mRemoveNode(PathNodes, g, Level + 1))
                    {
                        result = true;
                        // The child may have just removed itself from Group.SubGroups, so
                        // enumeration must stop here; moving the foreach on over the changed list
                        // would throw InvalidOperationException.
                        break;
                    }
                }
            }

            return result;
        }

        private string mGetUserConfigsString()
        {
	
	
            string s = null;
            if (this.mUserConfigs != null)
            {
                s = "";
                // Produces for example "Gain,Offset" for two configs, with no trailing comma.
                for (int i = 0; i < mUserConfigs.Count; i++)
                {
                    s += mUserConfigs[i].VariableName;
                    if (i < mUserConfigs.Count - 1)
                    {
                        s += ",";
                    }
                }
            }
            return s;
        }

        private void UpdateUserConfigs(string values)
        {
            if (values != null && values != "")
            {
                string[] configList = values.Split(new char[] { ',' });
                foreach (string configName in configList)
                {
                    // Empty entries from input such as "A,,B" are skipped. Names that the
                    // UserConfigs singleton does not resolve (GetConfig returns null) are dropped
                    // without notice, and the list is created only when the first config resolves.
                    if (configName != "")
                    {
                        OneOfNCombo c = TestStepLib.UserConfigs.GetInstance().GetConfig(configName);
                        if (c != null)
                        {
                            if (this.mUserConfigs == null)
                            {
                                mUserConfigs = new List<OneOfNCombo>();
                            }
                            mUserConfigs.Add(c);
                        }
                    }
                }
            }
        }

        public void RefreshUserConfigs()
        {
            if (this.mUserConfigs != null)
            {
                foreach (OneOfNCombo c in mUserConfigs)
                {
                    c.Refresh();
                }
            }
        }

        /// <summary>
        /// Runtime state kept out of serialization. Like the other two state setters, it fires the
        /// root's GroupStateChanged only when the value actually changes.
        /// </summary>
        [XmlIgnore] 
        public ResultState GroupResultState
        {
            get
            {
                return mGroupResultState;
            }
            set
            {
                if (mGroupResultState != value)
                {
                    mGroupResultState = value;
                    this.mFireGroupStateChanged(this, new GroupStateEventArgs(this));
                }
            }
        }

        /// <summary>
        /// The parent link is not serialized; SetupTests and ShutdownTests rebuild it from the
        /// SubGroups nesting.
        /// </summary>
        [XmlIgnore] 
        public TestGroup Parent
        {
            get
            {
                return mParent;
            }
            set
            {
                mParent = value;
            }
        }

        [XmlArray("SubGroups"), XmlArrayItem("TestGroup", typeof(TestGroup))]
        public List<TestGroup> SubGroups;
		
        private TestList mTestList;
        /// <summary>
        /// Private, so XmlSerializer skips it. SetupTests fills it from TestIDs by appending, so a
        /// second SetupTests call adds the tests again.
        /// </summary>
        List<Test> Tests = new List<Test>();
        [XmlArray("Tests"), XmlArrayItem("TestID", typeof(Int32))]
        public List<Int32> TestIDs;

        private List<OneOfNCombo> mUserConfigs;

        private ResultState mGroupResultState = ResultState.UNKNOWN;
        private TestGroup mParent;
        private ExecutionStates mExecutionState = ExecutionStates.IDLE;
        private Test.StateHandler mTestStateHandler;
        private CompletionStates mCompletionState = CompletionStates.UNTESTED;
        private event GroupStateHandler mGroupStateChanged;
        private event Test.StateHandler mTestStateChanged;
	
        public TestGroup()
        {
            // One delegate instance is shared by every subscription SetupTests makes, so
            // ShutdownTests detaches exactly the handler that was added.
            this.mTestStateHandler = new Test.StateHandler(Test_StateChanged);
        }
        public TestGroup GetRoot()
        {
            if (mParent == null)
            {
                return this;
            }
            return mParent.GetRoot();
        }

        /// <summary>
        /// Subscribers belong on the root: each group raises its changes through
        /// GetRoot().mGroupStateChanged, so handlers added to a sub-group are not called.
        /// </summary>
        public event GroupStateHandler GroupStateChanged
        {
            // Synchronized accessors lock on the instance while the subscriber list changes.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.mGroupStateChanged += value;
            }
            
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.mGroupStateChanged -= value;
            }
        }

        /// <summary>
        /// Raised only by the instance whose handler is attached to the tests, which is the group
        /// SetupTests() was called on.
        /// </summary>
        public event 
            Test.StateHandler TestStateChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.mTestStateChanged += value;
            }
            
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.mTestStateChanged -= value;
            }
        }
	
        public ExecutionStates ExecutionState
        {
            get
            {
                return mExecutionState;
            }
            set
            {
                if (mExecutionState != value)
                {
                    mExecutionState = value;
                    mFireGroupStateChanged(this, new GroupStateEventArgs(this));
                }
            }
        }

        public CompletionStates CompletionState
        {
            get
            {
                return mCompletionState;
            }
            set
            {
                if (mCompletionState != value)
                {
                    mCompletionState = value;
                    mFireGroupStateChanged(this, new GroupStateEventArgs(this));
                }
            }
        }

        public enum ExecutionStates
        {
            TESTING,
            IDLE
        }

        public enum CompletionStates
        {
            UNTESTED,
            PARTIALLY_COMPLETE,
            COMPLETE
        }

        public enum ResultState
        {
            UNKNOWN,
            ALL_PASSED,
            ALL_FAILED, 
            SOME_PASSED_AND_SOME_FAILED
        }

        /// <summary>
        /// Stores the list and binds the whole tree at once. SetupTests and ShutdownTests both read
        /// mTestList, so this must come before either.
        /// </summary>
        public void SetTestList(TestList l)
        {
            mTestList = l;
            SetupTests();
        }

        public override string ToString()
        {
            return this.LongName; 
        }

        /// <summary>
        /// Attached to each test in the tree by SetupTests; it relays the event to this instance's
        /// TestStateChanged subscribers before recomputing.
        /// </summary>
        private void Test_StateChanged(object sender, Test.TestStateEventArgs e)
        {
            this.mFireTestStateChanged(e.test, e.state);
            // The state is recomputed from the visible group owning the test up to the root. A
            // test only in hidden groups has no map entry, so g is null and nothing is updated.
            TestGroup g = this.mGetTestGroup(e.test);
            if (g != null)
                g.mUpdateTestGroupAndParents();
        }

        public void Update()
        {
            // Children are recomputed before their parent because mComputeGroupState reads the
            // sub-groups' current states.
            mRecursiveUpdate(this);
        }

        private void mRecursiveUpdate(TestGroup g)
        {
            foreach (TestGroup t in g.SubGroups)
            {
                mRecursiveUpdate(t);
            }
            g.mComputeGroupState();
        }

        /// <summary>
        /// Aggregates unfiltered direct tests and visible, available sub-groups. For example, one
        /// PASS test, one UNTESTED test and a COMPLETE, ALL_FAILED sub-group give
        /// SOME_PASSED_AND_SOME_FAILED, IDLE and PARTIALLY_COMPLETE. A group with nothing to count
        /// keeps allComplete true and so becomes COMPLETE with result UNKNOWN.
        /// </summary>
        private void mComputeGroupState()
        {
            bool onePartiallyComplete = false;
            bool oneTestingOrWaiting = false;
            bool allComplete = true;
            bool onePassed = false;
            bool oneFailed = false;
	
            foreach (Test t in Tests)
            {
                if (!t.Filtered)
                {
                    switch (t.State)
                    {
                        case Test.TestState.PASS:
                            // A finished test, passed or failed, marks progress; only TESTING and
                            // UNTESTED tests keep the group from COMPLETE.
                            onePartiallyComplete = true;
                            onePassed = true;
                            break;
                        case Test.TestState.FAIL:
                            onePartiallyComplete = true;
                            oneFailed = true;
                            break;
                        case Test.TestState.TESTING:
                            oneTestingOrWaiting = true;
                            allComplete = false;
                            break;
                        case Test.TestState.UNTESTED:
                            allComplete = false;
                            break;
                        default:
                            // Any test state other than the four handled here throws and ends the
                            // recomputation part-way.
                            throw (new Exception("Invalid Test State"));
                    }
                }
            }
            foreach (TestGroup g in SubGroups)
            {
                // Hidden sub-groups, and sub-groups with no unfiltered test anywhere below, do not
                // affect this group's state.
                if ((!g.Hidden) && (g.AnyAvailable))
                {
                    if (g.ExecutionState == ExecutionStates.TESTING)
                        oneTestingOrWaiting = true;
                    switch (g.CompletionState)
                    {
                        // A partially complete child keeps the parent from COMPLETE, while a
                        // complete child only marks progress.
                        case CompletionStates.PARTIALLY_COMPLETE:
                            allComplete = false;
                            onePartiallyComplete = true;
                            break;
                        case CompletionStates.COMPLETE:
                            onePartiallyComplete = true;
                            break;
                        case CompletionStates.UNTESTED:
                            allComplete = false;
                            break;
                    }
                    switch (g.GroupResultState)
                    {
                        case ResultState.ALL_PASSED:
                            onePassed = true;
                            break;
                        case ResultState.ALL_FAILED:
                            oneFailed = true;
                            break;
                        case ResultState.SOME_PASSED_AND_SOME_FAILED:
                            onePassed = true;
                            oneFailed = true;
                            break;
                    }
                }
            }
            // Each of the three property assignments below fires its own event if its value
            // changed, so one recomputation can raise up to three notifications.
            if (onePassed && !oneFailed)
            {
                GroupResultState = ResultState.ALL_PASSED;
            }
            else if (onePassed && oneFailed)
            {
                GroupResultState = ResultState.SOME_PASSED_AND_SOME_FAILED;
            }
            else if (oneFailed && !onePassed)
            {
                GroupResultState = ResultState.ALL_FAILED;
            }
            else
            {
                GroupResultState = ResultState.UNKNOWN;
            }
            if (oneTestingOrWaiting)
            {
                ExecutionState = ExecutionStates.TESTING;
            }
            else
            {
                ExecutionState = ExecutionStates.IDLE;
            }
            // allComplete is checked first, so a group whose counted items have all finished is
            // COMPLETE even though onePartiallyComplete is also true.
            if (allComplete)
            {
                CompletionState = CompletionStates.COMPLETE;
            }
            else if (!onePartiallyComplete)
            {
                CompletionState = CompletionStates.UNTESTED;
            }
            else
            {
                CompletionState = CompletionStates.PARTIALLY_COMPLETE;
            }
        }

        /// <summary>
        /// Walks upward only and does not recompute siblings or children, so their states are taken
        /// as already current.
        /// </summary>
        private void mUpdateTestGroupAndParents()
        {
            mComputeGroupState();
            if (mParent != null)
            {
                mParent.mUpdateTestGroupAndParents();
            }
        }
	
        private TestGroup mGetTestGroup(Test t)
        {
            // Reads this instance's table; called on the group SetupTests() ran on, this finds the
            // test's visible group.
            return this.mTestToVisibleGroupMap[t.Header.ID] as TestGroup;
        }

        private void SetupTests(TestGroup g, TestGroup parent)
        {
            // Parent links are set during this same walk, and FullPath and RemoveNode depend on
            // them.
            g.Parent = parent;
            foreach (Int32 i in g.TestIDs)
            {
                // This instance's mTestList, map and handler are used at every level, so
                // sub-groups need no test list of their own.
                Test t = mTestList.GetTest(i);
                if (t == null)
                {
                    // A missing ID is reported and skipped, and the rest of the group still loads.
                    AppDebug.DoException(new Exception("Test ID " + i + " not found"), "Test Not Found");
                    continue;
                }
				
                if (!g.Hidden)
                {
                    // A test may appear in several hidden groups but in only one visible group. A
                    // second visible claim is reported, and the first mapping is kept.
                    if (this.mTestToVisibleGroupMap[i] != null)
                    {
                        AppDebug.DoException(new Exception("Test ID " + i + " belongs to more than one visible group.  This is not allowed"), "Test Group Mapping Issue");
                    }
                    else
                    {
                        this.mTestToVisibleGroupMap[i] = g;
                    }
                }
                // Tests in hidden groups are subscribed too, but if no visible group lists them,
                // their changes find no map entry and recompute nothing.
                t.StateChanged += this.mTestStateHandler;
                // Any exception from GetLastSubstep is discarded, and setup carries on with the
                // rest of the test.
                try
                {
                    t.GetLastSubstep();
                }
                catch (Exception)
                {

                }
                g.Tests.Add(t);
            }
            foreach (TestGroup tg in g.SubGroups)
            {
                SetupTests(tg, g);
            }

        }
        public void SetupTests()
        {
            SetupTests(this, null);
        }
	
        public void ShutdownTests()
        {
            ShutdownTests(this, null);
        }
        /// <summary>
        /// Mirrors SetupTests: it resets each Parent link and detaches the shared handler from each
        /// listed test, walking sub-groups the same way.
        /// </summary>
        private void ShutdownTests(TestGroup g, TestGroup parent)
        {
            g.Parent = parent;
            foreach (Int32 i in g.TestIDs)
            {
                Test t = mTestList.GetTest(i);
                if (t == null)
                    AppDebug.DoException(new Exception("Test ID " + i + " not found"), "Test Not Found");


                t.StateChanged -= this.mTestStateHandler;
            }
            foreach (TestGroup tg in g.SubGroups)
            {
                ShutdownTests(tg, g);
            }

        }
        private void mFireGroupStateChanged(object sender, GroupStateEventArgs e)
        {
            // Resolves the root by walking Parent links on each call, then invokes the root's
            // subscribers with the changed group as sender.
            if (this.GetRoot().mGroupStateChanged != null)
            {
                this.GetRoot().mGroupStateChanged(sender, e);
            }
            
        }
        private void mFireGroupStateChanged(TestGroup g, ResultState s)
        {
            this.mFireGroupStateChanged(g, new GroupStateEventArgs(g));
        }
        private void mFireTestStateChanged(Test t, Test.TestState s)
        {
            if (this.mTestStateChanged != null)
            {
                this.mTestStateChanged(this, new Test.TestStateEventArgs(t, s));
            }
        }

        #region IConfigParent members
        public bool IsConfigPublic(string configVarName)
        {
            return this.mRecursiveIsConfigPublic(this, configVarName);
        }

        private bool mRecursiveIsConfigPublic(TestGroup g, string ConfigVarName)
        {
            // ConfigVars is the comma-joined name list, so this is a substring test on that text.
            // The search covers this group and every descendant, hidden ones included.
            if (g != null && g.ConfigVars != null && g.ConfigVars.Contains(ConfigVarName))
            {
                return true;
            }

            foreach (TestGroup tg in g.SubGroups)
            {
                if (mRecursiveIsConfigPublic(tg, ConfigVarName))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion IConfigParent members

        // IDisposable Members
         public void Dispose()
         {
             // nothing to do here
         }

         public TestGroupInfo GetInfo()
         {
             // Builds a detached summary tree. TestIDs is copied into a new list, so later edits
             // to the group do not change the summary.
             TestGroupInfo info = new TestGroupInfo();
             info.LongName = LongName;
             info.Tests = new List<int>(TestIDs);
             foreach (TestGroup tg in SubGroups)
             {
                 info.SubGroupInfo.Add(tg.GetInfo());
             }

             return info;
         }


     }// class TestGroup
	
	
} // namespace ZenriVio
