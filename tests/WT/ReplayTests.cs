/*
 * Records a word message and two action messages in a MessageHolder, writes them to a file with a
 * check string, and reads them into a new holder. The factories must be registered first so that
 * reading can rebuild each message by its type. The read-back messages are walked with Current and
 * Next until IsEnd, and each one must match what was written.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using com.garvilin.Common.IO;
using com.garvilin.Common.Net;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model;
using com.garvilin.WeatherTyping.viewmodel;
using Xunit;

namespace Tests.WT
{
    public class ReplayTests
    {
        static ReplayTests()
        {
            WTSetup.Init();
        }

        [Fact]
        public async Task AReplayRecordedPlaysBackTheSameMessages()
        {
            // The factories the game registers at its start.
            ApplicationVersion.Instance = new VersionWeatherTyping();
            // Without these registrations, the reader could not turn a stored type back into a
            // message.
            P2PMessageBuilder.AddFactory(P2PMessageAction.MessageType, new P2PMessageActionFactory());
            P2PMessageBuilder.AddFactory(P2PMessageWord.MessageType, new P2PMessageWordFactory());
            MessageHolder holder = new MessageHolder();
            holder.Add(new P2PMessageWord { PlayerID = "host", Language = "ja-JP", Kanji = "猫", Hira = "ねこ" });
            holder.Add(new P2PMessageAction { PlayerID = "guest", Frame = 7, Time = 120, TimeDelta = 20, Composite = 0, Input = new List<int> { 65536 + 213, (3 << 24) + 65536 + 214 }, InputString = "neko", Position = 2 });
            holder.Add(new P2PMessageAction { PlayerID = "guest", Frame = 8, Time = 40, TimeDelta = 20, Input = new List<int>() });

            com.garvilin.Common.IO.File file = await PathManager.GetWriteFolder().GetFile("replay-test.wr", true);
            // The string passed to Write comes back as the result of Read.
            await holder.Write(file, "CHECK");
            MessageHolder back = new MessageHolder();
            Assert.Equal("CHECK", await back.Read(file));

            P2PMessageWord word = Assert.IsType<P2PMessageWord>(back.Current());
            Assert.Equal(("host", "ja-JP", "猫", "ねこ"), (word.PlayerID, word.Language, word.Kanji, word.Hira));
            back.Next();
            P2PMessageAction action = Assert.IsType<P2PMessageAction>(back.Current());
            Assert.Equal(("guest", 7, 120, 20, "neko", (int?)2), (action.PlayerID, action.Frame, action.Time, action.TimeDelta, action.InputString, action.Position));
            Assert.Equal(new[] { 65536 + 213, (3 << 24) + 65536 + 214 }, action.Input);
            back.Next();
            action = Assert.IsType<P2PMessageAction>(back.Current());
            // An empty input list reads back as an empty list. InputString and Position, which
            // were never set, stay null.
            Assert.Equal((8, 0, (string)null, (int?)null), (action.Frame, action.Input.Count, action.InputString, action.Position));
            back.Next();
            // Calling Next after the last message sets IsEnd.
            Assert.True(back.IsEnd);
        }
    }
}
