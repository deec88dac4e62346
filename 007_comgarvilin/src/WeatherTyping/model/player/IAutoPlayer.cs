using System.Collections.Generic;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.model.player
{
    /// <summary>
    /// How a CPU player types: the keys it presses for a word as time passes.
    /// </summary>
    public interface IAutoPlayer
    {
        int Version { get; }
        string ID { get; }
        string Name { get; }
        string Author { get; }
        string Memo { get; }
        string Language { get; set; }
        string[] LevelString { get; }
        int Level { get; set; }

        int GetDefaultLevel();

        /// <summary>
        /// Called before a new round.
        /// </summary>
        void Init();

        bool IsSupport(InputMethod inputMethod);

        void SetInputMethod(InputMethod inputmethod, IKeyCustom keyCustom, IInputCustom inputCustom, InputKeyboardImpl inputKeyboard);

        void SetWord(string language, string display, string input);

        /// <summary>
        /// The automaton of the word to type, at its start.
        /// </summary>
        void StartInput(InputAutomaton current);

        void CancelWord();

        /// <summary>
        /// Adds to inputs the keys due by totalTime (ms since the word could be typed) from the
        /// state current, each with whether it completes the word.
        /// </summary>
        void GetInput(InputAutomaton current, List<(int key, bool correct)> inputs, int totalTime);
    }
}
