/*
 * Provides the ranking list entry used for display and the client for the remote ranking service.
 * WTRanking carries one row's values, some display strings derived from them, and an IsSelected
 * flag that raises PropertyChanged for binding. WTRankingManager.Init first asks a fixed address
 * for the service's base URL and stores it. Every other request appends a path to that URL, so
 * Init must succeed first. The requests share the application's single HTTP object and exchange
 * XML. Transport failures and unexpected status codes become exceptions, except in Authenticate,
 * which reports them as false.
 */
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.history;

namespace com.garvilin.WeatherTyping.model.ranking
{
	public class WTRanking : INotifyPropertyChanged
	{
		public int Rank { get; set; }
		public int No { get; set; }
		public string Name { get; set; }
		public string Link { get; set; }
		public int TotalPoint { get; set; }
		/// <summary>
		/// Display strings are computed on each read from the stored values, so they follow any
		/// change to TotalPoint, Words or Date.
		/// </summary>
		public string TotalPointDisplay { get { return TotalPoint.ToString(); } }
		public string Comment { get; set; }
		public string WordName { get; set; }
		public string InputMethodName { get; set; }
		public string Platform { get; set; }
		public int Words { get; set; }
		/// <summary>
		/// A word count of 0 shows as blank, and WordsUnit drops its unit text to match.
		/// </summary>
		public string WordsDisplay { get { if (Words == 0) return ""; else return Words.ToString(); } }
		public string WordsUnit { get { if (Words == 0) return ""; else return ResourceManager.Instance.GetString("GameWords"); } }
		/// <summary>
		/// Formatted with the configured culture rather than the thread's culture.
		/// </summary>
		public string DateDisplay { get { return Date.ToString(WeatherTypingConfig.Instance.Culture); } }
		public DateTime Date { get; set; }
		private bool _isSelected = false;

		public override string ToString()
		{
			return No.ToString() + " " + Name + " " + TotalPoint.ToString();
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				// Only IsSelected raises PropertyChanged; the other properties are plain
				// auto-properties and do not notify bindings.
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}

	public class WTRankingManager
	{
		/// <summary>
		/// Fixed address used once by Init to learn where the ranking service lives.
		/// </summary>
		static string RankingSelectURL { get { return Hosts.ServerURL + "cgi-bin/ranking_location.cgi"; } }
		/// <summary>
		/// Base URL returned by the server in Init; every later request appends a path to it.
		/// </summary>
		private string _rankingURL;
		
		public async Task Init()
		{
			// The HTTP object is shared by all methods, so each method first calls http.Init and
			// then sets its own headers and body.
			HTTP http = WeatherTypingApplication.Instance.Http;

			// RankingSelectURL から rankingURL を取得する、
			http.Init();
			// A transport failure and a non-200 status are handled alike: the failure is logged
			// and an exception is raised with the HTTP message.
			if (!await http.Execute(RankingSelectURL, "GET") || http.Code != (int)HttpStatusCode.OK)
			{
				LogWriter.Instance.Out("WTRankingManager.Init: " + http.Message, LogWriter.LogLevel.Error);
				throw new Exception(http.Message);
			}
			// The whole response body is taken as the base URL without trimming. The literal body
			// "error" is the server's failure signal.
			string	rankingURL = http.ResData;
			if (rankingURL == "error")
			{
				throw new Exception(rankingURL);
			}
			_rankingURL = rankingURL;
		}

