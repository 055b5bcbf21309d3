using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Agilent.Velmevio.AppFW.Remote.ContextHelp
{
    /// <summary>
    /// Keeps the tooltips of the application's windows and their controls: one ToolTip per window
    /// type, and for each control its help text and remote interface hint. The hint is appended to
    /// the tooltip when ShowRemoteInterfaceHints is on, in the ActiveRemoteLanguage.
    /// </summary>
    public class ContextHelpMgr
    {
        /// <summary>
        /// Language of the remote interface hints.
        /// </summary>
        public enum RemoteLanguage
        {
            Arsl,
            CSharp
        }

        /// <summary>
        /// Owner name under which the main window registers its tooltip.
        /// </summary>
        public const string MAIN_GUI_TYPE_NAME = "ZenriVio.TestHarness";

        private class HelpEntry
        {
            public string OwnerTypeName;
            public string Text;
            public RemoteHint Hint;
        }

        private static readonly ContextHelpMgr sInstance = new ContextHelpMgr();

        private readonly Dictionary<string, ToolTip> mToolTips = new Dictionary<string, ToolTip>();
        private readonly Dictionary<Control, HelpEntry> mControls = new Dictionary<Control, HelpEntry>();
        private readonly Dictionary<ToolBarButton, HelpEntry> mToolBarButtons = new Dictionary<ToolBarButton, HelpEntry>();
        private bool mShowToolTips = true;
        private bool mShowRemoteInterfaceHints;
        private RemoteLanguage mActiveRemoteLanguage = RemoteLanguage.Arsl;

        public static ContextHelpMgr I
        {
            get { return sInstance; }
        }

        /// <summary>
        /// The remote interface the hints describe.
        /// </summary>
        public Type RemoteAteType
        {
            get { return typeof(IRemoteAte); }
        }

        public bool ShowToolTips
        {
            get { return mShowToolTips; }
            set { mShowToolTips = value; UpdateContextHelpWithGlobalProperties(); }
        }

        public bool ShowRemoteInterfaceHints
        {
            get { return mShowRemoteInterfaceHints; }
            set { mShowRemoteInterfaceHints = value; UpdateContextHelpWithGlobalProperties(); }
        }

        public RemoteLanguage ActiveRemoteLanguage
        {
            get { return mActiveRemoteLanguage; }
            set { mActiveRemoteLanguage = value; UpdateContextHelpWithGlobalProperties(); }
        }

        /// <summary>
        /// Makes the ToolTip of the owner's window type; it replaces one registered before for the
        /// same type.
        /// </summary>
        public void RegisterControlToolTip(ContainerControl owner, out ToolTip toolTip)
        {
            toolTip = new ToolTip();
            toolTip.Active = mShowToolTips;
            mToolTips[owner.GetType().FullName] = toolTip;
        }

        public void SetControlToolTipText(ContainerControl owner, Control control, string text)
        {
            SetControlToolTipText(owner.GetType().FullName, control, text);
        }

        /// <summary>
        /// Sets the tooltip of a control of the window registered under ownerTypeName.
        /// </summary>
        public void SetControlToolTipText(string ownerTypeName, Control control, string text)
        {
            mSetControlHelp(ownerTypeName, control, text, null);
        }

        public void SetControlContextHelp(ContainerControl owner, Control control, string text, RemoteHint hint)
        {
            mSetControlHelp(owner.GetType().FullName, control, text, hint);
        }

        public void SetToolBarContextHelp(ToolBarButton button, string text, RemoteHint hint)
        {
            HelpEntry entry = new HelpEntry();
            entry.Text = text;
            entry.Hint = hint;
            mToolBarButtons[button] = entry;
            mApply(button, entry);
        }

        /// <summary>
        /// Applies ShowToolTips, ShowRemoteInterfaceHints and ActiveRemoteLanguage to every tooltip.
        /// </summary>
        public void UpdateContextHelpWithGlobalProperties()
        {
            foreach (ToolTip toolTip in mToolTips.Values)
            {
                toolTip.Active = mShowToolTips;
            }
            foreach (KeyValuePair<Control, HelpEntry> pair in new List<KeyValuePair<Control, HelpEntry>>(mControls))
            {
                mApply(pair.Key, pair.Value);
            }
            foreach (KeyValuePair<ToolBarButton, HelpEntry> pair in mToolBarButtons)
            {
                mApply(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Applies the global properties to one control's tooltip.
        /// </summary>
        public void UpdateContextHelpWithGlobalProperties(Control control)
        {
            HelpEntry entry;
            if (mControls.TryGetValue(control, out entry))
            {
                mApply(control, entry);
            }
        }

        private void mSetControlHelp(string ownerTypeName, Control control, string text, RemoteHint hint)
        {
            if (!mControls.ContainsKey(control))
            {
                control.Disposed += delegate { mControls.Remove(control); };
            }
            HelpEntry entry = new HelpEntry();
            entry.OwnerTypeName = ownerTypeName;
            entry.Text = text;
            entry.Hint = hint;
            mControls[control] = entry;
            mApply(control, entry);
        }

        private void mApply(Control control, HelpEntry entry)
        {
            ToolTip toolTip;
            if (!mToolTips.TryGetValue(entry.OwnerTypeName, out toolTip))
            {
                return;
            }
            toolTip.Active = mShowToolTips;
            toolTip.SetToolTip(control, mMakeText(entry));
        }

        private void mApply(ToolBarButton button, HelpEntry entry)
        {
            button.ToolTipText = mMakeText(entry);
            if (button.Parent != null)
            {
                button.Parent.ShowToolTips = mShowToolTips;
            }
        }

        /// <summary>
        /// The help text, followed by the remote hint when hints are shown.
        /// </summary>
        private string mMakeText(HelpEntry entry)
        {
            if (entry.Hint == null || !mShowRemoteInterfaceHints)
            {
                return entry.Text;
            }
            return entry.Text + "\r\n\r\nRemote interface (" + mActiveRemoteLanguage + "):\r\n" + entry.Hint.ToString(mActiveRemoteLanguage);
        }
    }
}
