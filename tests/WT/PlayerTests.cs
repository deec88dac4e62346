/*
 * Types one word with the default input method and checks the typed, missed and remaining parts
 * after each key. The word is then closed with CompleteWord, AddTotalTime and EndWord, and the
 * test checks the counts, accuracy and speed that result.
 */
using System.Linq;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.WeatherTyping.viewmodel;
using Xunit;

namespace Tests.WT
{
    public class PlayerTests
    {
        static PlayerTests()
        {
            WTSetup.Init();
        }

        [Fact]
        public void APlayerTypesAWordAndScoresIt()
        {
            ApplicationVersion.Instance = new VersionWeatherTyping();
            InputMethod im = InputMethodFactory.InputMethods.First(x => x.IsDefault());
            PlayerPrePlayer player = new PlayerPrePlayer();
            // Uses fresh key and input custom settings and the first keyboard, so no stored player
            // settings change what is typed.
            player.InitInputMethod(im, im.KeyFilter.CreateKeyCustom(), im.InputFilter.CreateInputCustom(), InputKeyboardFactory.InputKeyboards.First());
            player.SetWord("ja-JP", "猫", "ねこ");
            Assert.Equal(("", "neko"), (player.TypedString, player.ToTypeString));

            Assert.True(player.Input(com.garvilin.Common.IO.KeyCode.N, CommandItem.Result.None));
            // A wrong key returns false and does not advance. MissedString shows the character
            // that was expected next.
            Assert.False(player.Input(com.garvilin.Common.IO.KeyCode.A, CommandItem.Result.None));  // a miss
            Assert.Equal(("n", "e", "ko"), (player.TypedString, player.MissedString, player.ToTypeString));
            Assert.True(player.Input(com.garvilin.Common.IO.KeyCode.E, CommandItem.Result.None));
            Assert.True(player.Input(com.garvilin.Common.IO.KeyCode.K, CommandItem.Result.None));
            // The word is not accepted until its last character is typed.
            Assert.False(player.IsAccept());
            Assert.True(player.Input(com.garvilin.Common.IO.KeyCode.O, CommandItem.Result.None));
            Assert.True(player.IsAccept());
            Assert.Equal(("neko", 4), (player.InputString, player.Position));

            player.CompleteWord();
            player.AddTotalTime(1000);
            player.EndWord();
            Assert.Equal((1, 1, 4, 1), (player.Complete, player.WordCount, player.TotalInput, player.TotalMiss));
            // Four correct inputs and one miss make five keystrokes, and 4 of 5 gives 80.
            Assert.Equal(80, player.AccuracyHistory.Single());
            // Four inputs over a total time of 1000 give 4 * 60, multiplied by SPEED_ADJUST.
            Assert.Equal(4 * 60 * com.garvilin.WeatherTyping.model.history.History.SPEED_ADJUST, player.SpeedHistory.Single());
        }
    }
}
