/*
 * Loads plugin assemblies and creates their plugin objects inside a separate application domain,
 * which Init builds with only execution permission plus full trust for the Common assembly's
 * strong name. Init must run first, because it fills the static AssemblyInfos cache, the _domain
 * sandbox and Util. Before that, the LoadPlugin overloads log the resulting error and give
 * nothing, while GetAssembly and GetTypes throw. LoadPlugin loads each DLL path once into the
 * cache, creates sandboxed instances of the matching plugin classes and records them per module,
 * and GetAssembly and GetTypes later search those records. CheckSignature uses LoadPlugin to read
 * a module's author and then checks a signature file against the module's bytes. The explicit
 * IPluginLoader members forward to the statics, copying the nested info classes into the
 * namespace-level AssemblyInfo and TypeInfo types.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Plugin;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.WeatherTyping.model.input;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using System.Threading.Tasks;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.plugin
{
    /// <summary>
    /// プラグインのロードを行います
    /// </summary>
    /// <remarks>
    /// The Weather Typing library (InputMethodFactory, InputMethodLocalWriter) asks the dependency
    /// service for an IPluginLoader, and the editor registers this class: its IPluginLoader members
    /// hand each call to the static ones, so the library and the editor's pages share the loaded
    /// modules.
    /// </remarks>
    public class PluginLoader : IPluginLoader
    {
        #region プロパティ
        #region AssemblyInfos
        /// <summary>
        /// AssemblyInfos を取得または設定する
        /// </summary>
        public static Dictionary<string, AssemblyInfo> AssemblyInfos { get; set; }
        #endregion
        #region Util
        /// <summary>
        /// PluginUtil object created in the sandbox domain by Init, and null until Init has run.
        /// </summary>
        public static PluginUtil Util { get; set; }
        #endregion
        #endregion

        #region メンバ変数
        /// <summary>
        /// Sandbox domain in which every plugin instance is created; Init assigns it once and
        /// nothing replaces it afterwards.
        /// </summary>
        private static AppDomain _domain;
        #endregion

        #region メソッド
        #region Init
        /// <summary>
        /// 初期化
        /// </summary>
        public static void Init(string domainName, Folder path)
        {
            // Only the first call builds the domain; later calls return at once and keep the first
            // domain, even when they pass a different name or folder.
            if (AssemblyInfos != null)
            {
                return;
            }
            AssemblyInfos = new Dictionary<string, AssemblyInfo>();

            // Grant set for sandboxed code: permission to execute and nothing else, so plugin code
            // gets no file or other access of its own.
            PermissionSet ps = new PermissionSet(PermissionState.None);
            ps.AddPermission(new SecurityPermission(SecurityPermissionFlag.Execution));
            // ApplicationBase is the plugin folder, so the sandbox resolves assemblies loaded
            // there by name from that folder.
            AppDomainSetup setup = new AppDomainSetup()
            {
                ApplicationName = domainName,
                ApplicationBase = path.PathName
            };
            var assmly = typeof(PluginUtil).Assembly;
            AssemblyName name = assmly.GetName();
            // This strong name is passed as the full-trust list of CreateDomain, so the Common
            // assembly (PluginUtil's) runs fully trusted in the sandbox while every other assembly
            // gets only ps.
            StrongName shex = new StrongName(new StrongNamePublicKeyBlob(name.GetPublicKey()), name.Name, name.Version);

            _domain = AppDomain.CreateDomain(domainName, null, setup, ps, shex);
            // What the sandbox holds of the host's (its strings and keyboards) doesn't expire.
            LifetimeServices.LeaseTime = TimeSpan.Zero;
            // Created from Common's file, PluginUtil brings the program's assemblies into the sandbox.
            Util = Activator.CreateInstanceFrom(_domain, assmly.Location, typeof(PluginUtil).FullName).Unwrap() as PluginUtil;
            // Loads the assembly that defines IPluginInfo into the sandbox by its full name, ahead
            // of any plugin that implements it.
            _domain.Load(typeof(IPluginInfo).Assembly.FullName);

            //↓Initializeが終わらないうちにPluginInfoが取りに来るとおかしくなることがあるので処理全体をここに持ってきとく
            Util.Initialize(ResourceManager.Instance);
            // Stores a ToList snapshot of the keyboards as domain data keyed by
            // InputKeyboardFactory's full type name; it is called once now to seed the data, then
            // on each collection change so the sandbox always holds the current list.
            NotifyCollectionChangedEventHandler keyboards = (s, e) => _domain.SetData(typeof(InputKeyboardFactory).FullName, InputKeyboardFactory.InputKeyboards.ToList<InputKeyboard>());
            keyboards(null, null);
            InputKeyboardFactory.InputKeyboards.CollectionChanged += keyboards;
        }
        #endregion
        #region CheckSignature
        /// <summary>
        /// Returns the author when the module is accepted and null when it is rejected; it returns
        /// "" when no IPluginInfo class loads, because LoadPlugin then gives null. The LoadPlugin
        /// call uses regist's default of true, so it also records the instance in the cache.
        /// </summary>
        public static async Task<string> CheckSignature(string moduleName)
        {
            string author = "";
            IPluginInfo _info = (IPluginInfo)LoadPlugin(moduleName, "com.garvilin.Common.Plugin.IPluginInfo", "");

            if (_info == null) { return author; }

            Folder dir = new Folder(Path.GetDirectoryName(moduleName));
            // Signature file name is the module's file name, a dot and a resource string, in the
            // module's folder: for plugins\Foo.dll it is Foo.dll.<that string> beside it.
            string file = Path.GetFileName(moduleName) + "." + ResourceManager.Instance.GetString("PluginSign", null);
            if (await dir.IsExist(file))
            {
                File sigFile = new File(Path.Combine(Path.GetDirectoryName(moduleName), file));
                author = _info.Author;
                Signature signature = KnownSignature.GetPublicKey(author);
                if (signature == null)
                {
                    return author;
                }

                File dllFile = new File(moduleName);
                // The whole DLL is read into one buffer sized from the file; if the single Read
                // returns fewer bytes than the size, the module is rejected with null.
                long size = await dllFile.Size();
                byte[] dllBytes = new byte[size];
                using (Stream stream = await dllFile.GetInputStream())
                {
                    if (stream.Read(dllBytes, 0, dllBytes.Length) < dllBytes.Length) { return null; }
                }

                string signData = "";
                using (Stream stream = await sigFile.GetInputStream())
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        // Only the first line of the signature file is used as the signature text
                        // passed to Verify.
                        signData = sr.ReadLine();
                    }
                }
                // Verifies against the complete DLL bytes; a match yields the author, a mismatch
                // yields null.
                if (signature.Verify(dllBytes, signData))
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
                // Without a signature file, a module is accepted unless it names the known author,
                // as the game's loader does.
                author = _info.Author;
                if (author != KnownSignature.GarvilinSystem)
                {
                    return author;
                }
                return null;
            }
        }
        #endregion
        #region LoadPlugin
        /// <summary>
        /// プラグインのインスタンスを取得します
        /// </summary>
        /// <param name="moduleName">DLLパス</param>
        /// <param name="interfaceName">インターフェース名</param>
        /// <returns>プラグインのインスタンス</returns>
        public static object LoadPlugin(string moduleName, string interfaceName, string typeName, bool regist=true)
        {
            // Returns one instance, or null after logging at DEBUG level; every error, including a
            // missing match, goes to the catch below.
            try
            {
                // Cache is keyed by the path string exactly as given, so a repeated call with the
                // same string reuses the loaded assembly.
                if (!AssemblyInfos.ContainsKey(moduleName))
                {
                    // The assembly is loaded into this domain only to enumerate its types; the
                    // instance itself is created in _domain, which resolves the assembly by full
                    // name.
                    Assembly dll = Assembly.LoadFrom(moduleName);
                    AssemblyInfos.Add(moduleName, new AssemblyInfo()
                    {
                        ModuleName = moduleName,
                        Assembly = dll,
                        Types = new List<TypeInfo>()
                    });
                }

                AssemblyInfo info = AssemblyInfos[moduleName];

                object obj = null;
                foreach (Type t in info.Assembly.GetTypes())
                {
                    // A class qualifies only if it is public, concrete, implements both the
                    // requested interface (matched by full name string) and IPlugin, and derives
                    // from MarshalByRefObject, so it can be used from this domain by remote
                    // reference.
                    if (t.IsClass
                        && t.IsPublic
                        && !t.IsAbstract
                        && t.GetInterface(interfaceName) != null
						&& t.GetInterface(typeof(IPlugin).FullName) != null
						&& t.IsSubclassOf(typeof(MarshalByRefObject)))
                    {
                        // An empty typeName accepts the first qualifying type in GetTypes order;
                        // otherwise only the type with exactly that full name is taken.
                        if (typeName != "" && t.FullName != typeName)
                        {
                            continue;
                        }
                        obj = _domain.CreateInstanceAndUnwrap(info.Assembly.FullName, t.FullName);
                        // With regist false the instance is returned without being recorded, so
                        // GetTypes and GetAssembly never see it. Name, Author and Version are read
                        // from the new instance at creation.
                        if (regist)
                        {
                            TypeInfo tinfo = new TypeInfo()
                            {
                                Module = moduleName,
                                Instance = obj,
                                TypeName = typeName,
                                InterfaceName = interfaceName,
                                Name = (obj as IPlugin).Name,
                                Author = (obj as IPlugin).Author,
                                Version = (obj as IPlugin).Version
                            };
                            info.Types.Add(tinfo);
                        }
                        // Stops at the first match, so one call creates at most one instance.
                        break;
                    }
                }
                // No match becomes an exception so it is logged and turned into null by the same
                // catch as load errors.
                if (obj == null)
                {
                    LogWriter.Instance.Out("Not found:"+typeName, LogWriter.LogLevel.DEBUG);
                    throw new Exception(ResourceManager.Instance.GetString("PluginLoader_LoadError", null));
                }

                return obj;
            }
            catch (Exception e)
            {
                LogWriter.Instance.Out("PluginLoader:LoadPlugin:" + moduleName + ":" + interfaceName + ":" + e, LogWriter.LogLevel.DEBUG);
                return null;
            }
        }
		#endregion
		#region LoadPlugIn
        /// <summary>
        /// プラグインのインスタンスを全て取得します
        /// </summary>
        /// <param name="moduleName">DLLパス</param>
        /// <param name="interfaceName">インターフェース名</param>
        public static void LoadPlugin(string moduleName, string interfaceName)
        {
            // Creates and records an instance of every qualifying type in the module. There is no
            // duplicate check, so calling it twice for the same module and interface records each
            // type twice. If an error stops it partway, the entries already added stay.
            try
            {
                if (!AssemblyInfos.ContainsKey(moduleName))
                {
                    Assembly dll = Assembly.LoadFrom(moduleName);
                    AssemblyInfos.Add(moduleName, new AssemblyInfo()
                    {
                        ModuleName = moduleName,
                        Assembly = dll,
                        Types = new List<TypeInfo>()
                    });
                }

                AssemblyInfo info = AssemblyInfos[moduleName];

                object obj = null;
                foreach (Type t in info.Assembly.GetTypes())
                {
                    if (t.IsClass
                        && t.IsPublic
                        && !t.IsAbstract
						&& t.GetInterface(interfaceName) != null
						&& t.GetInterface(typeof(IPlugin).FullName) != null
        				&& t.IsSubclassOf(typeof(MarshalByRefObject)))
                    {
                        obj = _domain.CreateInstanceAndUnwrap(info.Assembly.FullName, t.FullName);
                        TypeInfo tinfo = new TypeInfo()
                        {
                            Module = moduleName,
                            Instance = obj,
                            TypeName = t.FullName,
                            InterfaceName = interfaceName,
                            Name = (obj as IPlugin).Name,
                            Author = (obj as IPlugin).Author,
                            Version = (obj as IPlugin).Version
                        };
                        info.Types.Add(tinfo);
                    }
                }
            }
            catch (Exception e)
            {
                LogWriter.Instance.Out("PluginLoader:LoadPlugin:" + moduleName + ":" + interfaceName + ":" + e, LogWriter.LogLevel.DEBUG);
            }
        }
        #endregion
        #region GetAssembly
        /// <summary>
        /// プラグインを実装しているアセンブリを返します
        /// </summary>
        /// <param name="typeName">クラス名</param>
        /// <returns>プラグインを実装しているアセンブリ</returns>
        public static AssemblyInfo GetAssembly(string typeName)
        {
            // Returns the first cached module, in dictionary enumeration order, that has a
            // recorded entry whose TypeName equals typeName, or null if none does.
            foreach (KeyValuePair<string, AssemblyInfo> a in AssemblyInfos)
            {
                if (a.Value.Types.Where(x => x.TypeName == typeName).Count() > 0)
                {
                    return a.Value;
                }
            }
            return null;
        }
        #endregion
        #region GetTypes
        /// <summary>
        /// プラグインを実装しているタイプ一覧を返します
        /// </summary>
        /// <param name="interfaceName">インターフェース名</param>
        /// <returns>プラグインを実装しているタイプ一覧</returns>
        public static List<TypeInfo> GetTypes(string interfaceName)
        {
            // Gathers the recorded entries of every module whose interface name matches exactly.
            // The list is new, but its TypeInfo objects are the cached ones, so changing them
            // changes the cache.
            List<TypeInfo> list = new List<TypeInfo>();
            foreach (KeyValuePair<string, AssemblyInfo> a in AssemblyInfos)
            {
                list.AddRange(a.Value.Types.Where(x => x.InterfaceName == interfaceName).Select(y => y));
            }
            return list;
        }
        #endregion
        #region CheckType
        /// <summary>
        /// Instanceの有効性チェック
        /// </summary>
        public static bool CheckType(object instance)
        {
            // Anything not derived from MarshalByRefObject, including null, fails the check.
            if (!(instance is MarshalByRefObject)) { return false; }
            return true;
        }
        #endregion
        #region IPluginLoader
        /// <summary>
        /// These members only forward to the statics, so every PluginLoader object shares one cache
        /// and one sandbox domain.
        /// </summary>
        void IPluginLoader.Init(string domainName, Folder path)
        {
            Init(domainName, path);
        }

        Task<string> IPluginLoader.CheckSignature(string moduleName)
        {
            return CheckSignature(moduleName);
        }

        object IPluginLoader.LoadPlugin(string moduleName, string interfaceName, string typeName, bool regist)
        {
            return LoadPlugin(moduleName, interfaceName, typeName, regist);
        }

        void IPluginLoader.LoadPlugin(string moduleName, string interfaceName)
        {
            LoadPlugin(moduleName, interfaceName);
        }

        /// <summary>
        /// Null passes through unchanged. Otherwise the module's info is copied into a new
        /// namespace-level object with a new Types list; the Assembly and the plugin instances are
        /// shared, not copied.
        /// </summary>
        plugin.AssemblyInfo IPluginLoader.GetAssembly(string typeName)
        {
            AssemblyInfo info = GetAssembly(typeName);
            if (info == null)
            {
                return null;
            }
            return new plugin.AssemblyInfo() { ModuleName = info.ModuleName, Assembly = info.Assembly, Types = info.Types.Select(ToTypeInfo).ToList() };
        }

        List<plugin.TypeInfo> IPluginLoader.GetTypes(string interfaceName)
        {
            return GetTypes(interfaceName).Select(ToTypeInfo).ToList();
        }

        bool IPluginLoader.CheckType(object instance)
        {
            return CheckType(instance);
        }

        /// <summary>
        /// Copies field by field, so a field added to the nested TypeInfo must also be added here
        /// or it is lost on the interface path.
        /// </summary>
        private static plugin.TypeInfo ToTypeInfo(TypeInfo info)
        {
            return new plugin.TypeInfo() { Module = info.Module, Instance = info.Instance, TypeName = info.TypeName, InterfaceName = info.InterfaceName, Name = info.Name, Author = info.Author, Version = info.Version };
        }
        #endregion
        #endregion

        #region 内部クラス
        /// <summary>
        /// AssemblyInfo
        /// </summary>
        public class AssemblyInfo
        {
            /// <summary>
            /// モジュール名
            /// </summary>
            public String ModuleName { get; set; }

            /// <summary>
            /// アセンブリ
            /// </summary>
            public Assembly Assembly { get; set; }

            /// <summary>
            /// タイプ一覧
            /// </summary>
            public List<TypeInfo> Types { get; set; }
        }

        /// <summary>
        /// TypeInfo
        /// </summary>
        public class TypeInfo
        {
            /// <summary>
            /// モジュール名
            /// </summary>
            public String Module { get; set; }

            /// <summary>
            /// プラグインインスタンス
            /// </summary>
            public object Instance { get; set; }

            /// <summary>
            /// クラス名
            /// </summary>
            public string TypeName { get; set; }

            /// <summary>
            /// インターフェース名
            /// </summary>
            public string InterfaceName { get; set; }

            /// <summary>
            /// プラグイン名
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// 作者
            /// </summary>
            public string Author { get; set; }

            /// <summary>
            /// バージョン
            /// </summary>
            public int Version { get; set; }

        }
        #endregion
    }
}
