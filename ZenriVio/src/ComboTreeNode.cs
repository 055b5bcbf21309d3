/*
 * A TreeNode that carries a OneOfNCombo along with its displayed title.
 */
using System.Windows.Forms;

using TestStepLib;

namespace ZenriVio
{
	public class ComboTreeNode : TreeNode
	{
		public OneOfNCombo Combo;

		public ComboTreeNode(string title, OneOfNCombo combo) : base(title)
		{ Combo = combo; }
	}
}
