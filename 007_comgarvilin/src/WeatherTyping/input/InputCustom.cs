using System.Collections;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.input
{
    /// <summary>
    /// Base option set for an input method; the virtual members are no-ops so methods without
    /// options need not override them. It stays in the plugin domain, where the option masks are
    /// set, and the host holds a reference to it.
    /// </summary>
    public class InputCustom : System.MarshalByRefObject, IInputCustom
    {
        /// <summary>
        /// Every option bit array is this many bits long; USE_NO_CUSTOM is all false, so OR-ing it
        /// in changes nothing.
        /// </summary>
        public const int MaxFlag = 38;

        public static readonly BitArray USE_NO_CUSTOM = new BitArray(MaxFlag, false);

        public InputCustom()
        {
        }

        public virtual void SetCustom(BitArray custom)
        {
        }

        public virtual bool IsCustom(BitArray custom)
        {
            return true;
        }

        public virtual int GetCustomBinarySize()
        {
            return 0;
        }

        public virtual void CustomToBinary([System.Runtime.InteropServices.Out] byte[] binary)
        {
        }

        public virtual void CustomFromBinary(byte[] binary)
        {
        }

        public virtual void CopyTo(InputCustom dest)
        {
        }

        public virtual string CustomToString()
        {
            return string.Empty;
        }
    }
}
