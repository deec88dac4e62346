/*
 * Wraps one HTTP request and response over WebRequest, keeping the request settings and the last
 * response as mutable properties on one instance. Init resets all of them except Credential, and
 * the constructor calls it. A caller sets ContentType, Accept, ReqHeader and ReqData and then
 * awaits Execute. Execute repeats the request only when the proxy answers 407 and OnAuthorize is
 * set. The callback gets a localized prompt and the shared Credential object and may fill in ID
 * and Password; a true result triggers another attempt that uses them as proxy credentials.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// HTTP通信
    /// </summary>
    public class HTTP
    {
        /// <summary>
        /// 認証情報
        /// </summary>
        public class CredentialInformation
        {
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public CredentialInformation()
            {
                // Both values start null. Execute applies proxy credentials only when both are
                // non-null, so an untouched instance sends none.
                ID = null;
                Password = null;
            }

            /// <summary>
            /// ID
            /// </summary>
            public string ID { get; set; }

            /// <summary>
            /// パスワード
            /// </summary>
            public string Password { get; set; }
        }

        /// <summary>
        /// 認証コールバック
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="credential">クレデンシャル</param>
        /// <returns>認証が成功したか</returns>
        public delegate Task<bool> Authorize(string message, CredentialInformation credential);

        /// <summary>
        /// リクエストヘッダ
        /// </summary>
        public Dictionary<string, string> ReqHeader { get; private set; }

        /// <summary>
        /// リクエストデータ
        /// </summary>
        public string ReqData { get; set; }

        /// <summary>
        /// レスポンスヘッダ
        /// </summary>
        public Dictionary<string, string> ResHeader { get; private set; }

        /// <summary>
        /// レスポンスデータ
        /// </summary>
        public string ResData { get; set; }

        /// <summary>
        /// ステータスコード
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// ステータスメッセージ
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// クレデンシャル情報
        /// </summary>
        public CredentialInformation Credential { get; set; }

        /// <summary>
        /// アクセプト
        /// </summary>
        public string Accept { get; set; }

        /// <summary>
        /// コンテントタイプ
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// コンテントエンコード
        /// </summary>
        public string ContentEncoding { get; set; }

        /// <summary>
        /// 認証
        /// </summary>
        public Authorize OnAuthorize;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HTTP()
        {
            // The header dictionaries are created once here and afterwards only cleared, which is
            // why their setters are private.
            ReqHeader = new Dictionary<string, string>();
            ResHeader = new Dictionary<string, string>();

            // Init does not reset Credential, so an ID and password entered through OnAuthorize
            // stay in effect for later requests on this instance.
            Credential = new CredentialInformation();

            Init();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            // A null ContentType is passed straight to the request, while Accept and
            // ContentEncoding start empty. Execute never reads ContentEncoding.
            ContentType = null;
            ContentEncoding = "";
            Accept = "";

            ReqHeader.Clear();
            ReqData = "";

            ResHeader.Clear();
            ResData = "";

            Message = "";

            // A Code of 0 means no status has been recorded yet.
            Code = 0;
        }

        /// <summary>
        /// 通信する
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="method">メソッド</param>
        public async Task<bool> Execute(string url, string method)
        {
            var ret = false;
            while (true)
            {
                // message stays null unless a 407 arrives while OnAuthorize is set, and its value
                // decides below whether to prompt and retry or to return.
                string message = null;

                try
                {
                    // 通信クラス
                    var req = WebRequest.Create(url);

                    // 通信方法
                    req.Method = method;

                    // プロキシ
                    req.Proxy = WebRequest.GetSystemWebProxy();
                    // Revalidate makes any cache check with the server before using a stored copy.
                    req.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.Revalidate);

                    // Content-Type
                    (req as HttpWebRequest).ContentType = ContentType;
                    (req as HttpWebRequest).Accept = Accept;

                    // 認証要求
                    if (Credential != null && Credential.ID != null && Credential.Password != null)
                    {
                        // The credentials go to the system proxy, not the target server, which
                        // matches the 407 proxy-authentication handling below.
                        req.Proxy.Credentials = new NetworkCredential(Credential.ID, Credential.Password);
                    }

                    // リクエストヘッダ
                    foreach (var key in ReqHeader.Keys)
                    {
                        req.Headers.Add(key, ReqHeader[key]);
                    }

                    // リクエストデータ
                    if (!string.IsNullOrEmpty(ReqData))
                    {
                        // The body is sent as UTF-8 and only when ReqData is non-empty, so a
                        // request without data never opens a request stream.
                        var stream = req.GetRequestStream();
                        var buf = System.Text.Encoding.UTF8.GetBytes(ReqData);
                        stream.Write(buf, 0, buf.Length);
                    }

                    // 通信を実行する
                    var res = await req.GetResponseAsync();
                    var httpRes = res as HttpWebResponse;

                    // レスポンスヘッダ
                    ResHeader.Clear();
                    // The response headers replace whatever an earlier call left, copied key by
                    // key from the response.
                    foreach (String key in httpRes.Headers.AllKeys)
                    {
                        ResHeader.Add(key, httpRes.Headers[key]);
                    }

                    // レスポンスデータ
                    using (var stream = httpRes.GetResponseStream())
                    {
                        // The body is always decoded as UTF-8, whatever charset the response
                        // declares.
                        ResData = await new StreamReader(stream, System.Text.Encoding.UTF8).ReadToEndAsync();
                    }

                    // GetResponse メソッドはステータスコードが 300 番台以上の場合、
                    // WebException をスローするので、ここには来ない。

                    // ステータスコードを記憶しておく
                    Code = (int)httpRes.StatusCode;

                    ret = true;
                }
                catch (WebException ex)
                {
                    // ProtocolError means the server answered with an error status, so a response
                    // with a code is available. Any other failure, such as a timeout or refused
                    // connection, only sets Message and returns false at once.
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        var httpRes = (HttpWebResponse)ex.Response;

                        // ステータスコードを記憶しておく
                        Code = (int)httpRes.StatusCode;
                        // Code and Message keep the error status, for example 404 with its
                        // description. Unless it is a 407 with a handler, the method still returns
                        // true below, so callers must check Code.
                        Message = httpRes.StatusDescription;

                        // プロキシの認証
                        if (httpRes.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                        {
                            if (OnAuthorize != null)
                            {
                                // The prompt is a resource format string filled with the
                                // responding proxy's Server header.
                                message = string.Format(ResourceManager.Instance.GetString("Proxy"), httpRes.Server);
                            }
                        }
                        // The error response is closed before any retry so its connection is
                        // released.
                        httpRes.Close();
                    }
                    else
                    {
                        Message = ex.Message;
                        return false;
                    }
                }
                // A null message covers both success and a protocol error without a retry, and
                // both return true; only Code tells them apart.
                if (message != null)
                {
                    // The callback decides whether to retry. A false result ends Execute with
                    // false and leaves Code at 407.
                    if (!await OnAuthorize(message, Credential))
                    {
                        return false;
                    }
                    // A one-second pause separates the prompt from the next attempt.
                    await Task.Delay(1000);
                }
                else
                {
                    return true;
                }
            }
            return ret;
        }
    }
}
