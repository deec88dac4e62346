using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Util;

namespace com.garvilin.Lobby.game
{
	/// <summary>
	/// The lobby's settings: the player as the lobby knows it, chat, idle time, ports and the
	/// connection method last used. Kept in the write folder in the file named by ConfigFile.
	/// </summary>
	public class LobbyConfig : Config
	{
		static public LobbyConfig Instance { get; private set; }

		static LobbyConfig()
		{
			Instance = new LobbyConfig();
		}

		/// <summary>
		/// None: ports are left alone; EveryTime: opened for each lobby and closed after it; Keep:
		/// opened once and kept.
		/// </summary>
		public enum OpenPortMode
		{
			None,
			EveryTime,
			Keep,
		}

		public string PlayerName { get; set; }
		public string PlayerPassword { get; set; }
		public string PlayerPasswordConfirm { get; set; }
		public Color PlayerColor { get; set; }
		public string PlayerLink { get; set; }
		/// <summary>
		/// Minutes without input before the status becomes away; 0 never.
		/// </summary>
		public int IdleTime { get; set; }
		public List<string> Keywords { get; set; } = new List<string>();
		public List<string> Ignores { get; set; } = new List<string>();
		public bool SaveLobbyLog { get; set; }
		/// <summary>
		/// The key that opens the chat in the game's pages.
		/// </summary>
		public int ChatOpenKey { get; set; }
		/// <summary>
		/// The name of the connection method last chosen, as PageMain shows it.
		/// </summary>
		public string ConnectMethod { get; set; }
		/// <summary>
		/// The host name last typed to join a LAN lobby, and the game key of a private lobby.
		/// </summary>
		public string HostName { get; set; }
		public string GameKey { get; set; }
		public int GameKeyMax { get; } = 6;
		public OpenPortMode OpenPort { get; set; }
		public bool IsSound { get; set; }

		private CultureInfo _language;

		/// <summary>
		/// The name of Japanese or English in the current language, as the game's preferences show
		/// it; setting one switches the resources to it.
		/// </summary>
		public string Language
		{
			get
			{
				if (_language == null)
				{
					return "";
				}
				return ResourceManager.Instance.GetString(_language.Name == "ja-JP" ? "PreferenceLanguageJapanese" : "PreferenceLanguageEnglish");
			}
			set
			{
				CultureInfo culture = null;
				if (value == ResourceManager.Instance.GetString("PreferenceLanguageJapanese"))
				{
					culture = new CultureInfo("ja-JP");
				}
				else if (value == ResourceManager.Instance.GetString("PreferenceLanguageEnglish"))
				{
					culture = new CultureInfo("en-US");
				}
				if (culture != null && (_language == null || _language.Name != culture.Name))
				{
					_language = culture;
					Lobby.Properties.Resources.Culture = culture;
					ResourceManager.Instance.SetLanguage(culture);
				}
			}
		}

		private string ConfigPath
		{
			get { return Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("ConfigFile")); }
		}

		public async Task ReadConfig()
		{
			ConfigReaderXML reader = new ConfigReaderXML();
			try
			{
				// A missing file is a first start: every value keeps its default.
				using (StreamReader sr = new StreamReader(ConfigPath, Encoding.UTF8))
				{
					reader.Read(this, sr);
				}
			}
			catch (FileNotFoundException)
			{
			}
			catch (Exception e)
			{
				LogWriter.Instance.Out("LobbyConfig:ReadConfig:" + e.Message, LogWriter.LogLevel.Error);
			}

			Language = GetString("Setting", "Language", ResourceManager.Instance.GetString(CultureInfo.CurrentUICulture.Name == "ja-JP" ? "PreferenceLanguageJapanese" : "PreferenceLanguageEnglish"));
			PlayerName = GetString("Player", "Name", ResourceManager.Instance.GetString("ConfigPlayerNameDefault"));
			PlayerPassword = GetString("Player", "Password", "");
			PlayerPasswordConfirm = PlayerPassword;
			PlayerColor = new Color(GetString("Player", "Color", new Color(230, 130, 130).ToString()));
			PlayerLink = GetString("Player", "Link", "");
			IdleTime = GetInt("Chat", "IdleTime", 0);
			Keywords = Split(GetString("Chat", "Keywords", ""));
			Ignores = Split(GetString("Chat", "Ignores", ""));
			SaveLobbyLog = GetString("Chat", "SaveLobbyLog", false.ToString()) == true.ToString();
			ChatOpenKey = GetInt("Chat", "ChatOpenKey", Common.IO.KeyCode.Tab);
			ConnectMethod = GetString("Setting", "ConnectMethod", "");
			HostName = GetString("Setting", "HostName", "");
			GameKey = GetString("Setting", "GameKey", "");
			OpenPort = (OpenPortMode)GetInt("Setting", "OpenPort", (int)OpenPortMode.EveryTime);
			IsSound = GetString("Setting", "IsSound", true.ToString()) == true.ToString();
			await Task.FromResult(0);
		}

		public async Task WriteConfig()
		{
			SetString("Setting", "Language", Language);
			SetString("Player", "Name", PlayerName);
			SetString("Player", "Password", PlayerPassword);
			SetString("Player", "Color", PlayerColor?.ToString());
			SetString("Player", "Link", PlayerLink);
			SetInt("Chat", "IdleTime", IdleTime);
			SetString("Chat", "Keywords", string.Join("\t", Keywords));
			SetString("Chat", "Ignores", string.Join("\t", Ignores));
			SetString("Chat", "SaveLobbyLog", SaveLobbyLog.ToString());
			SetInt("Chat", "ChatOpenKey", ChatOpenKey);
			SetString("Setting", "ConnectMethod", ConnectMethod);
			SetString("Setting", "HostName", HostName);
			SetString("Setting", "GameKey", GameKey);
			SetInt("Setting", "OpenPort", (int)OpenPort);
			SetString("Setting", "IsSound", IsSound.ToString());

			using (StreamWriter sw = new StreamWriter(ConfigPath, false, Encoding.UTF8))
			{
				new ConfigWriterXML().Write(this, sw);
				await sw.FlushAsync();
			}
		}

		private static List<string> Split(string value)
		{
			return value.Split('\t').Where(x => x != "").ToList();
		}
	}
}
