using System.Collections.Generic;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// アプリ
    /// </summary>
    public class App
    {
        /// <summary>
        /// 名前
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// ルーム名
        /// </summary>
        public string RoomName { get; set; }

        /// <summary>
        /// 説明文
        /// </summary>
        public Dictionary<string, string> Message { get; set; }

        /// <summary>
        /// パブリックアプリか
        /// </summary>
        public bool PublicApp { get; set; }
    }
}
