using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace Agilent.Velmevio.AppFW.Remote.ContextHelp
{
    /// <summary>
    /// How a control's job is done through the remote interface: the methods and properties to
    /// use, the option lists behind them and the values they take. It is written out as ARSL
    /// command lines or as C# calls on the remote object (RemoteHintFactory makes it).
    /// </summary>
    public class RemoteHint
    {
        internal class Member
        {
            public string Name;
            public bool IsProperty;
            public string ValueName;
            /// <summary>Configuration variable passed as the first argument.</summary>
            public string Variable;
            public RemoteHintFactory.OptionInfo Options;
        }

        private readonly List<Member> mMembers;
        private readonly List<KeyValuePair<string, List<string>>> mValues;
        private string mSuffix = string.Empty;

        internal RemoteHint(List<Member> members, List<KeyValuePair<string, List<string>>> values)
        {
            mMembers = members;
            mValues = values;
        }

        /// <summary>
        /// Free text written after the hint.
        /// </summary>
        public string Suffix
        {
            get { return mSuffix; }
            set { mSuffix = value ?? string.Empty; }
        }

        /// <summary>
        /// The hint in the given language, one line per command.
        /// </summary>
        public string ToString(ContextHelpMgr.RemoteLanguage language)
        {
            bool arsl = language == ContextHelpMgr.RemoteLanguage.Arsl;
            StringBuilder sb = new StringBuilder();
            foreach (Member member in mMembers)
            {
                if (member.IsProperty)
                {
                    if (member.ValueName != null)
                    {
                        sb.Append(arsl ? member.Name + " <" + member.ValueName + ">" : "remoteAte." + member.Name + " = <" + member.ValueName + ">;").Append("\r\n");
                    }
                    sb.Append(arsl ? member.Name + "?" : "var value = remoteAte." + member.Name + ";").Append("\r\n");
                }
                else
                {
                    string parameters = mParameters(member, arsl);
                    sb.Append(arsl ? member.Name + (parameters.Length > 0 ? " " + parameters : string.Empty) : "remoteAte." + member.Name + "(" + parameters + ");").Append("\r\n");
                }
                RemoteHintFactory.OptionInfo options = member.Options;
                if (options != null)
                {
                    foreach (string getter in new string[] { options.GetAllOptions ? "GetAllOptions" : null, options.GetCurrentOptions ? "GetCurrentOptions" : null })
                    {
                        if (getter == null) continue;
                        sb.Append(arsl ? getter + " " + options.Name : options.Type + "[] options = (" + options.Type + "[])remoteAte." + getter + "(\"" + options.Name + "\");").Append("\r\n");
                    }
                }
            }
            foreach (KeyValuePair<string, List<string>> value in mValues)
            {
                sb.Append("<" + value.Key + ">");
                if (value.Value.Count > 0) sb.Append(": " + string.Join(" | ", value.Value.ToArray()));
                sb.Append("\r\n");
            }
            sb.Append(mSuffix);
            return sb.ToString().TrimEnd();
        }

        public override string ToString()
        {
            return ToString(ContextHelpMgr.RemoteLanguage.Arsl);
        }

        /// <summary>
        /// The configuration variable and the value name given with the method, else the names of
        /// its parameters on the remote interface.
        /// </summary>
        private static string mParameters(Member member, bool arsl)
        {
            if (member.Variable != null)
            {
                string variable = arsl ? member.Variable : "\"" + member.Variable + "\"";
                return member.ValueName == null ? variable : variable + ", <" + member.ValueName + ">";
            }
            if (member.ValueName != null) return "<" + member.ValueName + ">";
            MethodInfo method = ContextHelpMgr.I.RemoteAteType.GetMethod(member.Name);
            if (method == null) return string.Empty;
            List<string> names = new List<string>();
            foreach (ParameterInfo parameter in method.GetParameters())
            {
                names.Add("<" + parameter.Name + ">");
            }
            return string.Join(", ", names.ToArray());
        }
    }
}
