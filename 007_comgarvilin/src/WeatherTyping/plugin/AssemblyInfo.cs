using System.Collections.Generic;
using System.Reflection;
using System.Runtime;

namespace com.garvilin.WeatherTyping.plugin
{
    public class AssemblyInfo
    {
        public string ModuleName { get; set; }
        public Assembly Assembly { get; set; }
        public List<TypeInfo> Types { get; set; }
    }
}
