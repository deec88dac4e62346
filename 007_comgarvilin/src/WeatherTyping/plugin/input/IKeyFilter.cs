using System.Collections.Generic;
using com.garvilin.Common.Plugin;

namespace com.garvilin.WeatherTyping.plugin.input
{
    /// <summary>
    /// Turns the keys a player presses and releases into the key codes an input automaton reads.
    /// </summary>
    public interface IKeyFilter : IPlugin
    {
        /// <summary>
        /// The input method this filter serves.
        /// </summary>
        void InputMethodInfo(string author, string name, int version);

        /// <summary>
        /// The key codes one press or release gives, none for a modifier or a release.
        /// </summary>
        List<int> Convert(int code, bool pressed, long time, IKeyCustom keyCustom);

        /// <summary>
        /// The keys a player may choose (IKeyCustom), in their stored order.
        /// </summary>
        IList<string> GetNames();

        IKeyCustom CreateKeyCustom();
    }
}
