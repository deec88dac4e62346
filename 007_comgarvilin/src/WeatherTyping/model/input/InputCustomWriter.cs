using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.model.input
{
    public class InputCustomWriter
    {
        /// <summary>
        /// The binary form of the preferences, as InputCustomReader reads it.
        /// </summary>
        public virtual byte[] Write(IInputCustom inputCustom)
        {
            byte[] buf = new byte[inputCustom.GetCustomBinarySize()];
            inputCustom.CustomToBinary(buf);
            return buf;
        }
    }
}
