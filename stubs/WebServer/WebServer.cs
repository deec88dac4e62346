// Stand-in for the web server behind Hosts.ServerName, which is not ours and can't be had. It
// listens on loopback and answers what the game asks of it: the lobby location, the ranking
// location, the ranking service (rankings listed and uploaded, users checked, created and
// changed), and the words of the network word list. It keeps what it is sent in memory, for as
// long as it runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using com.garvilin.WeatherTyping.model.word;

namespace WebServer
{
    public class WebServer
    {
        private class User
        {
            public string Name, Password, Link;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, User> _users = new Dictionary<string, User>();
        private readonly List<XElement> _rankings = new List<XElement>();

        /// <summary>
        /// The base address, such as http://localhost:8080/.
        /// </summary>
        public string URL { get; }

        /// <summary>
        /// What cgi-bin/lobby_location.cgi answers: "host:port" of the central lobby.
        /// </summary>
        public string LobbyLocation { get; set; } = "error:ロビーがありません:There is no lobby";

        /// <summary>
        /// The word list that cgi-bin/words.cgi picks its words from.
        /// </summary>
        public WordSource Words { get; set; }

        /// <summary>
        /// How many words one answer of cgi-bin/words.cgi holds.
        /// </summary>
        private const int WordsPerAnswer = 10;

        public WebServer(int port)
        {
            URL = "http://localhost:" + port + "/";
            _listener.Prefixes.Add(URL);
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        break;
                    }
                    try
                    {
                        Answer(context);
                    }
                    catch (Exception e)
                    {
                        Reply(context, 500, e.Message);
                    }
                }
            });
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            lock (this)
            {
                if (path == "/cgi-bin/lobby_location.cgi")
                {
                    Reply(context, 200, LobbyLocation);
                }
                else if (path == "/cgi-bin/ranking_location.cgi")
                {
                    Reply(context, 200, URL + "ranking/");
                }
                else if (path == "/cgi-bin/words.cgi")
                {
                    Reply(context, 200, PickWords());
                }
                else if (path == "/ranking/rankings" && request.HttpMethod == "GET")
                {
                    Reply(context, 200, ListRankings(request.QueryString));
                }
                else if (path == "/ranking/rankings" && request.HttpMethod == "PUT")
                {
                    Reply(context, AddRanking(XElement.Parse(body)), "");
                }
                else if (path == "/ranking/user" && request.HttpMethod == "GET")
                {
                    Reply(context, IsUser(request.QueryString["name"], request.QueryString["password"]) ? 200 : 401, "");
                }
                else if (path == "/ranking/users" && request.HttpMethod == "PUT")
                {
                    Reply(context, PutUser(XElement.Parse(body)), "");
                }
                else
                {
                    Reply(context, 404, "");
                }
            }
        }

        private bool IsUser(string name, string password)
        {
            return name != null && _users.TryGetValue(name, out var user) && user.Password == password;
        }

        /// <summary>
        /// A new user needs a free name; a change needs the old password.
        /// </summary>
        private int PutUser(XElement item)
        {
            string name = (string)item.Element("name");
            if ((string)item.Element("create") == "true")
            {
                if (string.IsNullOrEmpty(name) || _users.ContainsKey(name))
                {
                    return 409;
                }
                _users[name] = new User { Name = name, Password = (string)item.Element("newPassword"), Link = (string)item.Element("newLink") };
                return 200;
            }
            if (!IsUser(name, (string)item.Element("oldPassword")))
            {
                return 401;
            }
            _users[name].Password = (string)item.Element("newPassword");
            _users[name].Link = (string)item.Element("newLink");
            return 200;
        }

        /// <summary>
        /// Keeps an upload of a known user under the next number.
        /// </summary>
        private int AddRanking(XElement item)
        {
            var user = item.Element("user");
            if (!IsUser((string)user.Element("name"), (string)user.Element("password")))
            {
                return 401;
            }
            item.Add(new XElement("no", _rankings.Count + 1));
            _rankings.Add(item);
            return 200;
        }

        /// <summary>
        /// order is a field and a direction ("TotalPoint desc"); search names a field that must
        /// equal value; limit -1 lists all.
        /// </summary>
        private string ListRankings(System.Collections.Specialized.NameValueCollection query)
        {
            IEnumerable<XElement> list = _rankings;
            string search = query["search"];
            if (!string.IsNullOrEmpty(search))
            {
                list = list.Where(x => Field(x, search) == query["value"]);
            }
            var order = (query["order"] ?? "").Split(' ');
            if (order[0] != "")
            {
                bool number = list.All(x => double.TryParse(Field(x, order[0]), NumberStyles.Float, CultureInfo.InvariantCulture, out _));
                Func<XElement, object> key = x => number ? double.Parse(Field(x, order[0]), CultureInfo.InvariantCulture) : Field(x, order[0]);
                list = order.Length > 1 && order[1] == "desc" ? list.OrderByDescending(key) : list.OrderBy(key);
            }
            int.TryParse(query["offset"], out int offset);
            list = list.Skip(offset);
            if (int.TryParse(query["limit"], out int limit) && limit >= 0)
            {
                list = list.Take(limit);
            }
            var root = new XElement("rankings", list.Select(x => new XElement("ranking",
                new XElement("no", (string)x.Element("no")),
                new XElement("user",
                    new XElement("name", (string)x.Element("user").Element("name")),
                    new XElement("link", _users[(string)x.Element("user").Element("name")].Link ?? "")),
                new XElement("totalPoint", (string)x.Element("totalPoint")),
                new XElement("comment", (string)x.Element("comment")),
                new XElement("wordName", (string)x.Element("wordName")),
                new XElement("platform", (string)x.Element("platform")),
                new XElement("inputMethodName", (string)x.Element("inputMethodName")),
                new XElement("words", (string)x.Element("words")),
                new XElement("date", (string)x.Element("date")))));
            return root.ToString();
        }

        /// <summary>
        /// Words picked at random from Words, in the form WordSourceNetwork reads.
        /// </summary>
        private string PickWords()
        {
            var root = new XElement("words");
            for (int i = 0; i < WordsPerAnswer; i++)
            {
                var word = Words.NextWord().Result;
                root.Add(new XElement("word", new XElement("display", word.Kanji), new XElement("characters", word.Hira)));
            }
            return root.ToString();
        }

        /// <summary>
        /// A field of an upload by name, case-insensitively: "TotalPoint" is totalPoint, and
        /// "Name", as the web ranking page offers it, is the player's name under user.
        /// </summary>
        private static string Field(XElement item, string name)
        {
            var e = item.Elements().Append(item.Element("user").Element("name")).FirstOrDefault(x => string.Equals(x.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
            return e == null ? null : e.HasElements ? (string)e.Element("name") : (string)e;
        }

        private static void Reply(HttpListenerContext context, int code, string text)
        {
            var data = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = code;
            context.Response.ContentType = "application/xml; charset=utf-8";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