		public async Task<List<WTRanking>> GetRankings(int offset, int limit, string order, string search = "", string value = "")
		{
			HTTP http = WeatherTypingApplication.Instance.Http;
			var list = new List<WTRanking>();

			// ランキング一覧を取得する。
			http.Init();
			http.Accept = "application/xml";
			// Example: offset 0, limit 20 and order "x" give base +
			// "rankings?offset=0&limit=20&order=x". Only value is URL-encoded; order and search
			// are appended as given.
			string			url = _rankingURL + "rankings" + "?offset=" + offset.ToString() + "&limit=" + limit.ToString() + "&order=" + order;
			if (search != "")
				url += "&search=" + search + "&value=" + WebUtility.UrlEncode(value);
			if (!await http.Execute(url, "GET") || http.Code != (int)HttpStatusCode.OK)
			{
				LogWriter.Instance.Out("WTRankingManager.getRankings: " + http.Message, LogWriter.LogLevel.Error);
				throw new Exception(http.Message);
			}
			using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(http.ResData)))
			{
				// Each ranking element anywhere in the response becomes one row. The string casts
				// yield null for missing elements, while the int and DateTime casts throw when an
				// element is absent. A missing user element fails on the nested lookup.
				list = (from e in XElement.Load(ms).Descendants("ranking")
						select new WTRanking()
						{
							No = (int)e.Element("no"),
							Name = (string)e.Element("user").Element("name"),
							Link = (string)e.Element("user").Element("link"),
							TotalPoint = (int)e.Element("totalPoint"),
							Comment = (string)e.Element("comment"),
							WordName = (string)e.Element("wordName"),
							Platform = (string)e.Element("platform"),
							InputMethodName = (string)e.Element("inputMethodName"),
							Words = (int)e.Element("words"),
							Date = (DateTime)e.Element("date")
						}).ToList();
			}
			return list;
		}

		public async Task<bool> Authenticate(string name, string password)
		{
			HTTP					http = WeatherTypingApplication.Instance.Http;

			http.Init();
			http.Accept = "application/xml";
			// Credentials travel as URL-encoded query parameters. Success means only that the
			// server answered 200; the response body is not read.
			string	url = _rankingURL + "user?name=" + WebUtility.UrlEncode(name) + "&password=" + WebUtility.UrlEncode(password);
			if (!await http.Execute(url, "GET") || http.Code != (int)HttpStatusCode.OK)
			{
				LogWriter.Instance.Out("WTRankingManager.getUser: " + http.Message, LogWriter.LogLevel.Error);
				// Failures are logged and reported as false instead of thrown, unlike the other
				// requests.
				return false;
			}
			return true;
		}

		public async Task RegisterRanking(HistoryItem ranking, string name, string password)
		{
			HTTP			http = WeatherTypingApplication.Instance.Http;

			// ランキングを送信する。
			http.Init();
			http.Accept = "application/xml";
			http.ContentType = "application/xml";
			string url = _rankingURL + "rankings";

			XElement item = new XElement("wtranking",
					new XElement("version", ranking.Version),
					new XElement("deleted", 0),
					new XElement("date", ranking.Date.ToString("yyyy-MM-ddTHH:mm:sszzz")),
					new XElement("user",
						new XElement("name", name),
						new XElement("password", password)
					),
					new XElement("wordAuthor", ranking.WordAuthor),
					new XElement("wordName", ranking.WordName),
					new XElement("words", ranking.Words),
					new XElement("totalPoint", ranking.LocalScore.TotalPoint),
					new XElement("inputMethodAuthor", ranking.LocalScore.InputMethodAuthor),
					new XElement("inputMethodName", ranking.LocalScore.InputMethodName),
					new XElement("comment", ranking.Comment),
					new XElement("platform", ranking.Platform ),
					new XElement("check", ranking.getCheckLocal(name))
				);
			var doc = new XDocument(
				new XDeclaration("1.0", "UTF-8", "yes"));
			doc.Add(item);
			// XDocument.ToString leaves out the declaration, so it is written by hand and followed
			// by a newline.
			http.ReqData = doc.Declaration.ToString() + Environment.NewLine + doc.ToString();

			// Only a transport failure makes Execute return false. Status codes are checked
			// afterwards: 401 means the user is unknown or the password was rejected, and any
			// other non-200 code is reported together with the code.
			if (!await http.Execute(url, "PUT"))
			{
				LogWriter.Instance.Out("WTRankingManager.RegisterRanking: " + http.Message, LogWriter.LogLevel.Error);
				throw new Exception(ResourceManager.Instance.GetString("ErrorRankingRegister") + http.Code.ToString());
			}
			if (http.Code == (int)HttpStatusCode.Unauthorized)
			{
				throw new Exception(ResourceManager.Instance.GetString("ErrorNoUser"));
			}
			else if (http.Code != (int)HttpStatusCode.OK)
			{
				LogWriter.Instance.Out("WTRankingManager.RegisterRanking: " + http.Message, LogWriter.LogLevel.Error);
				throw new Exception(ResourceManager.Instance.GetString("ErrorRankingRegister") + http.Code.ToString());
			}
			return;
		}

