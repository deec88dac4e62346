using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using com.garvilin.Common.Resource;

// The plugin sandbox trusts this library fully by its strong name and lets partially trusted
// plugins call it; its own code keeps the level 1 rules, under which full trust is full trust.
[assembly: AllowPartiallyTrustedCallers]
[assembly: SecurityRules(SecurityRuleSet.Level1)]

namespace com.garvilin.Common.Plugin
{
    /// <summary>
    /// Created inside the plugin domain by the loader before any plugin is loaded there.
    /// </summary>
    public class PluginUtil : MarshalByRefObject
    {
        /// <summary>
        /// The loader creates it from this library's file with full trust asserted
        /// (Activator.CreateInstanceFrom on the domain), so here it works beyond the domain's grant:
        /// it loads the program's assemblies from this library's folder (not those of the domain's
        /// base, the plugins' folder) and hands them to the domain when asked for, and lets the
        /// objects the domain hands out live as long as the domain.
        /// </summary>
        public PluginUtil()
        {
            string folder = Path.GetDirectoryName(typeof(PluginUtil).Assembly.Location);
            foreach (string file in Directory.GetFiles(folder, "*.dll").Where(x => !File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(x)))))
            {
                try
                {
                    Assembly.LoadFrom(file);
                }
                catch (BadImageFormatException)
                {
                    // a native library
                }
            }
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.FullName == e.Name);
            typeof(object).Assembly.GetType("System.Runtime.Remoting.Lifetime.LifetimeServices").GetProperty("LeaseTime").SetValue(null, TimeSpan.Zero);
        }

        /// <summary>
        /// The plugin domain, whose statics are its own, reads the host's strings, in the host's
        /// language.
        /// </summary>
        public void Initialize(ResourceManager resources)
        {
            ResourceManager.Instance = resources;
        }
    }
}
