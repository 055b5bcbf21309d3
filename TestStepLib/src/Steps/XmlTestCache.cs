using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace TestStepLib.Steps
{
    /// <summary>
    /// Reads tests.xml: &lt;Tests&gt;&lt;Test&gt;&lt;Header&gt;..&lt;/Header&gt;&lt;Steps&gt;&lt;Step xsi:type="CommandStep" ..&gt;.
    /// The steps carry no XmlInclude: the serializer is given every step class of the step
    /// assemblies (TestStepLib, and the plug-in's assembly once AddStepAssembly is called with it).
    /// The text of each file is kept until ClearCache; every read makes new Test objects.
    /// </summary>
    public class XmlTestCache
    {
        private static readonly XmlTestCache sInstance = new XmlTestCache();
        public static XmlTestCache Instance { get { return sInstance; } }

        private readonly List<Assembly> mStepAssemblies = new List<Assembly>();
        private readonly Dictionary<string, string> mFiles = new Dictionary<string, string>();
        private XmlSerializer mSerializer;

        private XmlTestCache()
        {
            mStepAssemblies.Add(typeof(TestStep).Assembly);
        }

        /// <summary>
        /// Adds the step classes of an assembly (the plug-in's) to those tests.xml may name.
        /// </summary>
        public void AddStepAssembly(Assembly assembly)
        {
            if (assembly == null || mStepAssemblies.Contains(assembly)) return;
            mStepAssemblies.Add(assembly);
            mSerializer = null;
        }

        public void ClearCache()
        {
            mFiles.Clear();
        }

        /// <summary>
        /// The tests of a tests.xml file.
        /// </summary>
        public Test[] GetTests(string file)
        {
            string path = Path.GetFullPath(file);
            string text;
            if (!mFiles.TryGetValue(path, out text))
            {
                text = File.ReadAllText(path);
                mFiles[path] = text;
            }
            using (StringReader reader = new StringReader(text))
            {
                return (Test[])GetSerializer().Deserialize(reader);
            }
        }

        private XmlSerializer GetSerializer()
        {
            if (mSerializer == null)
            {
                List<Type> stepTypes = new List<Type>();
                foreach (Assembly assembly in mStepAssemblies)
                {
                    foreach (Type t in assembly.GetTypes())
                    {
                        if (t.IsSubclassOf(typeof(TestStep)) && !t.IsAbstract && t.IsPublic)
                            stepTypes.Add(t);
                    }
                }
                mSerializer = new XmlSerializer(typeof(Test[]), null, stepTypes.ToArray(), new XmlRootAttribute("Tests"), null);
            }
            return mSerializer;
        }
    }
}
