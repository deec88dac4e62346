/*
 * Sends one HTTP request through the system proxy and keeps the outcome on the instance. Callers
 * fill ReqHeader, ReqData, ContentType and Accept, call Execute, then read Code, Message,
 * ResHeader and ResData. Execute repeats while a 407 proxy authentication failure can be answered:
 * it passes the status text and the shared Credential object to OnAuthorize. If that returns true,
 * it builds a fresh request with whatever ID and Password the callback left in Credential. Init
 * resets only the per-call scalar fields, so headers and credentials carry over between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Cache;
using System.Security;
using System.Text;
using System.Threading.Tasks;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// HTTP通信
    /// </summary>
    public class HTTP
    {
        /// <summary>
        /// リクエストヘッダー
        /// </summary>
        public Dictionary<string, string> ReqHeader { get; private set; }
        /// <summary>
        /// リクエスト要求データ
        /// </summary>
        public string ReqData { get; set; }
        /// <summary>
        /// レスポンスヘッダー
        /// </summary>
        public Dictionary<string, string> ResHeader { get; private set; }
        /// <summary>
        /// レスポンスデータ
        /// </summary>
        public string ResData { get; set; }
        /// <summary>
        /// レスポンスコード
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// レスポンスメッセージ
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 認証情報
        /// </summary>
        public CredentialInformation Credential { get; set; }
        /// <summary>
        /// 認証
        /// </summary>
        /// <param name="message">認証エラーメッセージ</param>
        /// <param name="credential">認証情報</param>
        /// <returns></returns>
        public delegate Task<bool> Authorize(string message, CredentialInformation credential);
        /// <summary>
        /// 認証コールバック
        /// </summary>
        public Authorize OnAuthorize;
        /// <summary>
        /// 接受受信型
        /// </summary>
        public string Accept { get; set; }
        /// <summary>
        /// コンテンツ型
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// 認証情報
        /// </summary>
        public class CredentialInformation
        {
            /// <summary>
            /// 認証情報
            /// </summary>
            public CredentialInformation()
            {
                // Both stay null until set; Execute attaches proxy credentials only when ID and
                // Password are both non-null.
                ID = null;
                Password = null;
            }

            /// <summary>
            /// 認証ID
            /// </summary>
            public string ID { get; set; }
            /// <summary>
            /// 認証パスワード
            /// </summary>
            public SecureString Password { get; set; }
        };


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HTTP()
        {
            ReqHeader = new Dictionary<string, string>();
            ResHeader = new Dictionary<string, string>();
            Credential = new CredentialInformation();
            // Init runs last so the scalar fields start as empty strings and Code 0 instead of
            // null.
            Init();
        }

        /// <summary>
        /// データの初期化
        /// </summary>
        public void Init()
        {
            // ReqHeader, ResHeader, ResData and Credential are not touched here, so request
            // headers added earlier are sent again by the next Execute unless the caller clears
            // them.
            ContentType = "";
            Accept = "";
            ReqData = "";
            Message = "";
            Code = 0;
        }

        /// <summary>
        /// HTTP通信
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="method">メソッド[GET,POST等]</param>
        /// <returns></returns>
        public async Task<bool> Execute(string url, string method)
        {
            // Each pass builds a new WebRequest from scratch; the loop is left only through a
            // return, either on success or when no retry is possible.
            while (true)
            {
                string retry = null;
                try
                {
                    var request = System.Net.WebRequest.Create(url);
                    request.Method = method;
                    // Every request goes through the system proxy and credentials are given to the
                    // proxy, so a 407 from the proxy is the case answered through OnAuthorize
                    // below.
                    request.Proxy = System.Net.WebRequest.GetSystemWebProxy();
                    // Revalidate makes a cached response be checked with the server before it is
                    // reused.
                    request.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.Revalidate);

                    (request as System.Net.HttpWebRequest).ContentType = ContentType;
                    (request as System.Net.HttpWebRequest).Accept = Accept;

                    if (Credential != null && Credential.ID != null && Credential.Password != null)
                    {
                        request.Proxy.Credentials = new System.Net.NetworkCredential(Credential.ID, Credential.Password);
                    }
                    foreach (var key in ReqHeader)
                    {
                        request.Headers.Add(key.Key, key.Value);
                    }
                    // The body is sent only when ReqData is non-empty, encoded as UTF-8; with an
                    // empty ReqData no request stream is opened.
                    if (!String.IsNullOrEmpty(ReqData))
                    {
                        var requestStream = request.GetRequestStream();
                        var buffer = Encoding.UTF8.GetBytes(ReqData);
                        requestStream.Write(buffer, 0, buffer.Count());
                    }

                    var response = await request.GetResponseAsync();
                    var res = response as System.Net.HttpWebResponse;

                    // Cleared first so headers from an earlier call do not mix with this response.
                    ResHeader.Clear();
                    foreach (var key in res.Headers.AllKeys)
                    {
                        ResHeader.Add(key, res.Headers[key]);
                    }
                    using (var stream = res.GetResponseStream())
                    {
                        using (var textstream = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
                        {
                            // The body is decoded as UTF-8 whatever charset the response declares.
                            ResData = await textstream.ReadToEndAsync();
                        }
                    }
                    // Reaching this line means GetResponseAsync did not throw, so the method
                    // reports success together with the returned status.
                    Code = (int)res.StatusCode;

                    return true;
                }
                catch (System.Net.WebException e)
                {
                    // ProtocolError means the server answered with an error status, so its
                    // response supplies Code and Message. Other WebException failures leave Code
                    // at its previous value and copy the exception text into Message. Exceptions
                    // other than WebException are not caught and reach the caller.
                    if (e.Status == System.Net.WebExceptionStatus.ProtocolError)
                    {
                        var res = (System.Net.HttpWebResponse)e.Response;
                        Code = (int)res.StatusCode;
                        Message = res.StatusDescription;
                        // Only a 407 with a registered OnAuthorize schedules a retry; any other
                        // status falls through to return false.
                        if (res.StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired && OnAuthorize != null)
                        {
                            retry = res.StatusDescription;
                        }
                        res.Close();
                    }
                    else
                    {
                        Message = e.Message;
                    }
                }

                // Example: the first attempt gets 407 and retry holds its status text. OnAuthorize
                // fills in Credential and returns true, and the next pass sets the proxy
                // credentials. If the callback returns false, Execute returns false with Code
                // still 407.
                if (retry != null)
                {
                    if (!await OnAuthorize(retry, Credential))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
                retry = null;
            }
        }
    }
}
