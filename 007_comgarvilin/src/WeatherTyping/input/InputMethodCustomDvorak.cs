/*
 * Keeps the input language chosen for a custom Dvorak input method, saves it as one byte and
 * restores it. The constructor picks the first language whose Kind is JA, and the lazily built
 * LanguageSelector replaces it through LanguageSelectedCallback. CustomToBinary and
 * CustomFromBinary write and read that single byte, and CustomToString shows the language name.
 */
using com.garvilin.WeatherTyping.input;

namespace com.garvilin.WeatherTyping.input
{
    public class InputMethodCustomDvorak : InputMethodCustom
    {
        private LanguageSelector _UI;

        public InputLanguage Language { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public InputMethodCustomDvorak()
        {
            Language = InputLanguageManager.Instance.Languages.Find(x => x.Kind == InputLanguage.Language.JA);
        }

        /// <summary>
        /// UI制御
        /// </summary>
        public override InputMethodCustomUI CustomUI
        {
            get
            {
                if (_UI == null)
                {
                    // Built only on first access and seeded with the current language ID; later
                    // choices reach Language through LanguageSelectedCallback.
                    _UI = new LanguageSelector(LanguageSelectedCallback, Language.ID);
                }
                return _UI;
            }
        }

        /// <summary>
        /// 言語コールバック
        /// </summary>
        /// <param name="id">言語ID</param>
        private void LanguageSelectedCallback(int id)
        {
            Language = InputLanguageManager.Instance.Languages.Find(x => x.ID == id);
        }

        /// <summary>
        /// カスタムバイナリサイズ
        /// </summary>
        /// <returns></returns>
        public override int GetCustomBinarySize()
        {
            // Must match CustomToBinary, which writes only index 0.
            return 1;
        }

        /// <summary>
        /// カスタムバイナリ変換
        /// </summary>
        /// <param name="binary">カスタムバイナリ</param>
        public override void CustomToBinary(byte[] binary)
        {
            int c = 0;
            // The ID is cast to a byte, so only IDs 0 to 255 round-trip unchanged.
            binary[c] = (byte)Language.ID;
            c += 1;
        }

        /// <summary>
        /// バイナリカスタム化
        /// </summary>
        /// <param name="binary">カスタムバイナリ</param>
        public override void CustomFromBinary(byte[] binary)
        {
            int n = 0;
            // An empty array leaves Language as it was.
            if (binary.Length > n)
            {
                Language = InputLanguageManager.Instance.Languages.Find(x => x.ID == binary[n]);
            }
            n += 1;
        }

        /// <summary>
        /// 文字列カスタム化
        /// </summary>
        /// <returns>字列カスタム化結果</returns>
        public override string CustomToString()
        {
            // For example, a language named Foo gives "言語[Foo]".
            return "言語[" + Language.Name + "]";
        }
    }
}
