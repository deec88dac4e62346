using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Sound;
using com.garvilin.Common.UI;
using com.garvilin.Lobby.game;

namespace com.garvilin.Lobby
{
	/// <summary>
	/// The lobby's helpers inside the game: its HTTP and UPnP, messages, the keyword and button
	/// sounds, and the idle watch that sets the status to away.
	/// </summary>
	public class Utility
	{
		public static Utility Instance { get; } = new Utility();

		/// <summary>
		/// Asks for the proxy credentials when a request needs them; the game sets its MainPage's.
		/// </summary>
		public HTTP.Authorize OnAuthorize { get; set; }

		public UPnP UPnPInstance { get; private set; }

		private Dictionary<string, Sound> _sounds = new Dictionary<string, Sound>();
		private bool _errorDisabled;
		private bool _idleRunning;
		private bool _idle;
		/// <summary>
		/// The status to restore when idle ends; null while idle is not watched.
		/// </summary>
		private string _oldStatus;

		/// <summary>
		/// A new HTTP for each use, with the saved proxy credentials and the sign-in callback.
		/// </summary>
		public HTTP Http
		{
			get
			{
				HTTP http = new HTTP();
				if (WeatherTyping.game.WeatherTypingConfig.Instance.ProxyID != null)
				{
					http.Credential.ID = WeatherTyping.game.WeatherTypingConfig.Instance.ProxyID;
				}
				if (WeatherTyping.game.WeatherTypingConfig.Instance.ProxyPassword != null)
				{
					http.Credential.Password = WeatherTyping.game.WeatherTypingConfig.Instance.ProxyPassword;
				}
				http.OnAuthorize = OnAuthorize;
				return http;
			}
		}

		/// <summary>
		/// Makes the game the lobby's game and loads the lobby's sounds; CommonNative must exist.
		/// </summary>
		public async Task Init()
		{
			GameInfo.Instance = new GameInfoWeatherTyping();
			await GameInfo.Instance.Update(LobbyConfig.Instance);
			UPnPInstance = new UPnP(Http);

			Folder folder = await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderSound"), false);
			foreach (var (name, key) in new[] { ("keyword", "SoundKeyword"), ("button", "SoundButton") })
			{
				Sound sound = new SoundNative();
				sound.Create(await folder.GetFile(ResourceManager.Instance.GetString(key), false));
				_sounds[name] = sound;
			}
		}

		/// <summary>
		/// Leaves the lobby and frees the sounds, at the game's end.
		/// </summary>
		public void Destroy()
		{
			EndIdle();
			if (LobbyCS.Instance != null)
			{
				LobbyCS.Instance.EndLobby();
			}
			foreach (var sound in _sounds.Values)
			{
				sound.Destroy();
			}
			_sounds.Clear();
		}

		/// <summary>
		/// The keyword or button sound, when sounds are on.
		/// </summary>
		public void PlaySound(string name)
		{
			if (LobbyConfig.Instance.IsSound && _sounds.ContainsKey(name))
			{
				_sounds[name].Play();
			}
		}

		/// <summary>
		/// Shows a lobby error, unless errors are off while the player leaves the lobby.
		/// </summary>
		public void ShowError(string message)
		{
			LogWriter.Instance.Out("Lobby error: " + message, LogWriter.LogLevel.Error);
			if (_errorDisabled)
			{
				return;
			}
			UIDispatcher.UIDispatch(async () =>
			{
				await (Application.Current.MainPage as WeatherTyping.MainPage).Show(message);
			});
		}

		/// <summary>
		/// Errors that the leaving causes are not shown, until the next lobby starts (EnableError).
		/// </summary>
		public void DisableError()
		{
			_errorDisabled = true;
		}

		public void EnableError()
		{
			_errorDisabled = false;
		}

		public async Task ShowInformation(string message)
		{
			await UIDispatcherAsync<bool>.UIDispatchAsync(async () =>
			{
				await (Application.Current.MainPage as WeatherTyping.MainPage).Show(message);
				return true;
			});
		}

		/// <summary>
		/// Watches the time without input once a second; past LobbyConfig.IdleTime minutes the
		/// status becomes away, and the old one comes back with the next input.
		/// </summary>
		public void InitIdle()
		{
			if (CommonNative.Instance == null || LobbyCS.Instance?.ClientInstance?.LocalMember == null)
			{
				return;
			}
			EndIdle();
			CommonNative.Instance.Functions.hookidle();
			_oldStatus = LobbyCS.Instance.ClientInstance.LocalMember.Status;
			_idleRunning = true;
			Device.StartTimer(TimeSpan.FromSeconds(1), () =>
			{
				if (!_idleRunning || CommonNative.Instance == null || LobbyCS.Instance?.ClientInstance?.LocalMember == null)
				{
					return false;
				}
				int idleTime = CommonNative.Instance.Functions.getidle();
				ChangeIdle(LobbyConfig.Instance.IdleTime != 0 && idleTime > LobbyConfig.Instance.IdleTime * 60 * 1000);
				return true;
			});
		}

		public void EndIdle()
		{
			if (!_idleRunning)
			{
				return;
			}
			if (LobbyCS.Instance?.ClientInstance?.LocalMember != null)
			{
				ChangeIdle(false);
			}
			_idleRunning = false;
			CommonNative.Instance?.Functions.unhookidle();
			_oldStatus = null;
		}

		/// <summary>
		/// Keeps the status the player set as the one to restore.
		/// </summary>
		public void ResetIdle()
		{
			if (_oldStatus != null && LobbyCS.Instance?.ClientInstance?.LocalMember != null)
			{
				_oldStatus = LobbyCS.Instance.ClientInstance.LocalMember.Status;
			}
		}

		private void ChangeIdle(bool idle)
		{
			if (idle == _idle)
			{
				return;
			}
			_idle = idle;
			string status = idle ? ResourceManager.Instance.GetString("StatusAway") : _oldStatus;
			LobbyMember member = LobbyCS.Instance.ClientInstance.LocalMember;
			LobbyCS.Instance.ClientInstance.Change(GameInfo.Instance.Version.ToString(), member.Name, member.Name, LobbyConfig.Instance.PlayerPassword, member.Color, status, member.Info, member.Link);
		}
	}
}
