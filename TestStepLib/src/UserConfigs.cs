using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace TestStepLib
{
    /// <summary>
    /// Raised before a configuration combo takes a new value; a handler sets Cancel to refuse it.
    /// </summary>
    public partial class ValidatingControlEventArgs : EventArgs
    {
        public readonly string NewValue;
        public bool Cancel;
        /// <summary>
        /// Why the value was refused, shown beside the control.
        /// </summary>
        public string Message = string.Empty;

        public ValidatingControlEventArgs(string newValue)
        {
            NewValue = newValue;
        }
    }

    /// <summary>
    /// One choice of a configuration combo: its value (written to the config variable) and the
    /// text shown for it. Show hides a choice that does not apply to the current set-up.
    /// </summary>
    public class Choice
    {
        [XmlAttribute("value")]
        public string Value;
        [XmlAttribute("text")]
        public string Text;
        [XmlAttribute("show")]
        public bool Show = true;

        public string DisplayText
        {
            get { return string.IsNullOrEmpty(Text) ? Value : Text; }
        }

        public override string ToString()
        {
            return DisplayText;
        }
    }

    /// <summary>
    /// A configuration variable with one of N values, edited with a combo box on the Configure
    /// tab. The value goes to Config under VariableName; for Alpha combos each choice value is
    /// also a flag variable, "1.0" for the chosen one and "0.0" for the others.
    /// </summary>
    public class OneOfNCombo
    {
        [XmlAttribute("variable")]
        public string VariableName;
        [XmlAttribute("label")]
        public string LabelString;
        public string Description = string.Empty;
        [XmlAttribute("debugonly")]
        public bool DebugOnly;
        [XmlAttribute("type")]
        public ComboType Type = ComboType.Alpha;
        [XmlAttribute("resetconnection")]
        public bool ResetConnectionOnChange;
        /// <summary>
        /// The default values in compliance and in debug mode (empty: the first choice).
        /// </summary>
        [XmlAttribute("compliancedefault")]
        public string ComplianceDefault = string.Empty;
        [XmlAttribute("debugdefault")]
        public string DebugDefault = string.Empty;
        [XmlArray("Choices")]
        [XmlArrayItem("Choice")]
        public Choice[] Choices = new Choice[0];

        /// <summary>
        /// The range a plug-in allows for a numeric combo (it hides the choices outside it).
        /// </summary>
        [XmlIgnore]
        public double Min = double.MinValue;
        [XmlIgnore]
        public double Max = double.MaxValue;

        public event EventHandler ComboChanged;
        public event EventHandler ResetConnection;
        public event ValidatingControlEventHandler Validating;

        private ComboBox mCombo;
        private ErrorProvider mErrorProvider;
        private TreeNode mTreeNode;
        private Evaluator mEvaluator;
        private bool mSettingCombo;

        [XmlIgnore]
        public TreeNode TreeNode
        {
            get { return mTreeNode; }
            set { mTreeNode = value; }
        }

        internal void SetEvaluator(Evaluator evaluator)
        {
            mEvaluator = evaluator;
        }

        public Choice FindChoice(string value)
        {
            foreach (Choice choice in Choices)
            {
                if (string.Equals(choice.Value, value, StringComparison.OrdinalIgnoreCase))
                    return choice;
            }
            return null;
        }

        /// <summary>
        /// The value in Config, or the default when Config holds none of the choices.
        /// </summary>
        public string Value
        {
            get
            {
                Choice choice = FindChoice(Config.GetInstance().GetVariable(VariableName));
                return choice != null ? choice.Value : mDefaultValue(true);
            }
        }

        private string mDefaultValue(bool compliance)
        {
            string value = compliance ? ComplianceDefault : DebugDefault;
            if (FindChoice(value) != null)
                return FindChoice(value).Value;
            foreach (Choice choice in Choices)
            {
                if (choice.Show)
                    return choice.Value;
            }
            return Choices.Length > 0 ? Choices[0].Value : string.Empty;
        }

        public ComboBox GetCombo()
        {
            if (mCombo == null)
                SetupCtrl();
            return mCombo;
        }

        public Control GetControl()
        {
            return GetCombo();
        }

        /// <summary>
        /// Makes the combo box with the shown choices and writes the current value to Config.
        /// </summary>
        public void SetupCtrl()
        {
            if (mCombo == null)
            {
                mCombo = new ComboBox();
                mCombo.DropDownStyle = ComboBoxStyle.DropDownList;
                mCombo.Visible = false;
                mCombo.SelectedIndexChanged += new EventHandler(mCombo_SelectedIndexChanged);
            }
            UpdateChoices();
            mApply(Value);
        }

        public void SetErrorProvider(ErrorProvider errorProvider)
        {
            mErrorProvider = errorProvider;
        }

        /// <summary>
        /// Refills the combo with the choices that are shown; a value no longer shown falls back
        /// to the default.
        /// </summary>
        public void UpdateChoices()
        {
            if (mCombo == null)
                return;
            mSettingCombo = true;
            try
            {
                mCombo.Items.Clear();
                foreach (Choice choice in Choices)
                {
                    if (choice.Show)
                        mCombo.Items.Add(choice);
                }
            }
            finally
            {
                mSettingCombo = false;
            }
            Choice current = FindChoice(Value);
            mApply(current != null && current.Show ? current.Value : mDefaultValue(true));
        }

        /// <summary>
        /// Shows the value held in Config again.
        /// </summary>
        public void Refresh()
        {
            mShow(Value);
        }

        /// <summary>
        /// Back to the compliance (or debug) default.
        /// </summary>
        public void DefaultCtrl(bool compliance)
        {
            SetValue(mDefaultValue(compliance));
        }

        /// <summary>
        /// Sets the value; throws ArgumentException when it is not one of the shown choices or a
        /// Validating handler refuses it.
        /// </summary>
        public void SetValue(string value)
        {
            Choice choice = FindChoice(value);
            if (choice == null || !choice.Show)
            {
                throw new ArgumentException("'" + value + "' is not one of the choices of " + LabelString + ": " +
                    string.Join(", ", new List<string>(GetChoiceDescription(false)).ToArray()) + ".");
            }
            string message;
            if (!mValidate(choice.Value, out message))
                throw new ArgumentException(message);
            mChange(choice.Value);
        }

        private bool mValidate(string value, out string message)
        {
            message = string.Empty;
            if (Validating == null)
                return true;
            ValidatingControlEventArgs e = new ValidatingControlEventArgs(value);
            Validating(this, e);
            message = string.IsNullOrEmpty(e.Message) ? "'" + value + "' cannot be set now." : e.Message;
            if (mErrorProvider != null && mCombo != null)
                mErrorProvider.SetError(mCombo, e.Cancel ? message : string.Empty);
            return !e.Cancel;
        }

        private void mCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mSettingCombo)
                return;
            Choice choice = mCombo.SelectedItem as Choice;
            if (choice == null || choice.Value == Value)
                return;
            string message;
            if (mValidate(choice.Value, out message))
                mChange(choice.Value);
            else
                mShow(Value);
        }

        private void mChange(string value)
        {
            bool changed = value != Config.GetInstance().GetVariable(VariableName);
            mApply(value);
            if (!changed)
                return;
            if (ComboChanged != null)
                ComboChanged(this, EventArgs.Empty);
            if (ResetConnectionOnChange && ResetConnection != null)
                ResetConnection(this, EventArgs.Empty);
        }

        private void mApply(string value)
        {
            Config config = Config.GetInstance();
            config.SetVariable(VariableName, value);
            if (Type == ComboType.Alpha)
            {
                foreach (Choice choice in Choices)
                    config.SetVariable(choice.Value, choice.Value == value ? "1.0" : "0.0");
            }
            else if (mEvaluator != null)
            {
                double number;
                if (double.TryParse(value, out number))
                    mEvaluator.SetVar(VariableName, number);
            }
            mShow(value);
        }

        private void mShow(string value)
        {
            Choice choice = FindChoice(value);
            if (mCombo != null)
            {
                mSettingCombo = true;
                try
                {
                    mCombo.SelectedItem = choice;
                }
                finally
                {
                    mSettingCombo = false;
                }
            }
            if (mTreeNode != null && choice != null)
                mTreeNode.Text = LabelString + " (" + choice.DisplayText + ")";
        }

        /// <summary>
        /// The text shown for a value ("" when it is not a choice).
        /// </summary>
        public string GetComboText(string value)
        {
            Choice choice = FindChoice(value);
            return choice == null ? string.Empty : choice.DisplayText;
        }

        /// <summary>
        /// The values a remote caller may set: the shown ones, or all of them.
        /// </summary>
        public IList<string> GetChoiceDescription(bool all)
        {
            List<string> values = new List<string>();
            foreach (Choice choice in Choices)
            {
                if (all || choice.Show)
                    values.Add(choice.Value);
            }
            return values;
        }
    }

    /// <summary>
    /// The configuration combos of the application, read from userconfig.xml (root UserConfigs).
    /// The instance made last (by the XML reader) is the one GetInstance returns.
    /// </summary>
    public class UserConfigs
    {
        private static UserConfigs sInstance;
        private OneOfNCombo[] mConfigs = new OneOfNCombo[0];

        public UserConfigs()
        {
            sInstance = this;
        }

        public static UserConfigs GetInstance()
        {
            if (sInstance == null)
                new UserConfigs();
            return sInstance;
        }

        [XmlArray("Configs")]
        [XmlArrayItem("OneOfNCombo")]
        public OneOfNCombo[] Configs
        {
            get { return mConfigs; }
            set { mConfigs = value ?? new OneOfNCombo[0]; }
        }

        /// <summary>
        /// The combo of a variable, or null.
        /// </summary>
        public OneOfNCombo GetConfig(string variableName)
        {
            foreach (OneOfNCombo combo in mConfigs)
            {
                if (combo.VariableName == variableName)
                    return combo;
            }
            return null;
        }

        /// <summary>
        /// Checks the file's content: a variable and at least one choice per combo, no variable
        /// twice, defaults among the choices. Throws FormatException naming the first fault.
        /// </summary>
        public void Validate()
        {
            List<string> names = new List<string>();
            foreach (OneOfNCombo combo in mConfigs)
            {
                if (string.IsNullOrEmpty(combo.VariableName))
                    throw new FormatException("userconfig.xml: a combo has no variable name.");
                if (names.Contains(combo.VariableName))
                    throw new FormatException("userconfig.xml: variable '" + combo.VariableName + "' is listed more than once.");
                names.Add(combo.VariableName);
                if (combo.Choices == null || combo.Choices.Length == 0)
                    throw new FormatException("userconfig.xml: variable '" + combo.VariableName + "' has no choices.");
                foreach (string value in new string[] { combo.ComplianceDefault, combo.DebugDefault })
                {
                    if (!string.IsNullOrEmpty(value) && combo.FindChoice(value) == null)
                        throw new FormatException("userconfig.xml: default '" + value + "' of variable '" + combo.VariableName + "' is not one of its choices.");
                }
            }
        }

        public void SetEvaluator(Evaluator evaluator)
        {
            foreach (OneOfNCombo combo in mConfigs)
                combo.SetEvaluator(evaluator);
        }

        /// <summary>
        /// A copy of the combos as read, before a plug-in hides choices (for the remote
        /// documentation of all choices).
        /// </summary>
        public OneOfNCombo[] CloneOneOfNComboArrayForConfigInfo()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(OneOfNCombo[]));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, mConfigs);
                stream.Position = 0;
                return (OneOfNCombo[])serializer.Deserialize(stream);
            }
        }

        public void SetConfigComplianceDefaultChoice(string variableName, string value)
        {
            mGetConfigForDefault(variableName, value).ComplianceDefault = value;
        }

        public void SetConfigDebugDefaultChoice(string variableName, string value)
        {
            mGetConfigForDefault(variableName, value).DebugDefault = value;
        }

        private OneOfNCombo mGetConfigForDefault(string variableName, string value)
        {
            OneOfNCombo combo = GetConfig(variableName);
            if (combo == null)
                throw new ArgumentException("Config variable '" + variableName + "' does not exist.");
            if (combo.FindChoice(value) == null)
                throw new ArgumentException("'" + value + "' is not one of the choices of '" + variableName + "'.");
            return combo;
        }
    }
}
