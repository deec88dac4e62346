using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.input
{
    /// <summary>
    /// オートマトンから出力文字列を構成する
    /// </summary>
    public abstract class InputStringBuilder
    {
        /// <summary>
        /// 文字列を作る
        /// </summary>
        /// <param name="top">一番上のオートマトン</param>
        /// <param name="current">現在のオートマトン</param>
        /// <param name="pos">現在の文字列の位置</param>
        /// <param name="custom">追加の状態</param>
        /// <param name="first">一番最初のIDを入れる</param>
        /// <returns>文字列</returns>
        public abstract string build(InputAutomaton top, InputAutomaton current, ref int pos, InputCustom custom, ref int first);
    }
}
