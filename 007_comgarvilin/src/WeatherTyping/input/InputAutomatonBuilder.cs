using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.input
{
    /// <summary>
    /// Builds the input automaton of a text from a table of key sequences that init fills.
    /// </summary>
    public abstract class InputAutomatonBuilder
    {
        /// <summary>
        /// Fills the table; the input filter gives the input method's key maps.
        /// </summary>
        public virtual void init(IInputFilter inputFilter)
        {
        }

        public abstract InputAutomaton Build(string s);

        /// <summary>
        /// The text that the single key keycode types, or empty.
        /// </summary>
        public abstract string GetStringFromKeycode(int keycode);
    }
}
