namespace com.garvilin.Common.DI
{
    /// <summary>
    /// How typed keys reach the game: not at all, through the platform's input method (the
    /// software keyboard) or as emulated key presses.
    /// </summary>
    public enum KeyboardMode
    {
        None,
        IME,
        Emulation,
    }
}
