/*
 * Talks to a remote ranking service over HTTP, with XML request and response bodies. Init fetches
 * a base address as plain text and stores it; GetRankings, RegisterRanking, CreateUser and
 * ChangeUser append a path to that stored address, so Init has to finish first. Each call takes
 * the application's shared HTTP object, calls its Init, sets headers and body, and awaits Execute.
 * On failure it turns the status code into a localized exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.Xml.Linq;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Net;
using com.garvilin.Common.Log;
using System.Windows;
using com.garvilin.WeatherTyping.model;
using com.garvilin.WeatherTyping.view;

namespace com.garvilin.WeatherTyping.viewmodel
{
    public class WTRankingManager
    {
        private const string RankingSelectURL = "http://ranking.example/cgi-bin/ranking_location.cgi";

        /// <summary>
        /// This is the base address set by Init, and it stays null until Init succeeds. String
        /// concatenation treats null as empty, so before that the request targets just the bare
        /// path, such as rankings.
        /// </summary>
        private string _rankingURL;

        public async Task Init()
        {
            HTTP http = WeatherTyping.game.WeatherTypingApplication.Instance.Http;
            http.Init();
            // A failed request is logged and rethrown with the HTTP object's message, so the
            // caller sees the same text.
            if (!await http.Execute(WTRankingManager.RankingSelectURL, "GET"))
            {
                LogWriter.Instance.Out("WTRankingManager.Init: " + http.Message, LogWriter.LogLevel.Error);
                throw new Exception(http.Message);
            }
            string resData = http.ResData;
            // The service signals failure with the literal body "error". Any other body becomes
            // the base address exactly as received, with no trimming or checks.
            if (resData == "error")
            {
                throw new Exception(resData);
            }
            this._rankingURL = resData;
        }

        public async Task<List<WTRanking>> GetRankings(int offset, int limit, string order)
        {
            HTTP http = WeatherTyping.game.WeatherTypingApplication.Instance.Http;
            List<WTRanking> result = new List<WTRanking>();
            http.Init();
            http.Accept = "application/xml";
            // The parameters go into the query verbatim. For offset 0, limit 20 and order "point",
            // the base address is followed by rankings?offset=0&limit=20&order=point.
            string uri = this._rankingURL + "rankings?offset=" + offset + "&limit=" + limit + "&order=" + order;
            if (!await http.Execute(uri, "GET"))
            {
                LogWriter.Instance.Out("WTRankingManager.getRankings: " + http.Message, LogWriter.LogLevel.Error);
                throw new Exception(http.Message);
            }
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(http.ResData)))
            {
                // Every ranking element anywhere in the response becomes one WTRanking. The
                // explicit int and DateTime casts throw if a child element is missing or
                // unparsable, while string casts give null for a missing element. A missing user
                // element makes the name lookup throw.
                var rankings = from e in XElement.Load(ms).Descendants("ranking")
                               select new WTRanking
                               {
                                   No = (int)e.Element("no"),
                                   Name = (string)e.Element("user").Element("name"),
                                   Link = (string)e.Element("user").Element("link"),
                                   TotalPoint = (int)e.Element("totalPoint"),
                                   Comment = (string)e.Element("comment"),
                                   WordName = (string)e.Element("wordName"),
                                   InputMethodName = (string)e.Element("inputMethodName"),
                                   Words = (int)e.Element("words"),
                                   Date = (DateTime)e.Element("date"),
                               };
                // ToList runs the projection here, so conversion errors from the casts above come
                // out of this method and not later.
                result = rankings.ToList<WTRanking>();
            }
            return result;
        }

        /// <summary>
        /// Sends one history result with a PUT to rankings. The request carries the user name and
        /// password and a check value computed from that name.
        /// </summary>
        public async Task RegisterRanking(HistoryItem ranking, string name, string password)
        {
            HTTP http = WeatherTyping.game.WeatherTypingApplication.Instance.Http;
            http.Init();
            http.Accept = "application/xml";
            http.ContentType = "application/xml";
            string uri = this._rankingURL + "rankings";
            var wtranking = new XElement("wtranking",
                new XElement("version", ranking.Version),
                new XElement("deleted", 0),
                new XElement("date", ranking.Date.ToString("yyyy-MM-ddTHH:mm:sszzz")),
                new XElement("user",
                    new XElement("name", name),
                    new XElement("password", password)),
                new XElement("wordAuthor", ranking.WordAuthor),
                new XElement("wordName", ranking.WordName),
                new XElement("words", ranking.Words),
                new XElement("totalPoint", ranking.LocalScore.TotalPoint),
                new XElement("inputMethodAuthor", ranking.LocalScore.InputMethodAuthor),
                new XElement("inputMethodName", ranking.LocalScore.InputMethodName),
                new XElement("comment", ranking.Comment),
                new XElement("check", ranking.getCheckLocal(name)));
            var declaration = new XDeclaration("1.0", "UTF-8", "yes");
            var xdoc = new XDocument(declaration);
            xdoc.Add(wtranking);
            // XDocument.ToString leaves out the declaration, so it is prepended here with a
            // newline to send a complete XML document.
            http.ReqData = xdoc.Declaration + Environment.NewLine + xdoc.ToString();
            if (!await http.Execute(uri, "PUT"))
            {
                // Status 401 maps to the ErrorNoUser message. Any other failure is logged and its
                // code is appended to ErrorRankingRegister, so a 500 gives that text followed by
                // 500.
                if (http.Code == 401)
                {
                    throw new Exception(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorNoUser"));
                }
                else
                {
                    LogWriter.Instance.Out("WTRankingManager.RegisterRanking: " + http.Message, LogWriter.LogLevel.Error);
                    throw new Exception(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorRankingRegister") + http.Code);
                }
            }
        }

        /// <summary>
        /// Uses the same users endpoint as ChangeUser; the create element set to true is what tells
        /// the two requests apart.
        /// </summary>
        public async Task CreateUser(string name, string password, string link)
        {
            HTTP http = WeatherTyping.game.WeatherTypingApplication.Instance.Http;
            http.Init();
            http.Accept = "application/xml";
            http.ContentType = "application/xml";
            string uri = this._rankingURL + "users";
            var wtranking = new XElement("user",
                new XElement("name", name),
                new XElement("newPassword", password),
                new XElement("newLink", link),
                new XElement("create", "true"));
            var declaration = new XDeclaration("1.0", "UTF-8", "yes");
            var xdoc = new XDocument(declaration);
            xdoc.Add(wtranking);
            http.ReqData = xdoc.Declaration + Environment.NewLine + xdoc.ToString();
            if (!await http.Execute(uri, "PUT"))
            {
                // Status 409 maps to ErrorUserExist, and other codes are appended to
                // ErrorUserCreate. This is the only request here that logs nothing on failure.
                if (http.Code == 409)
                {
                    throw new Exception(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorUserExist"));
                }
                else
                {
                    throw new Exception(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorUserCreate") + http.Code);
                }
            }
        }

        /// <summary>
        /// Sends the same user document as CreateUser, with oldPassword added and create set to
        /// false.
        /// </summary>
        public async Task ChangeUser(string name, string oldPassword, string newPassword, string link)
        {
            HTTP http = WeatherTyping.game.WeatherTypingApplication.Instance.Http;
            http.Init();
            http.Accept = "application/xml";
            http.ContentType = "application/xml";
            string uri = this._rankingURL + "users";
            var wtranking = new XElement("user",
                new XElement("name", name),
                new XElement("oldPassword", oldPassword),
                new XElement("newPassword", newPassword),
                new XElement("newLink", link),
                new XElement("create", "false"));
            var declaration = new XDeclaration("1.0", "UTF-8", "yes");
            var xdoc = new XDocument(declaration);
            xdoc.Add(wtranking);
            http.ReqData = xdoc.Declaration + Environment.NewLine + xdoc.ToString();
            if (!await http.Execute(uri, "PUT"))
            {
                // Every failure is logged before it is mapped: 401 becomes ErrorUserAuth, and any
                // other code is appended to ErrorUserChange.
                LogWriter.Instance.Out("WTRankingManager.ChangeUser: " + http.Message, LogWriter.LogLevel.Error);
                if (http.Code == 401)
                {
                    throw new Exception(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorUserAuth"));
                }
                else
                {
                    throw new Exception(ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorUserChange") + http.Code);
                }
            }
        }

        private void PutString(List<byte> buf, string value)
        {
            buf.AddRange(Encoding.UTF8.GetBytes(value));
        }

        private void PutInt(List<byte> buf, int value)
        {
            buf.Add((byte)(value >> 24));
            buf.Add((byte)((value & 0xFFFFFF) >> 16));
            buf.Add((byte)((value & 0xFFFF) >> 8));
            buf.Add((byte)(value & 0xFF));
        }
    }
}
