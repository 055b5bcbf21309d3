/*
 * Builds a source-qualified search string by appending a suffix for the selected channel or
 * function to SearchString. The result is stored in the config variable "SearchString". For
 * example, Channel "FUNC2" with SearchString "VMAX" gives "VMAX(f2)", and "CHAN3" gives "VMAX(3)".
 */
using System;
using TestStepLib.Steps;
using System.Xml.Serialization;

namespace Agilent.Velmevio.Apps.SATA6G
{
    public class GetSearchString : TestStep
    {
        [XmlAttribute]
        public string Channel = "";
        [XmlAttribute]
        public string SearchString = "";

        public GetSearchString()
        {

        }

        public override bool ImplementPerformStep()
        {
            string searchStr = "";
            string channel = Eval.SubstituteVars(Channel);
            string chan = Eval.SubstituteVars(SearchString);
            try
            {
                // Matching is exact and case-sensitive. A value such as "chan1" or "CHAN5" matches
                // no case and leaves searchStr empty.
                switch (channel)
                {
                    case "CHAN1":
                        searchStr = chan + "(1)";
                        break;
                    case "CHAN2":
                        searchStr = chan + "(2)";
                        break;
                    case "CHAN3":
                        searchStr = chan + "(3)";
                        break;
                    case "CHAN4":
                        searchStr = chan + "(4)";
                        break;
                    case "FUNC1":
                        searchStr = chan + "(f1)";
                        break;
                    case "FUNC2":
                        searchStr = chan + "(f2)";
                        break;
                    case "FUNC3":
                        searchStr = chan + "(f3)";
                        break;
                    case "FUNC4":
                        searchStr = chan + "(f4)";
                        break;
                }
            }
            catch (Exception e)
            {
                throw new Exception("There was an error while performing GetSearchStringStep.");
            }
            finally
            {
                // Runs even when an exception is rethrown, so the variable is overwritten in that
                // case too, possibly with an empty string.
                TestStepLib.Config.GetInstance().SetVariable("SearchString", searchStr);
            }
            return base.ImplementPerformStep();
        }
    }
}
