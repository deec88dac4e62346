using System.Collections;
using System.Runtime.InteropServices;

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
        /// <summary>
        /// Writes GetCustomBinarySize bytes into binary, which comes back from the plugin domain
        /// ([Out], as on each implementation).
        /// </summary>
        void CustomToBinary([Out] byte[] binary);
        void CustomFromBinary(byte[] binary);
    }
}
