using System;
using System.Collections.Generic;
using System.Reflection;

namespace Agilent.Velmevio.AppFW.Remote.ContextHelp
{
    /// <summary>
    /// Builds a RemoteHint from the remote members that do a control's job and the values they take.
    /// </summary>
    public class RemoteHintFactory
    {
        /// <summary>
        /// An option list of the remote interface (read with GetAllOptions/GetCurrentOptions)
        /// that holds the values a member takes.
        /// </summary>
        public class OptionInfo
        {
            private readonly string mName;
            private readonly string mType;
            private bool mGetAllOptions;
            private bool mGetCurrentOptions;

            /// <param name="name">Name of the option list, e.g. StoreModeNames.</param>
            /// <param name="type">C# type of its elements, e.g. string.</param>
            public OptionInfo(string name, string type)
            {
                mName = name;
                mType = type;
            }

            public string Name { get { return mName; } }
            public string Type { get { return mType; } }
            /// <summary>The list can be read with GetAllOptions.</summary>
            public bool GetAllOptions { get { return mGetAllOptions; } set { mGetAllOptions = value; } }
            /// <summary>The list can be read with GetCurrentOptions.</summary>
            public bool GetCurrentOptions { get { return mGetCurrentOptions; } set { mGetCurrentOptions = value; } }
        }

        private readonly List<RemoteHint.Member> mMembers = new List<RemoteHint.Member>();
        private readonly List<KeyValuePair<string, List<string>>> mValues = new List<KeyValuePair<string, List<string>>>();

        public void AddMethod(string name)
        {
            mAdd(name, false, null, null);
        }

        public void AddMethod(string name, string valueName)
        {
            mAdd(name, false, valueName, null);
        }

        public void AddMethod(string name, OptionInfo options)
        {
            mAdd(name, false, null, options);
        }

        public void AddProperty(string name)
        {
            mAdd(name, true, null, null);
        }

        public void AddProperty(string name, string valueName)
        {
            mAdd(name, true, valueName, null);
        }

        public void AddProperty(string name, string valueName, OptionInfo options)
        {
            mAdd(name, true, valueName, options);
        }

        /// <summary>
        /// A value name with nothing more to say about it.
        /// </summary>
        public void AddValueInfo(string valueName)
        {
            AddValueInfo(valueName, new List<string>());
        }

        /// <summary>
        /// A value name and its description.
        /// </summary>
        public void AddValueInfo(string valueName, string description)
        {
            AddValueInfo(valueName, new List<string>(new string[] { description }));
        }

        /// <summary>
        /// A value name and the choices (or descriptions) it stands for.
        /// </summary>
        public void AddValueInfo(string valueName, List<string> choices)
        {
            mValues.Add(new KeyValuePair<string, List<string>>(valueName, new List<string>(choices)));
        }

        public RemoteHint Make()
        {
            return new RemoteHint(new List<RemoteHint.Member>(mMembers), new List<KeyValuePair<string, List<string>>>(mValues));
        }

        public static RemoteHint MakeSimpleSingleMethod(string name)
        {
            RemoteHintFactory factory = new RemoteHintFactory();
            factory.AddMethod(name);
            return factory.Make();
        }

        public static RemoteHint MakeSimpleSingleMethod(string name, string valueName)
        {
            RemoteHintFactory factory = new RemoteHintFactory();
            factory.AddMethod(name, valueName);
            return factory.Make();
        }

        /// <summary>
        /// A property of the remote type; its values are listed when it is an enum or bool.
        /// </summary>
        public static RemoteHint MakeSimpleSingleProperty(Type remoteType, string name, string valueName)
        {
            RemoteHintFactory factory = new RemoteHintFactory();
            PropertyInfo property = remoteType.GetProperty(name);
            factory.AddProperty(name, property == null || property.CanWrite ? valueName : null);
            if (property != null && property.PropertyType.IsEnum)
            {
                factory.AddValueInfo(valueName, StringUtils.EnumToStrings(property.PropertyType));
            }
            else if (property != null && property.PropertyType == typeof(bool))
            {
                factory.AddValueInfo(valueName, new List<string>(new string[] { bool.TrueString, bool.FalseString }));
            }
            return factory.Make();
        }

        /// <summary>
        /// A configuration variable, set with SetConfig and read with GetConfig.
        /// </summary>
        public static RemoteHint MakeForConfigVar(string variable, List<string> choices)
        {
            RemoteHintFactory factory = new RemoteHintFactory();
            factory.mAdd("SetConfig", false, "value", null).Variable = variable;
            factory.mAdd("GetConfig", false, null, null).Variable = variable;
            factory.AddValueInfo("value", choices);
            return factory.Make();
        }

        public static RemoteHint MakeForConfigVar(string variable, string[] choices)
        {
            return MakeForConfigVar(variable, new List<string>(choices ?? new string[0]));
        }

        private RemoteHint.Member mAdd(string name, bool isProperty, string valueName, OptionInfo options)
        {
            RemoteHint.Member member = new RemoteHint.Member();
            member.Name = name;
            member.IsProperty = isProperty;
            member.ValueName = valueName;
            member.Options = options;
            mMembers.Add(member);
            return member;
        }
    }
}
