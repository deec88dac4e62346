namespace com.garvilin.Common.Util
{
    /// <summary>
    /// The game's codes of the keys it names; the same values as IO.KeyCode, with one bit for
    /// each modifier key of each side.
    /// </summary>
    public enum KeyCode
    {
        Escape = 407,
        LeftShift = 0x0400,
        LeftControl = 0x0800,
        RightShift = 0x40000,
        RightControl = 0x80000,
    }
}
