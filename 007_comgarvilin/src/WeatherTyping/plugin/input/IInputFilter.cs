using System.Collections.Generic;
using com.garvilin.Common.Plugin;
using com.garvilin.WeatherTyping.model.input;

namespace com.garvilin.WeatherTyping.plugin.input
{
    /// <summary>
    /// Builds the input automaton of a text from an input method's key maps and spells out what is
    /// left to type.
    /// </summary>
    public interface IInputFilter : IPlugin
    {
        /// <summary>
        /// The input method this filter serves.
        /// </summary>
        void InputMethodInfo(string author, string name, int version);

        /// <summary>
        /// The layout, one list of keys per mode (SupportedMode).
        /// </summary>
        List<List<KeyMap>> KeyMaps { get; set; }

        /// <summary>
        /// Prepares the filter for KeyMaps, or for empty maps when none were given.
        /// </summary>
        void InitKeyMap();

        IList<string> SupportedMode { get; }

        IList<InputKeyboard> SupportedKeyboard { get; }

        IInputCustom CreateInputCustom();

        /// <summary>
        /// The automaton whose paths from its start to an accepting state are the key sequences
        /// that type text.
        /// </summary>
        InputAutomaton ToAutomaton(string text);

        /// <summary>
        /// The spelling from top to an accepting state that custom prefers; position is its length
        /// up to current and first the key of its first step.
        /// </summary>
        string FromAutomaton(InputAutomaton top, InputAutomaton current, IInputCustom custom, out int position, out int first);
    }
}
