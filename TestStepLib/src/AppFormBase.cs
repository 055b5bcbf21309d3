using System.Windows.Forms;

namespace TestStepLib
{
    /// <summary>
    /// Base of the framework's dialogs, with the settings object the designer gives each.
    /// </summary>
    public class AppFormBase : Form
    {
        /// <summary>
        /// The dialog's designer settings.
        /// </summary>
        public class Settings
        {
        }

        private Settings mMySettings = new Settings();

        public Settings MySettings
        {
            get { return mMySettings; }
            set { mMySettings = value; }
        }
    }
}
