using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.model.input
{
    public class InputCustomReader
    {
        /// <summary>
        /// Sets the preferences from the form InputCustomWriter writes.
        /// </summary>
        public virtual void Read(IInputCustom inputCustom, byte[] binary)
        {
            inputCustom.CustomFromBinary(binary);
        }
    }
}
