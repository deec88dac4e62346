using System.Collections.Generic;
using System.Threading.Tasks;
using com.garvilin.Common.IO;

namespace com.garvilin.WeatherTyping.plugin
{
    /// <summary>
    /// Loads plugin modules and their classes; the host registers its loader as a dependency
    /// service.
    /// </summary>
    public interface IPluginLoader
    {
        /// <summary>
        /// Prepares the loader once for the modules in path.
        /// </summary>
        void Init(string domainName, Folder path);

        /// <summary>
        /// The module's author when its signature is good or it needs none, else null; empty when
        /// the module names no author.
        /// </summary>
        Task<string> CheckSignature(string moduleName);

        /// <summary>
        /// A new instance of the module's class that implements interfaceName (and is named
        /// typeName, unless that is empty), registered among the loaded types when regist is set.
        /// </summary>
        object LoadPlugin(string moduleName, string interfaceName, string typeName, bool regist);

        /// <summary>
        /// Registers every class of the module that implements interfaceName.
        /// </summary>
        void LoadPlugin(string moduleName, string interfaceName);

        AssemblyInfo GetAssembly(string typeName);

        List<TypeInfo> GetTypes(string interfaceName);

        bool CheckType(object instance);
    }
}
