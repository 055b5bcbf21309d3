using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AgtAppUtilClass.Utilities
{
    /// <summary>
    /// Window helpers: list column widths, enabling and disabling a dialog's controls.
    /// </summary>
    public static class GuiUtils
    {
        public static void ResizeListViewColumns(ListView list)
        {
            ResizeListViewColumns(list, "");
        }

        /// <summary>
        /// Sizes each column to its widest text, header included; the first column is widened
        /// by the width of firstColumnFudge (room for the items' images).
        /// </summary>
        public static void ResizeListViewColumns(ListView list, string firstColumnFudge)
        {
            const int MARGIN = 12;
            for (int c = 0; c < list.Columns.Count; c++)
            {
                int width = TextRenderer.MeasureText(list.Columns[c].Text, list.Font).Width;
                foreach (ListViewItem item in list.Items)
                {
                    if (c < item.SubItems.Count)
                    {
                        width = Math.Max(width, TextRenderer.MeasureText(item.SubItems[c].Text, list.Font).Width);
                    }
                }
                if (c == 0 && !string.IsNullOrEmpty(firstColumnFudge))
                {
                    width += TextRenderer.MeasureText(firstColumnFudge, list.Font).Width;
                }
                list.Columns[c].Width = width + MARGIN;
            }
        }

        /// <summary>
        /// Disables every control except those listed; the containers of a listed control stay
        /// enabled so that it can be used.
        /// </summary>
        public static void DisableAllControlsExcept(Control.ControlCollection controls, List<Control> exceptThese)
        {
            foreach (Control c in controls)
            {
                if (exceptThese.Contains(c))
                {
                    c.Enabled = true;
                }
                else if (mContainsAny(c, exceptThese))
                {
                    c.Enabled = true;
                    DisableAllControlsExcept(c.Controls, exceptThese);
                }
                else
                {
                    c.Enabled = false;
                }
            }
        }

        /// <summary>Enables the controls and all controls inside them.</summary>
        public static void EnableAllControls(Control.ControlCollection controls)
        {
            foreach (Control c in controls)
            {
                c.Enabled = true;
                EnableAllControls(c.Controls);
            }
        }

        private static bool mContainsAny(Control parent, List<Control> controls)
        {
            foreach (Control c in controls)
            {
                if (parent.Contains(c)) return true;
            }
            return false;
        }
    }
}
