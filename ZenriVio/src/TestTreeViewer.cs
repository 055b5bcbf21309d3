/*
 * Keeps a WinForms TreeView in step with a tree of test groups and tests. It builds one node per
 * visible group and per test and stores that group or Test in the node's Tag. It then listens to
 * the test tree and the compliance reporter to repaint state images, and to the TreeView to
 * cascade check marks and report selection. Image updates raised by test and group state changes
 * are posted to the TreeView's thread with BeginInvoke. Leaf nodes are read as tests and nodes
 * with children as groups, and every walk starts from the single root at Nodes[0].
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using TestStepLib;
using TestStepLib.Objects;
using TestStepLib.TestPlan;
using System.Drawing;
using System.Collections;

namespace ZenriVio
{
    /// <summary>
    /// This class encapsulates all control of the TreeView,
    /// such as updating the state images in the TreeView and
    /// displaying the results while the test is going
    /// </summary>
    /// 
    public class TestTreeViewer : ISelectedTestIdsProvider
    {
        #region Private Members
        
        private TreeView mTreeView;
        private TestTree mTestTree;
        private ComplianceReporter mReporter;
        /// <summary>
        /// Set while this class changes check marks itself, so AfterCheck events raised during that
        /// work do not start a second cascade.
        /// </summary>
        private bool mInCheckChanged;
        
        private delegate void VoidTestGroupDelegate(TestGroup g);
        /// <summary>
        /// Parameterless delegate used to wrap UI work that is posted through BeginInvoke.
        /// </summary>
        private delegate void VoidVoidDelegate();

        #endregion

        #region Public properties
        
        #endregion
                          
        #region Constructor        

        // The UI thread must have created the given TreeView (tv).
        public TestTreeViewer(TestTree testTree, TreeView tv, ComplianceReporter r)
        {            
            mTestTree = testTree;
            mTreeView = tv;
            // Subscribes to the reporter's added, deleted and changed events; each of them ends in
            // UpdateTestNode for the affected test.
            this.SetReporter(r);

            // Nodes are built before the TreeView handlers are attached, so building them runs
            // neither AfterSelect nor AfterCheck handling here.
            this.Init();
            tv.AfterSelect+=new TreeViewEventHandler(tv_AfterSelect);
            mTestTree.GroupStateChanged += new TestGroup.GroupStateHandler(mTestTree_GroupStateChanged);
            mTestTree.TestStateChanged += new Test.StateHandler(mTestTree_TestStateChanged);           
            mTreeView.AfterCheck += new TreeViewEventHandler(mTreeView_AfterCheck);
            
        }
        #endregion
                                                                                
        #region Event Firing

        // Raised when tests are checked or unchecked
        public delegate void CheckChangedHandler(object sender, CheckChangedEventArgs e);
        /// <summary>
        /// Raised after check marks change, from user clicks, DoRecursiveCheck and CheckAllNodes;
        /// Checked carries the value that was applied.
        /// </summary>
        public event CheckChangedHandler CheckChanged;
        public class CheckChangedEventArgs : EventArgs
        {
            public bool Checked;
            public CheckChangedEventArgs(bool chk)
            {
                Checked = chk;
            }
        }

        public delegate void SelectionChangedHandler(object sender, SelectionChangedEventArgs e);
        public event SelectionChangedHandler SelectionChanged;
        public class SelectionChangedEventArgs : EventArgs
        {
            public Test Test;
            public TestGroup Group;
            public bool IndividualTest;
            public TreeNode Node;
            /// <summary>
            /// For a leaf, only Test is set and IndividualTest is true; for a group, only Group is
            /// set. Either may still be null if the node's Tag holds another type.
            /// </summary>
            public SelectionChangedEventArgs(Test T, TestGroup G, bool Individual, TreeNode n)
            {
                Test = T;
                Group = G;
                IndividualTest = Individual;
                Node = n;
            }
        }

        /// <summary>
        /// Classifies the selected node by whether it has children: a leaf is read as a Test, any
        /// other node as a TestGroup.
        /// </summary>
        public void tv_AfterSelect(object sender, TreeViewEventArgs e)
        {
            bool IndividualTest = false;
            Test t = null;
            TestGroup g = null;
            if (e.Node.Nodes.Count == 0)
            {
                IndividualTest = true;
                t = e.Node.Tag as Test;                
            }
            else
            {
                g = e.Node.Tag as TestGroup;
            }         
            
            // Fire Event.
            if (SelectionChanged != null)
                SelectionChanged(this, new SelectionChangedEventArgs(t, g, IndividualTest, e.Node));
        }

        #endregion

        #region Private Reporting Event Handlers
                
        /// <summary>
        /// Adds the three result handlers to the given reporter.
        /// </summary>
        public void SetReporter(ComplianceReporter r)
        {            
            mReporter = r;
            mReporter.ResultAdded += new ComplianceReporter.ResultChangedHandler(this.ResultAdded);
            mReporter.ResultDeleted += new ComplianceReporter.ResultChangedHandler(this.ResultDeleted);
            mReporter.ResultChanged += new ComplianceReporter.ResultChangedHandler(this.ResultChanged);
        }
        
        public void ResultChanged(object sender, ComplianceReporter.ResultEventArgs e)
        {            
            this.UpdateResult(e.test, e.result);           
        }

        #endregion

        #region TestTree Event Handlers
        
        /// <summary>
        /// Posts both the node lookup and the image update to the UI thread. The test handler
        /// differs: it finds the node and picks the image on the raising thread and posts only the
        /// assignment.
        /// </summary>
        private void mTestTree_GroupStateChanged(object sender, TestGroup.GroupStateEventArgs e)
        {
            VoidVoidDelegate t = delegate
            {
                UpdateGroupNode(e.group);
            };
            mBeginInvokeInUi(t);
        }

        private void mBeginInvokeInUi(Delegate d)
        {
            this.mBeginInvokeInUi(d, null);
        }

        /// <summary>
        /// BeginInvoke returns without waiting, so updates are queued in the order they are raised
        /// and run later on the thread that owns the TreeView's handle. When o is non-null it is
        /// passed as the single argument to d, so d must then take one parameter.
        /// </summary>
        private void mBeginInvokeInUi(Delegate d, object o)
        {           
            if (o == null)           
                mTreeView.BeginInvoke(d);            
            else            
                mTreeView.BeginInvoke(d, new object[] { o });           
        }

        private void mTestTree_TestStateChanged(object sender, Test.TestStateEventArgs e)
        {
            UpdateTestNode(e.test);
        }

        private void UpdateTestNode(Test t)
        {
            // A test with no node, for example one inside a hidden group, is ignored.
            TreeNode n = mGetTestNode(t);
            if (n != null)
            {
                // The image comes from the test's state, unless the test plan manager's capability
                // is enabled, in which case its index for the test's ID is used instead.
                int index = TestImages.GetTestStateImage(t.State);
                if (TestPlanMgr.I.CapabilityEnabled)
                {
                    index = TestPlanMgr.I.GetTestStatImageIndex(t.Header.ID);
                }

                // The index is captured here, so the UI thread applies the value chosen at the
                // time of the event.
                VoidVoidDelegate del = delegate
                {
                    n.SelectedImageIndex = n.ImageIndex = index;                         
                };

                mBeginInvokeInUi(del);
            }
        }

        private void UpdateGroupNode(TestGroup g)
        {                      
            // Get the tree node that corresponds to the updated testGroup
            // (Note: Root node is already known)
            if (mTreeView.Nodes.Count > 0)
            {
                // When no group node matches, n is null and the overload below only writes a trace
                // message.
                TreeNode n = mGetGroupNode(mTreeView.Nodes[0], g);
                this.UpdateGroupNode(n, g);
            }            
        }

        /// <summary>
        /// Walks the subtree depth-first; only checked leaves tagged with a Test add their
        /// Header.ID, so the check state of group nodes is ignored and IDs come out in tree order.
        /// </summary>
        void RecursiveGetCheckedTestList(List<int> list, TreeNode node)
        {
            // If test node, check it and add it to the list.
            if (node.Nodes == null || node.Nodes.Count == 0)
            {
                if (node.Checked == true)
                {
                    Test t = node.Tag as Test;

                    if (t != null)
                    {
                        list.Add(t.Header.ID);
                    }
                }
            }
            else // group node... go through its tests.
            {
                foreach (TreeNode t in node.Nodes)
                {
                    RecursiveGetCheckedTestList(list, t);
                }
            }
        }

        /// <summary>
        /// Gets the IDs of all checked tests in the TreeView.
        /// </summary>
        /// <returns>List of checked test IDs</returns>
        public List<int> GetCheckedTestList()
        {
            // Stays empty when the tree has no nodes.
            List<int> list = new List<int>();
            if (mTreeView.Nodes.Count > 0)
            {
                RecursiveGetCheckedTestList(list, mTreeView.Nodes[0]);
            }
            return list;
        }

        private TreeNode mGetGroupNode(TreeNode root, TestGroup g)
        {
            // Depth-first search that returns only nodes with children, so a group that became a
            // leaf because it holds no tests or subgroups is never found.
            TestGroup grp = root.Tag as TestGroup;

            // Gets a Test Group node from the TreeView that 
            // corresponds to the given Group.  NULL if the Node isn't found
            // Since this is called recursively, the given node may or may not have child nodes.
            // Return the node if the node is a test group, has child nodes, and matches the given group.
            if (root.Tag != null && root.Nodes.Count > 0 && grp.Equals(g))
            {                
                return root;
            }
            else
            {
                foreach (TreeNode n in root.Nodes)
                {
                    // Does this node have children (ie, is it a group)?
                    if (n.Nodes.Count > 0)
                    {
                        // Every node with children was built for a TestGroup by BuildTreeView, so
                        // the cast yields a group here.
                        if ((n.Tag as TestGroup).Equals(g))
                        {
                            return n;
                        }
                        else // Get the child nodes
                        {
                            TreeNode child = mGetGroupNode(n, g);
                            if (child != null)
                                return child;
                        }
                    }
                }
            }
            return null;
        }

        private void UpdateResult(Test t, ReportedTest cr)
        {
            // The reported result is not read; the node is repainted from the test's current
            // state.
            UpdateTestNode(t);            
        }

        private void ResultAdded(object sender, ComplianceReporter.ResultEventArgs e)
        {
            UpdateResult(e.test, e.result);
        }

        private void ResultDeleted(object sender, ComplianceReporter.ResultEventArgs e)
        {
            UpdateResult(e.test, e.result);
        }
        #endregion
                                      
        #region Tree Population
        
        /// <summary>
        /// Hidden groups are skipped together with all their descendants. Within a group, test
        /// nodes come first in TestIDs order, then subgroup nodes in SubGroups order. A group with
        /// no tests and no visible subgroups becomes a leaf node and is later treated like a test.
        /// </summary>
        private void BuildTreeView(TreeNodeCollection root, TestGroup g)
        {
            if (root != null && g != null && g.Hidden == false)
            {                
                // The root's label is later replaced by the mRootText label in UpdateTreeNode and
                // UpdateUnavailableTags.
                TreeNode n = new TreeNode(g.LongName);
                n.Tag = g;
                if (g.TestIDs != null)
                {
                    foreach (int i in g.TestIDs)
                    {                        
                        // Assumes every ID in TestIDs resolves to a test.
                        Test t = mTestTree.GetTest(i);
                        TreeNode tn = new TreeNode(t.Header.TreeName);
                        tn.Tag = t;

                        n.Nodes.Add(tn);
                    }
                }                
                foreach (TestGroup grp in g.SubGroups)
                {
                    BuildTreeView(n.Nodes, grp);
                }              
                // The group node is added only after its whole subtree is built.
                root.Add(n);
            }
        }

        /// <summary>
        /// Walks up to the root, giving each ancestor the same image as the node, which overwrites
        /// any group images on the way.
        /// </summary>
        public void SetNodeAndParentsImage(TreeNode n, int index)
        {
            if (n != null)
            {
                n.ImageIndex = index;
                n.SelectedImageIndex = index;
                if (n.Parent != null)
                    SetNodeAndParentsImage(n.Parent, index);
            }
        }

        // Checks or unchecks the given node and its children, updates the
        // parents' check state and fires the CheckChanged event (which knows how to 
        // force subscribers to update)

        public void DoRecursiveCheck(TreeNode n, bool Checked)
        {                   
            try
            {                
                // BeginUpdate stops repainting while many nodes change, and the flag makes the
                // AfterCheck events raised by each Checked assignment return early.
                mTreeView.BeginUpdate();
                mInCheckChanged = true;
                CheckNodeAndChildren(n, Checked);
                // Ancestors are updated after the subtree, so they see the new child states.
                UpdateParentNodeCheck(n.Parent, n, Checked);                
            }
            finally
            {
                // The finally block clears the flag, resumes painting and fires CheckChanged even
                // when the cascade throws.
                mInCheckChanged = false;
                mTreeView.EndUpdate();
                FireCheckChanged(Checked);
            }
        }

        /// <summary>
        /// Setting Checked from code raises AfterCheck with action Unknown, which is not cascaded;
        /// only user actions, or the ByMouse arguments that CheckSingleTest and CheckTestList pass,
        /// reach DoRecursiveCheck.
        /// </summary>
        private void mTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (mInCheckChanged)
                return;

            mInCheckChanged = true;
                if (e.Action != TreeViewAction.Unknown)
                {
                    DoRecursiveCheck(e.Node, e.Node.Checked);
                    FireCheckChanged(e.Node.Checked);
                }
            mInCheckChanged = false;
        }

        private void FireCheckChanged(bool Checked)
        {
            if (CheckChanged != null)
                CheckChanged(this, new CheckChangedEventArgs(Checked));
        }

        /// <summary>
        /// Relabels and recolors every node from the given list, starting at the root.
        /// </summary>
        public void UpdateUnavailableTags(List<Test> UnavailableTestList)
        {
            if (mTreeView.Nodes.Count > 0)
            {
                UpdateUnavailableTagsHelper(UnavailableTestList, mTreeView.Nodes[0]);
            }
        }

        /// <summary>
        /// Post-order recursion that returns the number of unavailable leaves under the node. A
        /// group label reads "(All Unavailable)" when that number equals its leaf count, or "(k/n
        /// Unavailable)" otherwise; for example 2 unavailable of 5 leaves gives "(2/5 Unavailable)
        /// Name".
        /// </summary>
        private int UpdateUnavailableTagsHelper(List<Test> UnavailableTestList,TreeNode node)
        {
            int unavailableCount = 0;
            bool allUnavailable = false;
            if (node.Nodes.Count == 0) // It's  a test
            {
                // Contains uses the list's equality check on Test; a leaf whose Tag is not a Test
                // is looked up as null.
                if (UnavailableTestList.Contains(node.Tag as Test) == true)
                    unavailableCount = 1;
                else
                    unavailableCount = 0;
            }
            foreach (TreeNode n in node.Nodes)
            {
                unavailableCount += UpdateUnavailableTagsHelper(UnavailableTestList, n);
            }

            string text = "";

            if (node.Nodes.Count == 0) // It's a test
            {
                Test t = node.Tag as Test;

                if (t != null)
                {
                    text = t.Header.TreeName;
                    if (unavailableCount > 0)
                    {
                        text = "(Unavailable) " + text;
                        allUnavailable = true;
                    }
                }
            }
            else
            {
                TestGroup g = node.Tag as TestGroup;

                if (g != null)
                {
                    text = node.Parent == null ? mRootText(g) : g.LongName;
                    if (unavailableCount > 0)
                    {
                        string text2 = "All";
                        // CountTests counts leaf nodes, so empty groups shown as leaves add to the
                        // total.
                        int total = CountTests(node);
                        if (unavailableCount < total)
                            text2 = unavailableCount + "/" + CountTests(node);
                        else
                            allUnavailable = true;
                        text = "(" + text2 + " Unavailable) " + text;
                    }
                }
            }
            // Text is assigned only when it differs from the current label.
            if (node.Text != text)
            {
                node.Text = text;
            }

            // Any unavailable leaf gives dark gray, all unavailable give light gray, none resets
            // to black.
            this.mFormatNodeDisabled(node, unavailableCount > 0, allUnavailable);

            if (node.Nodes.Count == 0) // It's a test
            {
                Test t = node.Tag as Test;

                if ((t != null) && (t.Header != null)
                    && (t.Header.Experimental))
                {
                    // Runs after the gray formatting, so experimental tests always end up in this
                    // blue tone.
                    node.ForeColor = Color.FromArgb(100, 100, 200);
                }
            }

            return unavailableCount;
        }

        /// <summary>
        /// Returns 1 for a leaf, otherwise the sum over children, i.e. the number of leaves below
        /// the node.
        /// </summary>
        private int CountTests(TreeNode node)
        {
            int sum = 0;
            if (node.Nodes.Count == 0)
            {
                sum = 1;
            }
            else
            {
                foreach (TreeNode n in node.Nodes)
                {
                    sum += CountTests(n);
                }
            }
            return sum;
        }

        /// <summary>
        /// Unchecking a node unchecks every ancestor. Checking sets the parent only when all other
        /// children are checked; the child itself is skipped because the caller already set it. The
        /// resulting value moves upward, so a parent that stays unchecked also clears its
        /// ancestors. For example, with children A and B under P and B unchecked, checking A leaves
        /// P unchecked and unchecks every node above P.
        /// </summary>
        private void UpdateParentNodeCheck(TreeNode parent, TreeNode child, bool Check)
        {
            if (parent == null)
                return;
            if (Check == false)
            {
                parent.Checked = false;
                UpdateParentNodeCheck(parent.Parent, parent, false);
            }
            else // Check == true.
            {
                // Only set parent Check to true if all child nodes are checked.
                bool SetToTrue = true;
                foreach(TreeNode n in parent.Nodes)
                {
                    if (child != n && n.Checked == false)
                        SetToTrue = false;
                }
                parent.Checked = SetToTrue;
                UpdateParentNodeCheck(parent.Parent, parent, SetToTrue);
            }
        }

        /// <summary>
        /// Counts checked leaves only; zero when the tree is empty.
        /// </summary>
        public int CountAllChecks()
        {
            if (mTreeView.Nodes.Count > 0)
                return CountAllChecks(mTreeView.Nodes[0]);
            return 0;
        }

        public int CountAllChecks(TreeNode node)
        {
            int sum = 0;
            if (node.Nodes == null || node.Nodes.Count == 0)
            {
                if (node.Checked == false)
                    return 0;
                else
                    return 1;

            }
            else
            {
                foreach (TreeNode n in node.Nodes)
                {
                    sum += CountAllChecks(n);
                }
            }
            return sum;
        }
        
        public void CheckSingleTest(Test t)
        {
            if (mTreeView.Nodes.Count > 0)
            {
                // Clearing all checks fires CheckChanged with false before the single test is
                // checked.
                CheckAllNodes(false);
                TreeNode n = mGetTestNode(mTreeView.Nodes[0], t);
                if (n != null) 
                {
                    n.Checked = true;
                    // Runs the AfterCheck handler as if the user had clicked, so parents are
                    // updated and CheckChanged fires again.
                    mTreeView_AfterCheck(this, new TreeViewEventArgs(n, TreeViewAction.ByMouse));
                }
            }
        }

        public void CheckTestList(ArrayList listOfTestIds)
        {
            List<int> tmpList = new List<int>(); 
            // Each element is unboxed to int; a non-int entry throws InvalidCastException in this
            // loop.
            foreach (int i in listOfTestIds)
            {
                tmpList.Add(i);
            }
            CheckTestList(tmpList);
        }

        public void CheckTestList(IEnumerable<int> testIds)
        {
            if (mTreeView.Nodes.Count > 0)            
            {
                // Starts from a fully unchecked tree, then checks each ID whose test has a node;
                // IDs without a node are skipped.
                CheckAllNodes(false);
                foreach (int i in testIds)
                {
                    Test t = mTestTree.GetTest(i);
                    TreeNode n = mGetTestNode(mTreeView.Nodes[0], t);
                    if (n != null)
                    {
                        n.Checked = true;
                        // Each found node runs its own cascade and CheckChanged event.
                        mTreeView_AfterCheck(this, new TreeViewEventArgs(n, TreeViewAction.ByMouse));
                    }
                }
                
            }
        }

        public void CheckAllNodes(bool Checked)
        {
                        if (mTreeView.Nodes.Count > 0)
            {
                CheckNodeAndChildren(mTreeView.Nodes[0], Checked);
            }
            // Fires even when the tree is empty.
            FireCheckChanged(Checked);
        }

        private void CheckNodeAndChildren(TreeNode node, bool Check)
        {
            if (node != null)
            {
                // This assignment raises AfterCheck with action Unknown, which the handler does
                // not cascade.
                node.Checked = Check;
                foreach (TreeNode n in node.Nodes)
                {
                    CheckNodeAndChildren(n, Check);
                }                
            }
        }

        /// <summary>
        /// New nodes are created, so earlier checks and images are lost.
        /// </summary>
        public void Init()
        {
            // Clear and re-build TreeNodes
            mTreeView.Nodes.Clear();
            // Get the tree from the TestTree object.
            this.BuildTreeView(mTreeView.Nodes, mTestTree.GetAllowedTestTree());
        }

        /// <summary>
        /// Must be paired with EndUpdate; UsingLongUpdate pairs the two automatically.
        /// </summary>
        public void BeginUpdate()
        {
            mTreeView.BeginUpdate();
        }

        public void EndUpdate()
        {
            mTreeView.EndUpdate();
        }
        // Marks the given test as available or unavailable based on
        // the 'available' parameter.  If ChangeChecked is true, the node's
        // checked state is also set to 'Available' and its parents are updated.
        public void MarkAvailable(Test t, bool Available, bool ChangeChecked)
        {
            // With ChangeChecked, the node is checked when the test is available and unchecked
            // otherwise, and its ancestors follow; an unavailable node is shown as fully
            // unavailable.
            TreeNode n = mGetTestNode(t);
            if (n != null)
            {
                if (ChangeChecked)
                {
                    n.Checked = Available;
                    UpdateParentNodeCheck(n.Parent, n, n.Checked);
                }
                this.mFormatNodeDisabled(n, !Available, !Available);
            }
        }

        private void mFormatNodeDisabled(TreeNode treeNode, bool anyUnavailable, bool allUnavailable)
        {
            if (allUnavailable)
            {
                treeNode.ForeColor = Color.FromArgb(150, 150, 150);
            }
            else if (anyUnavailable)
            {
                treeNode.ForeColor = Color.FromArgb(100, 100, 100);
            }
            else
            {
                treeNode.ForeColor = Color.Black;
            }
        }

        // Helper Function to get the node in the treeview (n) that match the given test (t)        
         private TreeNode mGetTestNode(TreeNode n, Test t)
        {                      
            // Tag is an object, so this compares references; the first match in depth-first order
            // is returned.
            if (n.Tag == t)
                return n;

            foreach (TreeNode i in n.Nodes)
            {             
                TreeNode child = mGetTestNode(i, t);
                    
                if (child != null)
                    return child;
            }
            return null;
        }

         // Helper Function to get the node in the treeview that match the given test
         private TreeNode mGetTestNode(Test t)
         {             
             // Returns null when the tree has no nodes.
             if (mTreeView.Nodes.Count > 0)             
                return mGetTestNode(mTreeView.Nodes[0], t);             
             return null;
         }       

        /// <summary>
        /// Maps the test's state to a TestImages state and uses its numeric value as the image
        /// index; a state not listed keeps NOT_TESTED. Unlike UpdateTestNode(Test) it sets the node
        /// directly on the calling thread.
        /// </summary>
        private void UpdateTestNode(TreeNode n, Test t)                  
        {
            TestImages.TestStates ts = TestImages.TestStates.NOT_TESTED;
            switch (t.State)
            {
                case Test.TestState.FAIL:
                    ts = TestImages.TestStates.FAIL;
                    break;
                case Test.TestState.PASS:
                    ts = TestImages.TestStates.PASS;
                    break;
                case Test.TestState.TESTING:
                    ts = TestImages.TestStates.TESTING;
                    break;
                case Test.TestState.UNTESTED:
                    ts = TestImages.TestStates.NOT_TESTED;
                    break;
            }
            n.ImageIndex = n.SelectedImageIndex = (int)ts;

            if (TestPlanMgr.I.CapabilityEnabled)
            {
                n.SelectedImageIndex = n.ImageIndex = TestPlanMgr.I.GetTestStatImageIndex(t.Header.ID);
            }
           
        }
        /// <summary>
        /// With the capability enabled, the index is chosen from the IDs of all tests in the group
        /// and its descendants, including subgroups that are hidden in the tree.
        /// </summary>
        public void UpdateGroupNode(TreeNode n, TestGroup g)                    
        {
            int index = TestImages.GetGroupStateImage(g);
            if (TestPlanMgr.I.CapabilityEnabled)
            {
                index = TestPlanMgr.I.GetGroupStateImageIndex(mGetTestIdsInAndBelowGroup(g));
            }

            if (n != null)
            {
                n.SelectedImageIndex = n.ImageIndex = index;
            }
            else
            {
                AppDebug.Trace("Tried to access null TestNode");
            }
        }

        /// <summary>
        /// Collects IDs depth-first, each group's own TestIDs before those of its subgroups.
        /// </summary>
        private static List<int> mGetTestIdsInAndBelowGroup(TestGroup g)
        {
            List<int> result = new List<int>();
            mRecursiveGetTestIdsInAndBelowGroup(g, ref result);
            return result;
        }

        private static void mRecursiveGetTestIdsInAndBelowGroup(TestGroup g, ref List<int> result)
        {
            // Assumes SubGroups is non-null here. TestIDs may be null, as in BuildTreeView.
            if (g.TestIDs != null)
                result.AddRange(g.TestIDs);
            foreach (TestGroup subgroup in g.SubGroups)
            {
                mRecursiveGetTestIdsInAndBelowGroup(subgroup, ref result);
            }
        }
                
        /// <summary>
        /// Read only by mRootText to label the root node.
        /// </summary>
        TestFilter mTestFilter;
        public void SetTestFilter(TestFilter f)
        {
            mTestFilter = f;
        }

        /// <summary>
        /// The top node's label: the group's name and the filter status, which reads "N Tests"
        /// when the filter has no status string.
        /// </summary>
        private string mRootText(TestGroup g)
        {
            // With no filter, or when the chosen text is empty, the label is just LongName. A
            // filter with a null status string and 12 allowed tests gives "Name (Tree Filter: 12
            // Tests)".
            string filterText = "";
            if (mTestFilter != null && mTestFilter.FilterStatusString != null)
            {
                filterText = mTestFilter.FilterStatusString;
            }
            else if (mTestFilter != null)
            {
                filterText = mTestFilter.AllowedTests.Length + " Tests";
            }
            
            if (filterText == string.Empty)
            {
                return g.LongName;
            }
            return g.LongName + " (Tree Filter: " + filterText + ")";
        }

        /// <summary>
        /// Relabels the root, then repaints each child and recurses into it, so every node below
        /// the root is painted once through its parent's loop; the root's own image is set by
        /// UpdateTreeNodes.
        /// </summary>
        public void UpdateTreeNode(TreeNode root)
        {
            if (root != null && root.Parent == null)
            {
                TestGroup g = root.Tag as TestGroup;
                if (g != null)
                {
                    root.Text = mRootText(g);
                }
            }
            foreach (TreeNode n in root.Nodes)
            {
                if (n.Nodes.Count == 0)
                {
                    Test t = n.Tag as Test;
                    if (t != null)
                    {
                        this.UpdateTestNode(n, t);
                    }
                }
                if (n.Nodes.Count > 0)
                {
                    TestGroup g = n.Tag as TestGroup;
                    if (g != null)
                    {
                        this.UpdateGroupNode(n, g);
                    }
                }             
                this.UpdateTreeNode(n);
            }
        }

        /// <summary>
        /// A test counts once its state is anything but UNTESTED; a group counts when its
        /// completion state is partial or complete.
        /// </summary>
        private bool NodeHasResults(TreeNode n)
        {
            bool HasAnyResults;            

            if (n.Nodes.Count == 0)
            {
                Test t = n.Tag as Test;
                if (t == null)
                    return false;                

                HasAnyResults = (t.State != Test.TestState.UNTESTED);
            }
            else
            {
                TestGroup g = n.Tag as TestGroup;
                if (g == null)
                    return false;

                if (g.CompletionState == TestGroup.CompletionStates.UNTESTED)
                    HasAnyResults = false;
                else // PARTIAL or COMPLETE
                    HasAnyResults = true;
            }
            return HasAnyResults;
        }

        /// <summary>
        /// Returns null when nothing is selected or the selected node's Tag does not match its leaf
        /// or group shape.
        /// </summary>
        public SelectionChangedEventArgs GetSelectedTestOrGroup()
        {
            SelectionChangedEventArgs sea = null;

            TreeNode n = mTreeView.SelectedNode;

            if ((n != null) 
                && (n.Nodes != null))
            {
                if (n.Nodes.Count == 0)
                {
                    Test t = n.Tag as Test;
                    if (t != null)
                    {
                        sea = new SelectionChangedEventArgs(t, null, true, n);
                    }
                }
                else
                {
                    TestGroup g = n.Tag as TestGroup;
                    if (g != null)
                    {
                        sea = new SelectionChangedEventArgs(null, g, false, n);
                    }
                }
            }


            return sea;
        }

        /// <summary>
        /// Gets the first test (or child test) of the given test or group
        /// </summary>
        /// <returns></returns>
        public Test GetFirstSelectedTest()
        {
            // Returns null when nothing is selected.
            TreeNode n = mTreeView.SelectedNode;
            // Returns null when nothing is selected.
            if (n == null)
                return null;
            if (n.Nodes.Count == 0)
            {
                Test t = n.Tag as Test;
                return t;
            }
            else // Get first child test.
            {
                return this.GetFirstTestInNode(n);                
            }
        }

        /// <summary>
        /// Depth-first search; a leaf whose Tag is not a Test yields null and the search goes on to
        /// the next child.
        /// </summary>
        public Test GetFirstTestInNode(TreeNode n)
        {
            Test t = null;
            if (n.Nodes.Count == 0) // Got a test
            {
                Test childTest = n.Tag as Test;
                return childTest;
            }
            // Go through and find a test if anywhere in the groups children.
            // This is recursive. If there are nested groups, the method will
            // call itself, until a test is found.
            foreach (TreeNode n1 in n.Nodes)
            {
                t = GetFirstTestInNode(n1);
                if (t != null)
                    break;
            }
            return t;
        }

        /// <summary>
        /// Returns null for a group, unlike GetFirstSelectedTest.
        /// </summary>
        public Test GetSelectedTest()
        {
            TreeNode n = mTreeView.SelectedNode;
            if (n == null)
                return null;
            if (n.Nodes.Count == 0)
            {
                Test t = n.Tag as Test;
                return t;              
            }
            else
                return null;
        }

        /// <summary>
        /// Returns false when nothing is selected.
        /// </summary>
        public bool SelectedNodeHasSomeResults()
        {
            bool HasAnyResults;

            TreeNode n = mTreeView.SelectedNode;
            if (n == null)
                return false;

            HasAnyResults = NodeHasResults(n);

            return HasAnyResults;
        }
                
        private bool NodeHasAllResults(TreeNode n)
        {
            bool HasAllResults;
            
            // TESTING and UNTESTED tests do not count as having all results; only PASS or FAIL
            // does.
            if (n.Nodes.Count == 0) // it is a test case.
            {
                Test t = n.Tag as Test;
                if (t == null)
                    return false;
                
                Test.TestState state = t.State;                
                HasAllResults = (state == Test.TestState.PASS || state == Test.TestState.FAIL);
            }
            else
            {
                TestGroup g = n.Tag as TestGroup;
                if (g == null)
                    return false;
                
                HasAllResults = (g.CompletionState == TestGroup.CompletionStates.COMPLETE);
            }
            return HasAllResults;
        }

        /// <summary>
        /// Returns false when nothing is selected.
        /// </summary>
        public bool SelectedNodeHasAllResults()
        {
            bool HasAllResults;

            TreeNode n = mTreeView.SelectedNode;            
            if (n == null)
                return false;
                                
            HasAllResults = NodeHasAllResults(n);
            
            return HasAllResults;

           
        }

        /// <summary>
        /// Each read starts a new BeginUpdate that lasts until the returned object is disposed, so
        /// it belongs in a using statement.
        /// </summary>
        public IDisposable UsingLongUpdate { get { return new LongUpdate(mTreeView); } }

        /// <summary>
        /// This function updates the TreeView TestState and GroupState images.
        /// It can be called to refresh the display if something else (ie ResultsWindow)
        /// changes the colors of the results.
        /// </summary>
        public void UpdateTreeNodes()
        {                        
            mTreeView.BeginUpdate();
            if (mTreeView.Nodes.Count > 0)
            {                
                if (mTreeView.Nodes[0] != null)
                {
                    TestGroup g = mTreeView.Nodes[0].Tag as TestGroup;                    
                    if (g != null)
                    {
                        // The root group's Update runs before any image is chosen.
                        g.Update();
                    }
                }                               
                UpdateTreeNode(mTreeView.Nodes[0]);

                TestGroup g2 = mTreeView.Nodes[0].Tag as TestGroup;
                if (g2 != null)
                {
                    // The root's image is set last, because UpdateTreeNode paints only the nodes
                    // below the root.
                    this.UpdateGroupNode(mTreeView.Nodes[0], g2);
                }
            }
            mTreeView.EndUpdate();
        }

        /// <summary>
        /// Ties one BeginUpdate to one EndUpdate; Dispose ends the update on the first call only.
        /// </summary>
        class LongUpdate : IDisposable
        {
            bool mDisposed = false;
            TreeView mUserControl;

            public LongUpdate(TreeView userControl)
            {
                mUserControl = userControl;
                if (mUserControl != null)
                {
                    mUserControl.BeginUpdate();
                }
            }

            private LongUpdate()
            {
            }

            public void Dispose()
            {
                if (!mDisposed)
                {
                    if (mUserControl != null)
                    {
                        mUserControl.EndUpdate();
                    }
                }
                mDisposed = true;
            }

            ~LongUpdate()
            {
            }
        }
                
        #endregion
    }
}
