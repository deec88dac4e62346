#nullable enable
using System.IO;
using com.garvilin.Common.IO;
using com.garvilin.Common.Net;
using com.garvilin.WeatherTyping.game;

namespace com.garvilin.WeatherTyping.model
{
    /// <summary>
    /// A word a player puts forward: its language, its display text and its reading.
    /// </summary>
    public class P2PMessageWord : P2PMessage
    {
        public const int MessageType = 6;
        public string? Language { get; set; }
        public string? Kanji { get; set; }
        public string? Hira { get; set; }

        public override int GetMessageType()
        {
            return MessageType;
        }

        protected override void ToBinary(BinaryWriter writer)
        {
            StreamHelper.PutString(writer, Kanji ?? "");
            StreamHelper.PutString(writer, Hira ?? "");
            // The language comes last, for peers that know it; both must agree on
            // EnableWordLanguage, since the length depends on it.
            if (VersionWeatherTyping.InstanceApp.EnableWordLanguage())
            {
                StreamHelper.PutString(writer, Language ?? "");
            }
        }

        protected override void FromBinary(BinaryReader reader, int len)
        {
            Kanji = StreamHelper.GetString(reader);
            Hira = StreamHelper.GetString(reader);
            Language = VersionWeatherTyping.InstanceApp.EnableWordLanguage() ? StreamHelper.GetString(reader) : "";
        }

        public override string ToString()
        {
            return "Word:PlayerID[" + PlayerID + "]:Kanji[" + Kanji + "]:Hira[" + Hira + "]";
        }
    }
}
