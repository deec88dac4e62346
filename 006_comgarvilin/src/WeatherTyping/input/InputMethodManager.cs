/*
 * Holds a single shared registry of input-method factories. Callers add factories to the list
 * returned by getFactory. findFactory then looks up a factory by its joined author and name
 * string.
 */
using System;
using System.Collections.Generic;

namespace com.garvilin.WeatherTyping.input {
    public class InputMethodManager {
        /// <summary>
        /// シングルトンインスタンスをアクセスする
        /// </summary>
        public static InputMethodManager Instance {
            get {
                // The instance is created lazily on first access and kept for all later reads.
                if (instance == null) {
                    instance = new InputMethodManager();
                }
                return instance;
            }
        }
        private static InputMethodManager instance;

        private List<InputMethodFactory> factory = new List<InputMethodFactory>();

        static InputMethodManager() {

        }

        public InputMethodManager() {
        }

        /// <summary>
        /// Returns the live list itself, so factories added by the caller become visible to
        /// findFactory.
        /// </summary>
        public List<InputMethodFactory> getFactory() {
            return this.factory;
        }

        /// <summary>
        /// @param s は読みやすい文字列
        /// return 該当すればInputMethodFactory、しなければnull
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public InputMethodFactory findFactory(string s) {
            foreach (var f in this.factory) {
                // Ordinal comparison that ignores case. The first registered match wins, so a
                // duplicate author:name pair later in the list is never returned.
                if (InputMethod.GetString(f.GetInputMethod().Author, f.GetInputMethod().Name).Equals(s, System.StringComparison.OrdinalIgnoreCase)) {
                    return f;
                }
            }
            return null;
        }
    }
}