		public async Task CreateUser(string name, string password, string link)
		{
			HTTP			http = WeatherTypingApplication.Instance.Http;
            http.Init();
            http.Accept = "application/xml";
            http.ContentType = "application/xml";
            string url = _rankingURL + "users";

            XElement item = new XElement("user",
                    new XElement("name", name),
                    new XElement("newPassword", password),
					new XElement("newLink", link),
					new XElement("create", "true")
                );
            var doc = new XDocument(
                new XDeclaration("1.0", "UTF-8", "yes"));
            doc.Add(item);
            http.ReqData = doc.Declaration.ToString() + Environment.NewLine + doc.ToString();

            if (!await http.Execute(url, "PUT"))
			{
				LogWriter.Instance.Out("WTRankingManager.CreateUser: " + http.Message, LogWriter.LogLevel.Error);
				throw new Exception(ResourceManager.Instance.GetString("ErrorUserCreate") + http.Code.ToString());
			}
			else if (http.Code == (int)HttpStatusCode.Conflict)
			{
				throw new Exception(ResourceManager.Instance.GetString("ErrorUserExist"));
			}
			else if (http.Code != (int)HttpStatusCode.OK)
			{
				LogWriter.Instance.Out("WTRankingManager.CreateUser: " + http.Message, LogWriter.LogLevel.Error);
				throw new Exception(ResourceManager.Instance.GetString("ErrorUserCreate") + http.Code.ToString());
			}
			return;
		}

		public async Task ChangeUser(string name, string oldPassword, string newPassword, string link)
		{
			HTTP http = WeatherTypingApplication.Instance.Http;
            http.Init();
            http.Accept = "application/xml";
            http.ContentType = "application/xml";
            string url = _rankingURL + "users";

            XElement item = new XElement("user",
                    new XElement("name", name),
					new XElement("oldPassword", oldPassword),
					new XElement("newPassword", newPassword),
					new XElement("newLink", link),
					new XElement("create", "false")
				);
            var doc = new XDocument(
                new XDeclaration("1.0", "UTF-8", "yes"));
            doc.Add(item);
            http.ReqData = doc.Declaration.ToString() + Environment.NewLine + doc.ToString();

            if (!await http.Execute(url, "PUT"))
			{
				LogWriter.Instance.Out("WTRankingManager.ChangeUser: " + http.Message, LogWriter.LogLevel.Error);
				throw new Exception(ResourceManager.Instance.GetString("ErrorUserChange") + http.Code.ToString());
			}
			else if (http.Code == (int)HttpStatusCode.Unauthorized)
			{
				LogWriter.Instance.Out("WTRankingManager.ChangeUser: " + http.Message, LogWriter.LogLevel.Error);
				throw new Exception(ResourceManager.Instance.GetString("ErrorUserAuth"));
			}
			else if (http.Code != (int)HttpStatusCode.OK)
			{
				LogWriter.Instance.Out("WTRankingManager.ChangeUser: " + http.Message, LogWriter.LogLevel.Error);
				throw new Exception(ResourceManager.Instance.GetString("ErrorUserChange") + http.Code.ToString());
			}
			return;
		}

		/// <summary>
		/// Appends the UTF-8 bytes with no length prefix or terminator, so a reader must learn the
		/// length some other way.
		/// </summary>
		private void PutString( List<byte> buf, string value )
		{
			buf.AddRange( System.Text.Encoding.UTF8.GetBytes( value ) );
		}

		/// <summary>
		/// Writes the int as 4 bytes, most significant first: 0x01020304 gives 1, 2, 3, 4, and -1
		/// gives four bytes of 255, because each cast keeps only the low 8 bits.
		/// </summary>
		private void PutInt( List<byte> buf, int value )
		{
			buf.Add( ( byte )( value >> 24 ) );
			buf.Add( ( byte )( ( value & (255 << 16) ) >> 16 ) );
			buf.Add( ( byte )( ( value & (255 <<  8) ) >>  8 ) );
			buf.Add( ( byte )(   value & (255 <<  0) ) );
		}
	}

}
