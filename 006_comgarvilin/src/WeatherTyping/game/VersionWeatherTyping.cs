/*
 * Tracks the game's protocol version and answers feature checks from it, and maps fixed
 * input-method IDs to author and display name and back. The working version starts at
 * CurrentVersion and can only be lowered by AdjustVersion, for example when older data is loaded.
 * ResetVersion restores it. Checks without a parameter read that working version. EnableConnect
 * and EnableReplay judge a version passed in instead. The three static lookups share one set of ID
 * strings, and the name lookups go through the resource manager.
 */
using com.garvilin.Common.Security;
using com.garvilin.Common.Util;

namespace com.garvilin.WeatherTyping.game {
    /// <summary>
    /// ゲームのバージョン
    /// </summary>
    public class VersionWeatherTyping : ApplicationVersion {
        /// <summary>
        /// The newest version number and the default working version. It is also the threshold for
        /// connecting, shift kana input and the name in player info.
        /// </summary>
        public const int CurrentVersion = 404;

        public VersionWeatherTyping() {
            // Without this call, a new instance would keep whatever _version the base class starts
            // with, not the newest version.
            ResetVersion();
        }

        public void ResetVersion() {
            _version = CurrentVersion;
        }

        /// <summary>
        /// WTYOファイルの読込などでクライアントのバージョンが低かったら比較して
        /// 小さい方に合わせて、古い機能に互換性を加える。
        /// 逆に新しい方に加えると機能がドンドン増えていくので、よくない。
        /// </summary>
        /// <param name="version"></param>
        public void AdjustVersion(int version) {
            // Only lowering is allowed. After AdjustVersion(403), a later AdjustVersion(404)
            // leaves 403 in place, and only ResetVersion brings back 404.
            if (version < _version) {
                _version = version;
            }
        }

        /// <summary>
        /// バージョンの更新通知メッセージを返す。
        /// </summary>
        /// <returns></returns>
        public string VersionMessage() {
            return "";
        }

        /// <summary>
        /// 通信対戦でラウンジに入れるかどうかの判定
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public bool EnableConnect(int version) {
            // Compares the supplied version, not _version, so a version of 403 or lower is refused
            // even if this instance was adjusted down.
            if (version < CurrentVersion) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 通信対戦の他人の観戦ができるかどうかの判定
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public bool EnableReplay(int version) {
            // Also judges the supplied version. 402 and 403 may watch, but may not connect.
            if (version < 402) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 入力方式の製作者情報を有効にするかどうか。
        /// </summary>
        /// <returns></returns>
        public bool EnableInputMethodAuthor() {
            // Reads the working version. After AdjustVersion(402) this returns false, and after
            // AdjustVersion(403) it returns true.
            if (_version < 403) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 母音を出すとき（スタート時も含む）の左シフトキー同時打鍵をするとき、
        /// 母音だけを入力するか、'a/A'を入力するか。
        /// バージョン404から、左シフトキー同時打鍵するとき、'a/A'を出すのが
        /// 正解の場合、母音を出すのが不正解になるように調整
        /// </summary>
        /// <returns></returns>
        public bool EnableInputShiftKana() {
            // True only while the working version is still 404. Any downward adjustment turns off
            // the stricter left-shift check.
            if (_version < CurrentVersion) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// プレイヤー名通信対戦情報をだすかどうか
        /// </summary>
        /// <returns></returns>
        public bool NameInPlayerInfo() {
            // Same threshold as EnableInputShiftKana, so both change together when the version is
            // adjusted.
            if (_version < CurrentVersion) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 入力方式の製作者名を返す
        /// </summary>
        /// <returns></returns>
        public static string InputMethodAuthorFromID(string id) {
            string s = "";
            // Each of the five known IDs maps to the same system signature. Any other ID,
            // including null, falls to the default and returns an empty string.
            switch (id) {
            case "{64949535-e4f4-4d31-bf5a-0fc69d2dd58c}":
                s = KnownSignature.GarvilinSystem;
                break;
            case "{9e11dff2-01b3-49a6-8d8c-869a332d2f86}":
                s = KnownSignature.GarvilinSystem;
                break;
            case "{a2cf458f-9eec-48ff-817c-5ebc536bc801}":
                s = KnownSignature.GarvilinSystem;
                break;
            case "{17baa672-8716-4150-a2a0-c68a08b50f39}":
                s = KnownSignature.GarvilinSystem;
                break;
            case "{85420b59-1d4b-4525-a68c-559042c55158}":
                s = KnownSignature.GarvilinSystem;
                break;
            default:
                s = "";
                break;
            }
            return s;
        }

        public static string InputMethodNameFromID(string id) {
            string s = "";
            // Returns a localized name from the resource manager. Unknown IDs get the
            // InputMethodUnknown resource string rather than an empty string.
            switch (id) {
            case "{64949535-e4f4-4d31-bf5a-0fc69d2dd58c}":
                s = com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethodQwerty");
                break;
            case "{9e11dff2-01b3-49a6-8d8c-869a332d2f86}":
                s = com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethodJISKana");
                break;
            case "{a2cf458f-9eec-48ff-817c-5ebc536bc801}":
                s = com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethodNICOLA");
                break;
            case "{17baa672-8716-4150-a2a0-c68a08b50f39}":
                s = com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethod50");
                break;
            case "{85420b59-1d4b-4525-a68c-559042c55158}":
                s = com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethodDvorak");
                break;
            default:
                s = com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethodUnknown");
                break;
            }
            return s;
        }

        public static string InputMethodIDFromAuthorName(string author, string name)
        {
            string s = "";
            // Any author other than the system signature returns an empty string without checking
            // the name.
            if (author == KnownSignature.GarvilinSystem) {
                // The name is compared exactly against the resource strings returned at call time,
                // so a name stored under different resource text finds no ID.
                if (name == com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethodQwerty")){
                    s = "{64949535-e4f4-4d31-bf5a-0fc69d2dd58c}";
                } else if (name == com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethodJISKana")){
                    s = "{9e11dff2-01b3-49a6-8d8c-869a332d2f86}";
                } else if (name == com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethodNICOLA")){
                    s = "{a2cf458f-9eec-48ff-817c-5ebc536bc801}";
                } else if (name == com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethod50")) {
                    s = "{17baa672-8716-4150-a2a0-c68a08b50f39}";
                } else if (name == com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethodDvorak")) {
                    s = "{85420b59-1d4b-4525-a68c-559042c55158}";
                } else if (name == com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethodAndroid")) {
                    s = "{b8959d9b-52cb-4bb6-85cf-81d286077458}";
                } else if (name == com.garvilin.Common.Resource.ResourceManager.Instance.GetString(null, "InputMethodIOS")) {
                    s = "{cfc519c0-8e6f-46de-9628-ad01ba82ac51}";
                } else {
                    s = "";
                }
            }
            return s;
        }
    }
}
