using System;
using System.Drawing;
using System.Windows.Forms;
using TestStepLib;
using AgtAppUtilClass;

namespace ZenriVio
{
    // Treeviews set to a field that handles creation of the tree
    // It has a combo box control that starts out hidden, then gets
    // placed next to the tree node that it corresponds to,
    // when the user clicks on that tree node
    // Currently the treeview lines up with the combobox.
    public class ComboboxTreeView : TreeView
    {
        private Font mBoldFont;
		private bool mScrolling;
        private void UpdateControls()
        {
            // Begin and end update bracket the walk so the tree repaints once rather than per
            // node.
            BeginUpdate();
            if (Nodes != null && Nodes.Count > 0)
                UpdateControl(Nodes[0]);
            EndUpdate();
        }

        public ComboboxTreeView()
        {
            // The font is captured at construction, so later font changes on the tree do not
            // affect nodes marked with it.
            mBoldFont = Font;
        }
        void UpdateControl(TreeNode n)
        {
      
            if (n == null)
            {
                return;
            }

            try
            {
                if (n.Tag != null)
                {
                    // Any node with a Tag must hold a combo; another type throws here and is
                    // reported to the user.
                    OneOfNCombo c = (OneOfNCombo)n.Tag;
                    // While scrolling, combos are hidden so they do not float at stale positions.
                    if (mScrolling)
                        c.GetControl().Visible = false;
                    else
                        if (n.IsVisible)
                        {
                            if (n.Text == "#Avgs" && n.Parent != null && n.Parent.Text == "Templates") 
                            {
                                AppDebug.GetDebug();
                            }

                            c.GetControl().Visible = true;
						
                            if (!n.IsVisible)
                            {
                                AppDebug.GetDebug();
                            }
                            // The combo sits 10 pixels right of the node text, matching the node's
                            // top and height.
                            c.GetControl().Location = new Point(n.Bounds.Right + 10/*indent*/, n.Bounds.Top);
                            c.GetControl().Height = n.Bounds.Height;
                            c.GetControl().Update();
                            c.GetControl().BringToFront();
                        }
                        else
                            c.GetControl().Visible = false;
                    n.NodeFont = mBoldFont;
                }
            }
            catch (Exception ex)
            {
                UserMsg.Tell(ex.Message, UserMsg.EMsgType.Error);
            }

            // Children are visited even when the parent failed, so one bad node does not hide the
            // rest.
            foreach (TreeNode c in n.Nodes)
            {
                UpdateControl(c);
            }
        }
    }
}
