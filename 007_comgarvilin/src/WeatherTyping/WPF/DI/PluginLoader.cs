/*
 * Loads plugin assemblies and creates their plugin objects in a separate, restricted application
 * domain, recording each created instance per module so it can later be looked up by type or
 * interface name. Init must run first: it builds the sandbox, creates a PluginUtil there, and
 * publishes the input keyboard list into the domain, republishing it on every change.
 * CheckSignature decides which author, if any, a module is accepted under. Instances come back as
 * remoting proxies, which is why candidate classes must derive from MarshalByRefObject.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Plugin;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.Log;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.plugin;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;
using System.Data;
using System.Net.Sockets;
using Xamarin.Forms.Platform.WPF;
using System.Windows.Controls;
using System.Threading.Tasks;
using File = com.garvilin.Common.IO.File;
using TypeInfo = com.garvilin.WeatherTyping.plugin.TypeInfo;

namespace com.garvilin.WeatherTyping.WPF.DI
{
    public class PluginLoader : com.garvilin.WeatherTyping.plugin.IPluginLoader
    {
        /// <summary>
        /// The sandbox domain, shared by every instance of this class; it stays null until Init
        /// runs.
        /// </summary>
        static private AppDomain _domain;
        /// <summary>
        /// Loaded modules keyed by the path given to LoadPlugin. Its being non-null also marks that
        /// Init has already run.
        /// </summary>
        public static Dictionary<string, AssemblyInfo> AssemblyInfos { get; set; }
        public static PluginUtil Util { get; set; }
        public void Init(string domainName, Folder path)
        {
            // Init takes effect once per process; later calls return at once, whatever domain name
            // or folder they pass.
            if (AssemblyInfos != null) return;
            AssemblyInfos = new Dictionary<string, AssemblyInfo>();

            // サンドボックスの作成
            PermissionSet permSet = new PermissionSet(PermissionState.None);
            // The sandbox starts from an empty permission set and is granted only the right to
            // execute code.
            permSet.AddPermission(new SecurityPermission(SecurityPermissionFlag.Execution));
            // ApplicationBase makes the sandbox look for assemblies in the plugin folder.
            AppDomainSetup domaininfo = new AppDomainSetup()
            {
                ApplicationName = domainName,
                ApplicationBase = path.PathName
            };

            Assembly assembly = typeof(PluginUtil).Assembly;
            AssemblyName name = assembly.GetName();
            // This strong name is passed to CreateDomain as a full-trust assembly, so the assembly
            // containing PluginUtil runs fully trusted inside the sandbox while plugin code keeps
            // the restricted set.
            StrongName strongName = new StrongName(new StrongNamePublicKeyBlob(name.GetPublicKey()), name.Name, name.Version);
            _domain = AppDomain.CreateDomain(
                            domainName,
                            null,
                            domaininfo,
                            permSet,
                            strongName);
            // What the sandbox holds of the host's (its strings and keyboards) doesn't expire.
            LifetimeServices.LeaseTime = TimeSpan.Zero;
            // Created from Common's file, PluginUtil brings the program's assemblies into the sandbox.
            Util = Activator.CreateInstanceFrom(_domain, assembly.Location, typeof(PluginUtil).FullName).Unwrap() as PluginUtil;
            // Loads the assembly that declares IPluginInfo into the sandbox as well.
            _domain.Load(typeof(IPluginInfo).Assembly.FullName);
            // Hands the host's resource manager to the PluginUtil that lives in the sandbox.
            Util.Initialize(ResourceManager.Instance);
            // ToList stores a copy of the keyboard list as domain data under
            // InputKeyboardFactory's full type name, so later changes reach the sandbox only when
            // this handler runs again. The sender and args are ignored.
            NotifyCollectionChangedEventHandler keyboards = (s, e) => _domain.SetData(typeof(InputKeyboardFactory).FullName, InputKeyboardFactory.InputKeyboards.ToList<InputKeyboard>());
            // Called once directly, so the sandbox has the list before any change event fires.
            keyboards(null, null);
            InputKeyboardFactory.InputKeyboards.CollectionChanged += keyboards;
        }

        /// <summary>
        /// Returns the author the module may be accepted under, or null to reject it; with no
        /// IPluginInfo class in the module it returns the empty string. When a signature file sits
        /// beside the module, named after the module file plus "." and the PluginSign resource
        /// string, an author with no known key is returned as is. A known key must instead verify
        /// the module bytes against that file. Without a signature file, any author except
        /// KnownSignature.GarvilinSystem is returned, so that author is rejected when unsigned.
        /// </summary>
        public async Task<String> CheckSignature(string moduleName)
        {
            string author = "";
            // Loads and registers an IPluginInfo instance with no type-name filter, so the first
            // matching class supplies the author.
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
                // The whole module is read into one buffer sized from the file length. If a single
                // Read call yields fewer bytes than that, the module is rejected with null.
                Byte[] pluginContent = new byte[size];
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
                    using (var reader = new System.IO.StreamReader(stream))
                    {
                        // Only the first line of the signature file is used as the signed value.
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

        /// <summary>
        /// Loads the module once, cached by path, and creates in the sandbox an instance of the
        /// first public, non-abstract class that implements interfaceName and IPlugin and derives
        /// from MarshalByRefObject. An empty typeName accepts any such class; otherwise the class's
        /// full name must equal typeName. With regist true the instance is recorded in the module's
        /// Types. Returns null, after logging an error, when no class matches or anything throws.
        /// </summary>
        public object LoadPlugin(string moduleName, string interfaceName, string typeName, bool regist)
        {
            try
            {
                AssemblyInfo assemblyInfo;
                if (AssemblyInfos.ContainsKey(moduleName) == false)
                {
                    // アセンブリをロードする
                    Assembly assembly = Assembly.LoadFrom(moduleName);
                    // LoadFrom loads the module into this domain to list its types, while
                    // instances are created in the sandbox from the assembly's full name.
                    AssemblyInfos.Add(moduleName, new AssemblyInfo { ModuleName = moduleName, Assembly = assembly, Types = new List<TypeInfo>() });
                }
                assemblyInfo = AssemblyInfos[moduleName];
                // プラグイン用のクラスが含まれているか確認する
                object instance = null;
                foreach (Type type in assemblyInfo.Assembly.GetTypes())
                {
                    if (type.IsClass == true &&
                        type.IsPublic == true &&
                        type.IsAbstract == false &&
                        type.GetInterface(interfaceName) != null &&
                        type.GetInterface("com.garvilin.Common.Plugin.IPlugin") != null &&
                        type.IsSubclassOf(typeof(MarshalByRefObject)) == true)
                    {
                        if (typeName == "" || type.FullName == typeName)
                        {
                            // インスタンスを作成する
                            instance = _domain.CreateInstanceAndUnwrap(assemblyInfo.Assembly.FullName, type.FullName);
                            if (regist == false)
                            {
                                break;
                            }
                            // クラス情報を登録する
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

        /// <summary>
        /// Unlike the overload above, this creates and registers an instance of every matching
        /// class in the module, records each class's full name and returns nothing. Errors are only
        /// logged, and an exception partway through leaves the classes registered so far in place.
        /// </summary>
        public void LoadPlugin(string moduleName, string interfaceName)
        {
            try
            {
                AssemblyInfo assemblyInfo;
                if (AssemblyInfos.ContainsKey(moduleName) == false)
                {
                    // アセンブリをロードする
                    Assembly assembly = Assembly.LoadFrom(moduleName);
                    AssemblyInfos.Add(moduleName, new AssemblyInfo { ModuleName = moduleName, Assembly = assembly, Types = new List<TypeInfo>() });
                }
                assemblyInfo = AssemblyInfos[moduleName];
                // プラグイン用のクラスが含まれているか確認する
                object instance = null;
                foreach (Type type in assemblyInfo.Assembly.GetTypes())
                {
                    if (type.IsClass == true &&
                        type.IsPublic == true &&
                        type.IsAbstract == false &&
                        type.GetInterface(interfaceName) != null &&
                        type.GetInterface("com.garvilin.Common.Plugin.IPlugin") != null &&
                        type.IsSubclassOf(typeof(MarshalByRefObject)) == true)
                    {
                        // インスタンスを作成する
                        instance = _domain.CreateInstanceAndUnwrap(assemblyInfo.Assembly.FullName, type.FullName);
                        // クラス情報を登録する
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
            }
            catch (Exception ex)
            {
                LogWriter.Instance.Out("PluginLoader:LoadPlugin:" + moduleName + ":" + interfaceName + ":" + ex?.ToString(), LogWriter.LogLevel.ERR);
            }
        }
        /// <summary>
        /// Returns the first loaded module found with a registered entry whose TypeName equals
        /// typeName, or null when none has one.
        /// </summary>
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

        /// <summary>
        /// Collects the registered entries for interfaceName across all loaded modules into a new
        /// list, which is empty rather than null when none match.
        /// </summary>
        public List<TypeInfo> GetTypes(string interfaceName)
        {
            List<TypeInfo> types = new List<TypeInfo>();
            foreach (KeyValuePair<string, AssemblyInfo> kv in AssemblyInfos)
            {
                types.AddRange(kv.Value.Types.Where(x => x.InterfaceName == interfaceName).Select(y => y));
            }
            return types;
        }
        /// <summary>
        /// True only for MarshalByRefObject instances, the only kind LoadPlugin creates; null gives
        /// false.
        /// </summary>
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
