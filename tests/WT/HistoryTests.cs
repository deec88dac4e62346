/*
 * Scores one game result, stores it in a history, writes that history to a file and reads it into
 * a new History. Calc and Insert run on the main thread, and the reader adds its results there as
 * well, so the test waits for the main thread to go idle before reading Results. The asserts cover
 * the item's fields, the check value, the local player's totals and their nullable histories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model;
using com.garvilin.WeatherTyping.model.history;
using Xunit;

namespace Tests.WT
{
    public class HistoryTests
    {
        static HistoryTests()
        {
            WTSetup.Init();
        }

        [Fact]
        public async Task AHistoryWrittenIsReadBackWithItsResults()
        {
            // The history code takes its version from this shared instance, so it is set before
            // anything is built.
            ApplicationVersion.Instance = new VersionWeatherTyping();
            History history = new History();
            HistoryItem item = new HistoryItem
            {
                Version = VersionWeatherTyping.CurrentVersion,
                WordAuthor = "Tester",
                WordLanguage = "ja-JP",
                WordName = "Animals",
                Date = new DateTime(2024, 5, 6, 7, 8, 9),
                Words = 30,
                Platform = "Windows",
                Replay = "20240506070809000.wr",
                Comment = "good",
            };
            item.PlayerScores.Add(new HistoryItem.PlayerScore
            {
                PlayerType = "Local Player",
                Name = "Alice",
                Color = new Color(1, 2, 3),
                Speed = 30000,
                SpeedHistory = new List<int?> { 31000, null, 29000 },
                Accuracy = 95,
                AccuracyHistory = new List<int?> { 96, null, 94 },
                Complete = 30,
                CompleteHistory = new List<int> { 1, 0, 1 },
                InputMethodAuthor = "WeatherTyping Project",
                InputMethodName = "QWERTY",
                InputMethodVersion = 2,
                InputMethodWeight = new Dictionary<string, double?> { { "ja-JP", 1.0 } },
                Languages = new List<string> { "ja-JP" },
            });
            // Calc works on the main thread, where the game's pages bind the scores.
            Headless.HeadlessForms.Invoke(() =>
            {
                // Calc fills in the derived scores before Insert adds the item to the history.
                history.Calc(item, true);
                history.Insert(item, false);
            });
            // The expected 28500 agrees with speed 30000 scaled by an accuracy of 95 percent.
            Assert.Equal(28500, item.LocalScore.TotalPoint);

            com.garvilin.Common.IO.File file = await PathManager.GetWriteFolder().GetFile("history-test.wt", true);
            // The factory chooses the writer for this file. The reader is also taken from a
            // factory, whose call must be awaited before Read.
            await new HistoryWriterFactory().CreateHistoryWriter(file).Write(history, file);
            History read = new History();
            await (await new HistoryReaderFactory().CreateHistoryReader(file)).Read(read, file);
            // The reader adds the results on the main thread.
            Headless.HeadlessForms.WaitIdle();

            HistoryItem back = read.Results.Single();
            // The check value that Calc set must be read back unchanged along with the plain
            // fields.
            Assert.Equal((item.WordName, item.Date, item.Words, item.Platform, item.Replay, item.Comment, item.Check), (back.WordName, back.Date, back.Words, back.Platform, back.Replay, back.Comment, back.Check));
            HistoryItem.PlayerScore score = back.LocalScore;
            Assert.Equal(("Alice", new Color(1, 2, 3).ToString(), 30000, 95, 30, 28500, 2), (score.Name, score.Color.ToString(), score.Speed, score.Accuracy, score.Complete, score.TotalPoint, score.InputMethodVersion));
            // Null gaps inside a history list must come back as nulls, not be dropped or zeroed.
            Assert.Equal(new int?[] { 31000, null, 29000 }, score.SpeedHistory);
            Assert.Equal(new[] { 1, 0, 1 }, score.CompleteHistory);
            Assert.Equal(1.0, score.InputMethodWeight["ja-JP"]);
        }
    }
}
