/*
 * Holds the application's protocol and record-format version and turns it into feature switches.
 * Construction and ResetVersion set the version to CurrentVersion, and AdjustVersion lets the base
 * class change it; after each, the resulting GetVersion value is copied into
 * VersionHelper.WTVersion so the plugin helper sees the same number. Most Enable methods compare
 * the stored _version with a fixed threshold, while EnableConnect and EnableReplay judge a version
 * passed in by the caller. Three static lookups map input-method IDs to an author and a localized
 * display name, and map an author and name back to an ID.
 */
namespace com.garvilin.WeatherTyping.game {

	using com.garvilin.Common.Resource;
	using com.garvilin.Common.Security;
	using VersionHelper= com.garvilin.WeatherTyping.plugin.helper.VersionHelper;
    using com.garvilin.Common.Util;
    using System.Globalization;

    /// <summary>
		/// バージョン
		/// 
		/// V4の中でも様々な変更があります。
		///
		/// 1xx	WeatherTypingV3	V1.00
		///
		/// 2xx	WeatherTypingPC	V1.13
		///
		/// 2xx	WeatherTypingPC	V2.1(61)
		///		ユーザーIDの定義が複雑化します。前後でレーティングの格納が変わるため互換性がなくなります。
		///		入力方式が変化します。
		///		表示モードが変化します。
		///		システム入力辞書への追加が可能になります。
		///
		/// 3xx	WeatherTyping for Android V1.00	400-2xx
		///		
		///		ゴーストを使った対戦が可能になります。
		///		
		/// 3xx	WeatherTyping for Android V1.01	401-2xx
		///		
		/// 3xx	WeatherTyping for Android V1.02	402-2xx
		///		
		/// 3xx	WeatherTyping for Android V1.03	403-2xx
		///		添付ファイルにより互換性をブロックします。
		///		入力方式の作者が考慮されるようになります。
		///		
		///	3xx 	WeatherTyping for Android V1.04	404-2xx
		///		ログインID > ニックネーム ＞表示名 という扱いに変更します。
		///		韓国語が追加になります。
		///		フリック入力のシフト（小文字化）が追加になります。
		///
		///	4xx 	WeatherTyping for Android V1.05	405-2xx
		///		スマホにより「バージョン件 IM件」の互換性を検査するように変更します。
		///		TypingInformationのWordInformationに入力時の言語情報が追加になります。（言語の指定がない単語はNULLのまま）
		///
		///	4xx	WeatherTyping for Android V1.06	406-2xx
		///		ビルボード用単語登録モード追加。観戦での返答を行うとキャンセル扱いでスキップ
		///		
		///	4xx	WeatherTyping for Android V1.07	407-2xx
		///		プレイヤー側から黙る / 黙らないを操作できるもの
		///
		///	4xx	WeatherTyping for Android V4.2	410-2xx
		///		ルールv4
		///		ギャラリー
		/// </summary>
		public class VersionWeatherTyping : ApplicationVersion
        {
            /// <summary>
            /// 現行バージョン
            /// </summary>
            public const int CurrentVersion = 410;

