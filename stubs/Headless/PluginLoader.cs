// Stand-in: the headless start's IPluginLoader. It is the loading logic of the WPF host's
// com.garvilin.WeatherTyping.WPF.DI.PluginLoader without its sandbox AppDomain, which .NET 10
// lacks: plugin classes are created in the game's own domain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Plugin;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.WeatherTyping.plugin;
using File = com.garvilin.Common.IO.File;
using TypeInfo = com.garvilin.WeatherTyping.plugin.TypeInfo;

namespace Headless
{
    /// <summary>
    /// Keeps one static registry of loaded modules, keyed by module path, which Init only creates
    /// and never clears, ignoring its domain name and folder. Assemblies are loaded with
    /// Assembly.LoadFrom into the running domain, and plugins are created directly with
    /// Activator.CreateInstance. PluginTypes and CheckType still demand MarshalByRefObject as a
    /// base class, even though no object here crosses a domain boundary.
    /// </summary>
    public class PluginLoader : IPluginLoader
    {
        public static Dictionary<string, AssemblyInfo> AssemblyInfos { get; set; }

        public void Init(string domainName, Folder path)
        {
            if (AssemblyInfos != null) return;
            AssemblyInfos = new Dictionary<string, AssemblyInfo>();
        }

        public async Task<string> CheckSignature(string moduleName)
        {
            string author = "";
            IPluginInfo pluginInfo = LoadPlugin(moduleName, "com.garvilin.Common.Plugin.IPluginInfo", "", true) as IPluginInfo;
            if (pluginInfo == null)
            {
                return author;
            }
            Folder folder = new Folder(Path.GetDirectoryName(moduleName));
            string sigFileName = Path.GetFileName(moduleName) + "." + ResourceManager.Instance.GetString("PluginSign");
            if (await folder.IsExist(sigFileName))
            {
                File sigFile = new File(Path.Combine(folder.PathName, sigFileName));

                author = pluginInfo.Author;
                Signature pluginPublicKey = KnownSignature.GetPublicKey(author);
                if (pluginPublicKey == null)
                {
                    return author;
                }
                File pluginDllFile = new File(moduleName);
                long size = await pluginDllFile.Size();
                byte[] pluginContent = new byte[size];
                using (var stream = await pluginDllFile.GetInputStream())
                {
                    if (stream.Read(pluginContent, 0, pluginContent.Length) < pluginContent.Length)
                    {
                        return null;
                    }
                }
                string signedValue = "";
                using (var stream = await sigFile.GetInputStream())
                {
                    using (var reader = new StreamReader(stream))
                    {
                        signedValue = reader.ReadLine();
                    }
                }
                if (pluginPublicKey.Verify(pluginContent, signedValue) == true)
                {
                    return author;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                author = pluginInfo.Author;
                if (author != KnownSignature.GarvilinSystem)
                {
                    return author;
                }
                else
                {
                    return null;
                }
            }
        }

        public object LoadPlugin(string moduleName, string interfaceName, string typeName, bool regist)
        {
            try
            {
                AssemblyInfo assemblyInfo = GetAssemblyInfo(moduleName);
                object instance = null;
                foreach (Type type in PluginTypes(assemblyInfo, interfaceName))
                {
                    if (typeName == "" || type.FullName == typeName)
                    {
                        instance = Activator.CreateInstance(type);
                        if (regist == false)
                        {
                            break;
                        }
                        assemblyInfo.Types.Add(new TypeInfo
                        {
                            Module = moduleName,
                            Instance = instance,
                            TypeName = typeName,
                            InterfaceName = interfaceName,
                            Name = (instance as IPlugin).Name,
                            Author = (instance as IPlugin).Author,
                            Version = (instance as IPlugin).Version
                        });
                        break;
                    }
                }
                if (instance == null)
                {
                    LogWriter.Instance.Out("PluginLoader:LoadPlugin:Not Found:" + moduleName + ":" + interfaceName, LogWriter.LogLevel.ERR);
                    return null;
                }
                return instance;
            }
            catch (Exception ex)
            {
                LogWriter.Instance.Out("PluginLoader:LoadPlugin:" + moduleName + ":" + interfaceName + ":" + ex?.ToString(), LogWriter.LogLevel.ERR);
                return null;
            }
        }

        public void LoadPlugin(string moduleName, string interfaceName)
        {
            try
            {
                AssemblyInfo assemblyInfo = GetAssemblyInfo(moduleName);
                foreach (Type type in PluginTypes(assemblyInfo, interfaceName))
                {
                    object instance = Activator.CreateInstance(type);
                    assemblyInfo.Types.Add(new TypeInfo
                    {
                        Module = moduleName,
                        Instance = instance,
                        TypeName = type.FullName,
                        InterfaceName = interfaceName,
                        Name = (instance as IPlugin).Name,
                        Author = (instance as IPlugin).Author,
                        Version = (instance as IPlugin).Version
                    });
                }
            }
            catch (Exception ex)
            {
                LogWriter.Instance.Out("PluginLoader:LoadPlugin:" + moduleName + ":" + interfaceName + ":" + ex?.ToString(), LogWriter.LogLevel.ERR);
            }
        }

        /// <summary>
        /// The module's entry, loading the assembly the first time.
        /// </summary>
        private AssemblyInfo GetAssemblyInfo(string moduleName)
        {
            if (AssemblyInfos.ContainsKey(moduleName) == false)
            {
                Assembly assembly = Assembly.LoadFrom(moduleName);
                AssemblyInfos.Add(moduleName, new AssemblyInfo { ModuleName = moduleName, Assembly = assembly, Types = new List<TypeInfo>() });
            }
            return AssemblyInfos[moduleName];
        }

        /// <summary>
        /// The module's public plugin classes that implement interfaceName.
        /// </summary>
        private IEnumerable<Type> PluginTypes(AssemblyInfo assemblyInfo, string interfaceName)
        {
            return assemblyInfo.Assembly.GetTypes().Where(type =>
                type.IsClass == true &&
                type.IsPublic == true &&
                type.IsAbstract == false &&
                type.GetInterface(interfaceName) != null &&
                type.GetInterface("com.garvilin.Common.Plugin.IPlugin") != null &&
                type.IsSubclassOf(typeof(MarshalByRefObject)) == true);
        }

        public AssemblyInfo GetAssembly(string typeName)
        {
            foreach (KeyValuePair<string, AssemblyInfo> kv in AssemblyInfos)
            {
                if (kv.Value.Types.Count(x => x.TypeName == typeName) > 0)
                {
                    return kv.Value;
                }
            }
            return null;
        }

        public List<TypeInfo> GetTypes(string interfaceName)
        {
            List<TypeInfo> types = new List<TypeInfo>();
            foreach (KeyValuePair<string, AssemblyInfo> kv in AssemblyInfos)
            {
                types.AddRange(kv.Value.Types.Where(x => x.InterfaceName == interfaceName).Select(y => y));
            }
            return types;
        }

        public bool CheckType(object instance)
        {
            if (instance as MarshalByRefObject == null)
            {
                return false;
            }
            return true;
        }
    }
}
