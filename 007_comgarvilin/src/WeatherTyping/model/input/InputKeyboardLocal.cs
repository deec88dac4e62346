using System.Globalization;
using System.Text;

namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// A keyboard read from a file in the input-method folder.
    /// </summary>
    public class InputKeyboardLocal : InputKeyboardImpl
    {
        /// <summary>
        /// Name, author and version, then each key's code, place and home flag as the file holds
        /// them, joined by spaces.
        /// </summary>
        public override byte[] GetBinary()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append(Name + " ");
            buf.Append(Author + " ");
            buf.Append(Version + " ");
            foreach (KeyLine line in KeyLines)
            {
                foreach (KeyTop key in line.KeyTops)
                {
                    buf.Append(string.Format(CultureInfo.InvariantCulture, "{0} {1:0.0} {2:0.0} {3:0.0} {4} ", key.KeyCode, key.Margin, key.Width, key.Height, key.IsHome));
                }
                buf.Append("/ ");
            }
            return Encoding.UTF8.GetBytes(buf.ToString());
        }
    }
}
