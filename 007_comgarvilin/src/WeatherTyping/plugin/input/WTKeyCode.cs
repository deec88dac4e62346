/*
 * Names key values in groups that start at whole hundreds, each name one above the last, all below
 * 0x400, so the three modifier bits above them can be added to any key.
 */
namespace com.garvilin.WeatherTyping.plugin.input
{
    /// <summary>
    /// The game's key codes (com.garvilin.Common.IO.KeyCode) by name, as a player picks them for a
    /// key filter's named keys.
    /// </summary>
    public enum WTKeyCode
    {
        /// <summary>
        /// NONE is what KeyCustom.GetMappedKey returns for a name with no key.
        /// </summary>
        NONE = 0,
        NUMPAD0 = 1, NUMPAD1, NUMPAD2, NUMPAD3, NUMPAD4, NUMPAD5, NUMPAD6, NUMPAD7, NUMPAD8, NUMPAD9,
        NUMPADMULTIPLY, NUMPADADD, NUMPADSUBTRACT, NUMPADDIVIDE, NUMPADPERIOD, NUMPADEQUAL, NUMPADENTER,
        NUM0 = 100, NUM1, NUM2, NUM3, NUM4, NUM5, NUM6, NUM7, NUM8, NUM9,
        A = 200, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 300, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        BACKSPACE = 400, TAB, ENTER, PAUSE, CAPSLOCK, KANA, KANJI, ESCAPE, IMECONVERT, IMENONCONVERT,
        SPACE, PAGEUP, PAGEDOWN, END, HOME, LEFT, UP, RIGHT, DOWN, PRINTSCREEN, INSERT, DELETE, WIN,
        NUMLOCK, SCROLLLOCK, APP,
        MINUS = 500, CIRCUMFLEX, YEN, AT, LEFTBRACKET, SEMICOLON, COLON, RIGHTBRACKET, COMMA, PERIOD,
        SLASH, BACKSLASH, EQUAL, APOSTROPHE, GRAVE,
        /// <summary>
        /// Each modifier is a single bit above every key value (GRAVE is 514), so SHIFT plus A
        /// gives 1224, which KeyCodeHelper.SplitKeys splits back into 1024 and 200.
        /// </summary>
        SHIFT = 0x0400,
        CTRL = 0x0800,
        ALT = 0x1000,
    }
}
