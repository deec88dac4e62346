/*
 * Stores per-player P2P messages for replays. Add records them in order, and Write and Read
 * persist them in one file: a check value followed by a native-filtered gzip payload holding a
 * check code, an app version and the messages. The Reset/Current/Next trio walks the list with a
 * single stored enumerator, and IsEnd marks running past the last message. Clear, Remove and Sort
 * reshape the list between runs. Clear also drops the enumerator so the next Current rebinds it.
 */
using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.player;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace com.garvilin.WeatherTyping.viewmodel
{
    public class MessageHolder
    {
        /// <summary>
        /// Set only by Next running past the last message; cleared by Reset and Clear.
        /// </summary>
        public bool IsEnd { get; set; } = false;
        private List<P2PMessage> messages = new List<P2PMessage>();

        public MessageHolder()
        {
            this.IsEnd = false;
        }

        public int Size
        {
            get
            {
                return this.messages.Count;
            }
        }

        public void Add(P2PMessage message)
        {
            this.messages.Add(message);
        }

        /// <summary>
        /// With null, empties everything. Otherwise keeps, for each listed player, only their
        /// latest type-1 message. Scanning in reverse makes the first hit per ID the most recent
        /// one: for A1, B1, A2 and keepPlayers {A}, only A2 survives.
        /// </summary>
        public void Clear(IEnumerable<Player> keepPlayers)
        {
            this.IsEnd = false;
            this.currentInit = false;
            Dictionary<string, P2PMessage> d = new Dictionary<string, P2PMessage>();
            if (keepPlayers != null)
            {
                foreach (P2PMessage m in (from x in this.messages where x.GetMessageType() == 1 select x).Reverse())
                {
                    if (keepPlayers.Select((x) => { return x.ID; }).Contains(m.PlayerID))
                    {
                        if (d.ContainsKey(m.PlayerID) == false)
                        {
                            d.Add(m.PlayerID, m);
                        }
                    }
                }
            }
            this.messages.Clear();
            this.messages.AddRange(d.Values);
        }

        /// <summary>
        /// Drops only this player's messages of type 5 or 7; their other messages stay.
        /// </summary>
        public void Remove(Player player)
        {
            this.messages.RemoveAll((x) => { return (x.PlayerID == player.ID) && ((x.GetMessageType() == 5) || (x.GetMessageType() == 7)); });
        }

        /// <summary>
        /// Reverses Write: check bytes, then Filter, then check comparison, then gunzip, then
        /// parse. It returns the stored check code and throws a localized exception on any failure.
        /// Clear(null) runs first, so earlier contents are lost even if loading fails.
        /// </summary>
        public async Task<string> Read(com.garvilin.Common.IO.File file)
        {
            string checkCode = "";
            this.Clear(null);
            P2PMessageBuilder builder = new P2PMessageBuilder();
            using (var fileStream = await file.GetInputStream())
            {
                // The first CheckSize bytes are the check value that Write put in front;
                // everything after them is the filtered payload.
                byte[] checkFile = new byte[CommonNative.CheckSize];
                fileStream.Read(checkFile, 0, checkFile.Length);
                long size = fileStream.Length - checkFile.Length;
                byte[] cryptbuf = new byte[size];
                await fileStream.ReadAsync(cryptbuf, 0, (int)size);
                long ptr = 0;
                // The first Filter call gets no output buffer and reports the needed length in
                // ptr. buf is then sized from that ptr for the second call.
                long ret = CommonNative.Instance.Functions.Filter(2, cryptbuf, size, null, ref ptr, false);
                if (ret != 0)
                {
                    LogWriter.Instance.Out("MessageHolder:Read:" + ret.ToString("x"), LogWriter.LogLevel.error);
                    throw new Exception(ResourceManager.Instance.GetString("ErrorReplayOpen"));
                }
                byte[] buf = new byte[ptr];
                ret = CommonNative.Instance.Functions.Filter(2, cryptbuf, size, buf, ref ptr, false);
                if (ret != 0)
                {
                    LogWriter.Instance.Out("MessageHolder:Read:" + ret.ToString("x"), LogWriter.LogLevel.error);
                    throw new Exception(ResourceManager.Instance.GetString("ErrorReplayOpen"));
                }
                byte[] check = new byte[CommonNative.CheckSize];
                // The check is recomputed over the unfiltered bytes, which are the same gzip bytes
                // Write checked before filtering. A mismatch therefore means the contents changed
                // and is reported as ErrorReplayCorrupt rather than ErrorReplayOpen.
                ret = CommonNative.Instance.Functions.getCheck(2, buf, (int)ptr, check, check.Length);
                if (ret != 0)
                {
                    LogWriter.Instance.Out("MessageHolder:getCheck:" + ret.ToString("x"), LogWriter.LogLevel.error);
                    throw new Exception(ResourceManager.Instance.GetString("ErrorReplayOpen"));
                }
                if (checkFile.SequenceEqual(check) == false)
                {
                    LogWriter.Instance.Out("MessageHolder:Check", LogWriter.LogLevel.error);
                    throw new Exception(ResourceManager.Instance.GetString("ErrorReplayCorrupt"));
                }
                using (var reader = new MemoryStream(buf, 0, (int)ptr))
                using (GZipStream decompressionStream = new GZipStream(reader, CompressionMode.Decompress))
                {
                    var br = new BinaryReader(decompressionStream);
                    checkCode = StreamHelper.GetString(br);
                    int version = StreamHelper.GetInt(br);
                    // A file from a newer app version is rejected; an equal or older one is passed
                    // to AdjustVersion before any entry is parsed.
                    if(VersionWeatherTyping.InstanceApp.GetVersion() < version)
                    {
                        throw new Exception(ResourceManager.Instance.GetString("ErrorNewReplay"));
                    }
                    VersionWeatherTyping.InstanceApp.AdjustVersion(version);
                    int cnt = StreamHelper.GetInt(br);
                    for (int i = 0; i < cnt; i++)
                    {
                        string playerId = StreamHelper.GetString(br);
                        byte[] bytes = StreamHelper.GetBytes(br);

                        // ひとつづつ格納する
                        List<P2PMessage> messages = builder.Input(bytes, bytes.Length);

                        if (messages.Count() < 1)
                        {
                            LogWriter.Instance.Out("MessageHolder:Load", LogWriter.LogLevel.error);
                            throw new Exception(ResourceManager.Instance.GetString("ErrorReplayCorrupt"));
                        }
                        else
                        {
                            messages[0].PlayerID = playerId;
                            this.Add(messages[0]);
                        }
                    }
                    return checkCode;
                }
            }
        }

        /// <summary>
        /// Layout: gzip of check code, app version, count, then for each message its player ID and
        /// builder bytes, in current list order. The check value of that gzip data is written ahead
        /// of the Filter output.
        /// </summary>
        public async Task Write(com.garvilin.Common.IO.File file, string checkCode)
        {
            P2PMessageBuilder builder = new P2PMessageBuilder();
            byte[] data;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (GZipStream compressionStream = new GZipStream(memoryStream, CompressionMode.Compress))
                {
                    var bw = new BinaryWriter(compressionStream);
                    StreamHelper.PutString(bw, checkCode);
                    StreamHelper.PutInt(bw, VersionWeatherTyping.InstanceApp.GetVersion());
                    // 全件でループ
                    StreamHelper.PutInt(bw, this.messages.Count);
                    foreach (P2PMessage m in this.messages)
                    {
                        // プレイヤーIDを格納する
                        StreamHelper.PutString(bw, m.PlayerID);
                        byte[] buf = builder.Output(m);
                        StreamHelper.PutBytes(bw, buf);
                    }
                }
                // Read after the inner using has disposed the GZipStream, which flushes the final
                // compressed block. ToArray still works on the closed MemoryStream.
                data = memoryStream.ToArray();
            }
            using (var fileWriter = await file.GetOutputStream(false))
            {
                byte[] check = new byte[CommonNative.CheckSize];
                long ret = CommonNative.Instance.Functions.getCheck(2, data, data.Length, check, check.Length);
                if (ret != 0)
                {
                    LogWriter.Instance.Out("MessageHolder:getCheck:" + ret.ToString("x"), LogWriter.LogLevel.error);
                    throw new Exception(ResourceManager.Instance.GetString("ErrorReplaySave"));
                }
                // The check goes first so Read can take exactly CheckSize bytes before the
                // filtered data.
                await fileWriter.WriteAsync(check, 0, check.Length);
                long ptr = 0;
                // Same two-call sizing as in Read: the length comes back in ptr, then cryptbuf is
                // allocated to match.
                ret = CommonNative.Instance.Functions.Filter(2, data, data.Length, null, ref ptr, true);
                if (ret != 0)
                {
                    LogWriter.Instance.Out("MessageHolder:Write:" + ret.ToString("x"), LogWriter.LogLevel.error);
                    throw new Exception(ResourceManager.Instance.GetString("ErrorReplaySave"));
                }
                byte[] cryptbuf = new byte[ptr];
                ret = CommonNative.Instance.Functions.Filter(2, data, data.Length, cryptbuf, ref ptr, true);
                if (ret != 0)
                {
                    LogWriter.Instance.Out("MessageHolder:Write:" + ret.ToString("x"), LogWriter.LogLevel.error);
                    throw new Exception(ResourceManager.Instance.GetString("ErrorReplaySave"));
                }
                await fileWriter.WriteAsync(cryptbuf, 0, cryptbuf.Length);
            }
        }

        private bool currentInit = false;
        /// <summary>
        /// A struct enumerator kept in a mutable field, so MoveNext calls advance this stored copy
        /// between calls. Current or Reset must bind it to the list before Next is used.
        /// </summary>
        private List<P2PMessage>.Enumerator current;

        /// <summary>
        /// Binds the enumerator on first use, so the first call returns the first message. With an
        /// empty list it returns default.
        /// </summary>
        public P2PMessage Current()
        {
            if (!this.currentInit)
            {
                this.Reset();
            }
            return this.current.Current;
        }

        /// <summary>
        /// Advancing past the last message sets IsEnd; Current then yields default.
        /// </summary>
        public void Next()
        {
            if (!this.current.MoveNext())
            {
                this.IsEnd = true;
            }
        }

        /// <summary>
        /// Rebinds to the current list and moves onto its first element. IsEnd is cleared even when
        /// the list is empty.
        /// </summary>
        public void Reset()
        {
            this.current = this.messages.GetEnumerator();
            this.current.MoveNext();
            this.currentInit = true;
            this.IsEnd = false;
        }

        /// <summary>
        /// Reorders in place, and Write then saves that order. The list has changed, so Reset is
        /// needed before walking it again.
        /// </summary>
        public void Sort(Comparison<P2PMessage> comp)
        {
            messages.Sort(comp);
        }

        /// <summary>
        /// Logs each message with a 1-based index.
        /// </summary>
        public void Log()
        {
            int i = 1;
            foreach(P2PMessage m in messages)
            {
                LogWriter.Instance.Out($"{i}:" + m.ToString(), LogWriter.LogLevel.warning);
                i++;
            }
        }
    }
}
