using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace TestStepLib
{
    /// <summary>
    /// Finds the plug-in application among the assemblies of the support folder: the assembly
    /// holding a class marked [ATEApplication] (its device-description panel). The plug-in's
    /// steps, panels, event sink and embedded AppInfo.xml ("&lt;AppNamespace&gt;.AppInfo.xml")
    /// come from that assembly.
    /// </summary>
    public static class CustomTypes
    {
        private static Assembly sCustomStepsAssembly;
        private static string sAppNamespace = string.Empty;
        private static string sSupportDir;
        private static readonly List<Assembly> sSatelliteAssemblies = new List<Assembly>();

        public static Assembly CustomStepsAssembly
        {
            get { return sCustomStepsAssembly; }
        }

        /// <summary>
        /// The namespace of the plug-in's [ATEApplication] class.
        /// </summary>
        public static string AppNamespace
        {
            get { return sAppNamespace; }
        }

        /// <summary>
        /// Loads every assembly (*.dll) of the support folder. Files that are not .NET assemblies
        /// are skipped.
        /// </summary>
        public static void LoadSatelliteAssemblies(string dir)
        {
            sSupportDir = dir;
            sSatelliteAssemblies.Clear();
            sCustomStepsAssembly = null;
            sAppNamespace = string.Empty;
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
                return;
            string[] files = Directory.GetFiles(dir, "*.dll");
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.LoadFrom(file);
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                sSatelliteAssemblies.Add(assembly);
                if (sCustomStepsAssembly == null)
                {
                    Type appType = mFindApplicationType(assembly);
                    if (appType != null)
                    {
                        sCustomStepsAssembly = assembly;
                        sAppNamespace = appType.Namespace;
                        // tests.xml may name the plug-in's steps.
                        TestStepLib.Steps.XmlTestCache.Instance.AddStepAssembly(assembly);
                    }
                }
            }
        }

        private static Type mFindApplicationType(Assembly assembly)
        {
            foreach (Type type in mGetTypes(assembly))
            {
                if (type.IsDefined(typeof(ATEApplicationAttribute), false))
                    return type;
            }
            return null;
        }

        private static Type[] mGetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
        }

        /// <summary>
        /// Lets the loaded plug-in and its satellites (the app's remote utilities, the MATLAB
        /// wrapper...) resolve by name, as remote calls and serialised data name them.
        /// </summary>
        public static void ConfigureAppRemoteInterface()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(mResolveSatellite);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(mResolveSatellite);
        }

        private static Assembly mResolveSatellite(object sender, ResolveEventArgs args)
        {
            string name = new AssemblyName(args.Name).Name;
            foreach (Assembly assembly in sSatelliteAssemblies)
            {
                if (assembly.GetName().Name == name)
                    return assembly;
            }
            if (sSupportDir != null)
            {
                string file = Path.Combine(sSupportDir, name + ".dll");
                if (File.Exists(file))
                    return Assembly.LoadFrom(file);
            }
            return null;
        }

        /// <summary>
        /// The plug-in's panels (classes deriving from CustomAppControl).
        /// </summary>
        public static IEnumerable<Type> CustomControls
        {
            get { return GetPluginTypes(typeof(CustomAppControl)); }
        }

        /// <summary>
        /// The concrete public classes of the plug-in that derive from (or implement) baseType.
        /// </summary>
        public static List<Type> GetPluginTypes(Type baseType)
        {
            List<Type> types = new List<Type>();
            if (sCustomStepsAssembly != null)
            {
                foreach (Type type in mGetTypes(sCustomStepsAssembly))
                {
                    if (type.IsPublic && !type.IsAbstract && baseType.IsAssignableFrom(type))
                        types.Add(type);
                }
            }
            return types;
        }
    }
}

namespace TestStepLib.Customizations
{
    /// <summary>
    /// The plug-in's customizations (classes implementing IAppCustomizations): Load creates and
    /// loads them, Install adds them to the framework (e.g. its menus).
    /// </summary>
    public static class AppCustomizations
    {
        private static readonly List<IAppCustomizations> sCustomizations = new List<IAppCustomizations>();

        public static void Load()
        {
            sCustomizations.Clear();
            foreach (Type type in CustomTypes.GetPluginTypes(typeof(IAppCustomizations)))
            {
                IAppCustomizations customizations = (IAppCustomizations)Activator.CreateInstance(type);
                customizations.Load();
                sCustomizations.Add(customizations);
            }
        }

        public static void Install(IFrameworkExtension extensionInterface)
        {
            foreach (IAppCustomizations customizations in sCustomizations)
                customizations.Install(extensionInterface);
        }
    }
}
