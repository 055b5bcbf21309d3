/*
 * Reads a named config variable and writes a response into another config variable. An empty
 * config value is first replaced with the default. The user is asked yes or no only when the value
 * equals TestValue; otherwise the default response is stored. With the sample XML above, an empty
 * ProbeLicense becomes "Off", which is not "Missing License", so D9H_LicenseRequested is set to
 * "no".
 */
using System;
using AgtAppUtilClass;


namespace TestStepLib.Steps
{
    //<TestStep type="VerifyConfigValue" name="apply_file" testID="0">
    //	<Enabled value="true"/>
    //    <Discovered value="false"/>
    //	<StepDescription value="Apply Config Values"/>
    //	<SetupPercent value="0"/>
    //	<ResponseConfig value="D9H_LicenseRequested"/>
    //	<ConfigName value="ProbeLicense"/>
    //	<Action value="PROMPT_IF_EQUAL"/>
    //	<TestValue value="Missing License"/>
    //	<Title value="Missing/Expired License"/>
    //	<Prompt value="The required license is Missing or Expired.  Would you like to request a license?"/>
    //	<DefaultResponse value="no"/>
    //	<DefaultConfigValue value="Off"/>
    //</TestStep>

    public class VerifyConfigValueStep : TestStep
    {
        public string ConfigName;
        public string ResponseConfig;
        public string TestValue;
        public string Title;
        public string Prompt;
        public string DefaultResponse;
        public string DefaultConfigValue;
        public ActionType Action;
        
        public enum ActionType
        {
            PROMPT_IF_EQUAL
        }
        
        public VerifyConfigValueStep()
        {
        }



        public override bool ImplementPerformStep()
        {

            // From here on these locals hide the fields of the same name. Each one holds the
            // field's text with variables substituted, or null when the field is null.
            string ConfigName = null;
            if (this.ConfigName != null)
            {
                ConfigName = Eval.SubstituteVars(this.ConfigName);
            }
            string ResponseConfig = null;
            if (this.ResponseConfig != null)
            {
                ResponseConfig = Eval.SubstituteVars(this.ResponseConfig);
            }
            string DefaultResponse = null;
            if (this.DefaultResponse != null)
            {
                DefaultResponse = Eval.SubstituteVars(this.DefaultResponse);
            }

            string TestValue = null;
            if (this.TestValue != null)
            {
                TestValue = Eval.SubstituteVars(this.TestValue);
            }
            string DefaultConfigValue = null;
            if (this.DefaultConfigValue != null)
            {
                DefaultConfigValue = Eval.SubstituteVars(this.DefaultConfigValue);
            }

            string Title = null;
            if (this.Title != null)
            {
                Title = Eval.SubstituteVars(this.Title);
            }

            string Prompt = null;
            if (this.Prompt != null)
            {
                Prompt = Eval.SubstituteVars(this.Prompt);
            }



            // PROMPT_IF_EQUAL is the only action accepted; any other value throws.
            if (Action != ActionType.PROMPT_IF_EQUAL)
            {
                throw new Exception( "Action Type not supported: " + Action);
            }

            // A missing or empty value is replaced with DefaultConfigValue, and the default is
            // also written back to the config.
            string configValue = Config.GetInstance().GetVariable(ConfigName);
            if (configValue == null || configValue == "")
            {
                Config.GetInstance().SetVariable(ConfigName, DefaultConfigValue);
                configValue = DefaultConfigValue;
            }


            // The comparison is an exact, case-sensitive string match.
            bool needToAsk =  (configValue.Equals(TestValue) );
            if (needToAsk)
            {
                // Shows a Yes/No question with Yes as the default button; Yes stores "yes" and any
                // other result stores "no".
                System.Windows.Forms.DialogResult result = UserMsg.Ask(null, Prompt,  Title, System.Windows.Forms.MessageBoxButtons.YesNo,
                                                                       System.Windows.Forms.MessageBoxDefaultButton.Button1);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    Config.GetInstance().SetVariable(ResponseConfig, "yes");
                }
                else
                {
                    Config.GetInstance().SetVariable(ResponseConfig, "no");
                }
            }
            else //Needed configuration is available
            {
                // The value did not match TestValue, so DefaultResponse is stored without asking.
                Config.GetInstance().SetVariable(ResponseConfig, DefaultResponse);
            }


            return true;
        }
    }
}