            /// <summary>
            /// Application用としてインスタンス
            /// </summary>
            public static VersionWeatherTyping InstanceApp
            {
                get
                {
                    // The `as` cast yields null rather than throwing when the shared base Instance
                    // is some other ApplicationVersion subclass, so callers must allow for null.
                    return Instance as VersionWeatherTyping;
                }
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public VersionWeatherTyping()
            {
                // The constructor goes through ResetVersion so that a new instance also pushes its
                // version to VersionHelper.WTVersion.
                ResetVersion();
            }

            public void ResetVersion()
            {
                // Writing _version directly bypasses AdjustVersion; the next line then republishes
                // the value so VersionHelper does not keep a stale number.
                _version = CurrentVersion;
                VersionHelper.WTVersion = GetVersion();
            }

            /// <summary>
            /// バージョンを調整する。
            /// </summary>
            public override void AdjustVersion(int version)
            {
                // The base call has to run first so that GetVersion reads the adjusted value
                // before it is copied into VersionHelper.WTVersion.
                base.AdjustVersion(version);
                VersionHelper.WTVersion = GetVersion();
            }

            /// <summary>
            /// バージョンの識別メッセージ
            /// みんなの!?Lobbyではバージョンの違う人は対戦ロビーにいることがわからないので
            /// どんなバージョンを使っているか表示する。未設定の場合は表示しない
            /// </summary>
            public string VersionMessage()
            {
                // The identification text is always empty, and per the summary an unset message
                // means nothing is shown.
                return "";
            }

            /// <summary>
            /// アカウント名に $を加えてからSendMessageを行うか
            /// </summary>
            public override bool P2PMessagePlayerID()
            {
                // Each gate below returns true when the stored version is at or above its
                // threshold. For example, with _version 405 this gate and IMPlugin are true, while
                // EnableCancelWait, which needs 406, is false.
                if (_version < 404)
                    return false;

                return true;
            }

            /// <summary>
            /// バージョン毎に対応している状態か
            /// </summary>
            public bool EnableConnect(int version)
            {
                // This checks the other side's version rather than _version, and it accepts
                // nothing older than CurrentVersion. A peer at 407 is refused while CurrentVersion
                // is 410, and raising CurrentVersion raises this bar too.
                if (version < CurrentVersion)
                    return false;

                return true;
            }

            /// <summary>
            /// このバージョンでは再戦を機能させるか
            /// </summary>
            public bool EnableReplay(int version)
            {
                // Like EnableConnect, this judges the passed-in version: 402 and above allow
                // replay, and 401 does not.
                if (version < 402)
                    return false;

                return true;
            }

            /// <summary>
            /// このバージョン以降で記録された抽象表現には入力方式の作者情報が含まれるか
            /// </summary>
            public bool EnableInputMethodAuthor()
            {
                if (_version < 403)
                    return false;

                return true;
            }

            /// <summary>
            /// このバージョン以降で記録された抽象表現には特定の入力方式での小文字化変換に成功しているかのフラグが入るか
            /// </summary>
            public bool EnableInputShiftKana()
            {
                if (_version < 404)
                    return false;

                return true;
            }

            /// <summary>
            /// このバージョン以降で記録に名前情報を追加するか
            /// </summary>
            public bool NameInPlayerInfo()
            {
                if (_version < 404)
                    return false;

                return true;
            }

            /// <summary>
            /// このバージョンではIMプラグインが対応しているか
            /// </summary>
            public bool IMPlugin()
            {
                if (_version < 405)
                    return false;

                return true;
            }

            /// <summary>
            /// このバージョン以降で単語に言語情報が含まれるか
            /// </summary>
            public bool EnableWordLanguage()
            {
                if (_version < 405)
                    return false;

                return true;
            }

            /// <summary>
            /// このバージョンではビルボード側で「次の課題」を返信するのがキャンセルになっているか
            /// </summary>
            public bool EnableCancelWait()
            {
                if (_version < 406)
                    return false;

                return true;
            }

            /// <summary>
            /// プレイヤー側から黙る / 黙らないを機能させるか
            /// </summary>
            public bool EnableShutUp()
            {
                if (_version < 407)
                    return false;

                return true;
            }

            /// <summary>
            /// ギャラリーの表示を行えるか
            /// </summary>
            public bool EnableGallery()
            {
                // This threshold is tied to CurrentVersion rather than a literal. Bumping
                // CurrentVersion therefore turns the gallery off for an instance adjusted to 410
                // until it reaches the new value.
                if (_version < CurrentVersion)
                    return false;

                return true;
            }

            /// <summary>
            /// ルールv4を使うか
            /// </summary>
            public bool EnableRuleV4()
            {
                // This matches EnableGallery: both follow CurrentVersion, so they switch on and
                // off together.
                if (_version < VersionWeatherTyping.CurrentVersion)
                    return false;

                return true;
            }

            /// <summary>
            /// 入力方式の作者を得る
            /// </summary>
            public static string InputMethodAuthorFromID(string id)
            {
                string author = "";
                // The five IDs here are the same set as in InputMethodNameFromID. A null id falls
                // to the default branch, because a string switch has no case that matches null.
                switch (id)
                {
                    case "{64949535-e4f4-4d31-bf5a-0fc69d2dd58c}":
                        author = KnownSignature.GarvilinSystem;
                        break;
                    case "{9e11dff2-01b3-49a6-8d8c-869a332d2f86}":
                        author = KnownSignature.GarvilinSystem;
                        break;
                    case "{a2cf458f-9eec-48ff-817c-5ebc536bc801}":
                        author = KnownSignature.GarvilinSystem;
                        break;
                    case "{17baa672-8716-4150-a2a0-c68a08b50f39}":
                        author = KnownSignature.GarvilinSystem;
                        break;
                    case "{85420b59-1d4b-4525-a68c-559042c55158}":
                        author = KnownSignature.GarvilinSystem;
                        break;
                    // An empty author marks an input method that is not built in. That includes
                    // the two IDs InputMethodIDFromAuthorName can return but this switch does not
                    // list.
                    default:
                        author = "";
                        break;
                }


                return author;
            }

            /// <summary>
            /// 入力方式の表示名を得る
            /// </summary>
            public static string InputMethodNameFromID(string id)
            {
                string name = "";
                // The display name comes from the resource lookup at call time, so the result
                // depends on the resources loaded then.
                switch (id)
                {
                    case "{64949535-e4f4-4d31-bf5a-0fc69d2dd58c}":
                        name = ResourceManager.Instance.GetString("InputMethodQwerty", (CultureInfo)null);
                        break;
                    case "{9e11dff2-01b3-49a6-8d8c-869a332d2f86}":
                        name = ResourceManager.Instance.GetString("InputMethodJISKana", (CultureInfo)null);
                        break;
                    case "{a2cf458f-9eec-48ff-817c-5ebc536bc801}":
                        name = ResourceManager.Instance.GetString("InputMethodNICOLA", (CultureInfo)null);
                        break;
                    case "{17baa672-8716-4150-a2a0-c68a08b50f39}":
                        name = ResourceManager.Instance.GetString("InputMethod50", (CultureInfo)null);
                        break;
                    case "{85420b59-1d4b-4525-a68c-559042c55158}":
                        name = ResourceManager.Instance.GetString("InputMethodDvorak", (CultureInfo)null);
                        break;
                    // Unknown IDs still get a readable name, unlike the author lookup, which
                    // returns an empty string.
                    default:
                        name = ResourceManager.Instance.GetString("InputMethodUnknown", (CultureInfo)null);
                        break;
                }
                return name;
            }

            /// <summary>
            /// 入力方式の作者名と表示名からIDを得る
            /// </summary>
            public static string InputMethodIDFromAuthorName(string author, string name)
            {
                // An empty result means no match, whether the author is not the system signature
                // or the name matches none of the resource strings.
                string id = "";
                // Only the system signature from KnownSignature is recognised. Any other author,
                // including null, skips every comparison.
                if (author == KnownSignature.GarvilinSystem)
                {
                    // The name is compared by exact, case-sensitive string equality with freshly
                    // resolved resource strings. A name saved under one set of resources may
                    // therefore fail to match after the resources change.
                    if (name == ResourceManager.Instance.GetString("InputMethodQwerty", (CultureInfo)null))
                    {
                        id = "{64949535-e4f4-4d31-bf5a-0fc69d2dd58c}";
                    }
                    else if (name == ResourceManager.Instance.GetString("InputMethodJISKana", (CultureInfo)null))
                    {
                        id = "{9e11dff2-01b3-49a6-8d8c-869a332d2f86}";
                    }
                    else if (name == ResourceManager.Instance.GetString("InputMethodNICOLA", (CultureInfo)null))
                    {
                        id = "{a2cf458f-9eec-48ff-817c-5ebc536bc801}";
                    }
                    else if (name == ResourceManager.Instance.GetString("InputMethod50", (CultureInfo)null))
                    {
                        id = "{17baa672-8716-4150-a2a0-c68a08b50f39}";
                    }
                    else if (name == ResourceManager.Instance.GetString("InputMethodDvorak", (CultureInfo)null))
                    {
                        id = "{85420b59-1d4b-4525-a68c-559042c55158}";
                    }
                    else if (name == ResourceManager.Instance.GetString("InputMethodAndroid", (CultureInfo)null))
                    {
                        // The Android and iOS entries exist only in this reverse direction.
                        // Passing their IDs to the two forward lookups gives an empty author and
                        // the unknown name.
                        id = "{b8959d9b-52cb-4bb6-85cf-81d286077458}";
                    }
                    else if (name == ResourceManager.Instance.GetString("InputMethodIOS", (CultureInfo)null))
                    {
                        id = "{cfc519c0-8e6f-46de-9628-ad01ba82ac51}";
                    }
                    else
                    {
                        // This branch is explicit, but id is already empty here, so the result is
                        // the same without it.
                        id = "";
                    }
                }
                // The first matching name wins. If two resource keys resolved to the same text,
                // the earlier branch's ID would be returned.
                return id;
            }
        }
}
