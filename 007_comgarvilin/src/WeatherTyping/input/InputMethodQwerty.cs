/*
 * Describes the QWERTY romaji input method and supplies the parts the typing engine puts together
 * for it. Its author comes from a known signature constant and its display name from the resource
 * table. It accepts every language. Each Create call builds a new object: a RomanCustom state, the
 * romaji string builder that reads that state, a QWERTY automaton builder and a QWERTY settings
 * control. The state and string builder are meant to be used as a pair.
 */
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.Util;
using System.Text;
using System.Windows;
namespace com.garvilin.WeatherTyping.input
{
    public class InputMethodQwerty : InputMethod
    {
        /// <summary>
		/// 文字列
		/// </summary>
		public override string Author
        {
            get { return KnownSignature.GarvilinSystem; }
        }

        /// <summary>
        /// 入力方式名
        /// </summary>
        public override string Name
        {
            // Looked up on each access, so the name is whatever ResourceManager returns for the
            // "InputMethodQwerty" key at that moment.
            get { return ResourceManager.Instance.GetString(null, "InputMethodQwerty", null); }
        }

        /// <summary>
        /// 重み
        /// </summary>
        public override double Weight
        {
            get { return 1; }
        }


        /// <summary>
		/// 指定の言語をサポートしているかどうかを返す
		/// </summary>
		/// <param name="language">言語</param>
		/// <returns>サポートしているなら true</returns>
		public override bool IsLanguageSupported(InputMethodLanguage language)
        {
            // Returns true for any InputMethodLanguage value without looking at it.
            return true;//日本語も英語もロシア語もサポートする
        }

        /// <summary>
        /// 状態を作る
        /// </summary>
        /// <returns>追加の状態</returns>
        public override InputCustom CreateInputCustom()
        {
            // InputStringBuilderRoman copies the state it is given into a new RomanCustom on every
            // step, so the state built here has to be RomanCustom.
            return new RomanCustom();
        }

        /// <summary>
        /// 文字を作る
        /// </summary>
        /// <returns></returns>
        public override InputStringBuilder CreateInputStringBuilder()
        {
            return new InputStringBuilderRoman();
        }

        /// <summary>
        /// オートマトンを作る
        /// </summary>
        /// <returns>オートマトン</returns>
        public override InputAutomatonBuilder CreateInputAutomatonBuilder()
        {
            return new InputAutomatonBuilderQwerty();
        }

        /// <summary>
        /// 署名を返す
        /// </summary>
        public override string Signature => "";

        /// <summary>
        /// 追加の設定を読み込むためのコントロールを返す
        /// 設定が何もなければ null を返す
        /// </summary>
        /// <returns>設定用のコントロール</returns>
        public override InputMethodCustom CreateInputMethodCustom()
        {
            // Returns a new settings control on each call, never null.
            return new InputMethodCustomQwerty();
        }

    }
}
