using System.Collections;

namespace com.garvilin.WeatherTyping.plugin.input
{
    /// <summary>
    /// A player's spelling preferences for an input filter, learnt from the spellings typed and
    /// kept in a binary form.
    /// </summary>
    public interface IInputCustom
    {
        /// <summary>
        /// Takes on the preferences of a typed connection's option bits.
        /// </summary>
        void SetCustom(BitArray custom);
        int GetCustomBinarySize();
        void CustomToBinary(byte[] binary);
        void CustomFromBinary(byte[] binary);
    }
}
