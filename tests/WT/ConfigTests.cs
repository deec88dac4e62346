/*
 * Saves players' settings through the shared WeatherTypingConfig instance and reads them into a
 * new instance, so every value must come from storage. Settings that point at input methods,
 * keyboards and auto players must resolve to the factories' own instances. Language changes the
 * process culture, so the test writes English back at the end for the tests that follow.
 */
using System.Linq;
using System.Threading.Tasks;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.WeatherTyping.plugin.input;
using Xunit;

namespace Tests.WT
{
    public class ConfigTests
    {
        static ConfigTests()
        {
            WTSetup.Init();
        }

        [Fact]
        public async Task ConfigWrittenAndReadBackKeepsThePlayersSettings()
        {
            WeatherTypingConfig config = WeatherTypingConfig.Instance;
            // Reads first, so settings this test does not touch, such as PlayerID, come from the
            // stored file.
            await config.ReadConfig();
            InputMethod nicola = InputMethodFactory.InputMethods.Single(x => x.Name == "NICOLA");
            IAutoPlayer simulation = AutoPlayerFactory.AutoPlayers.OfType<AutoPlayerSimulation>().Single();
            config.Language = ResourceManager.Instance.GetString("PreferenceLanguageJapanese");
            config.PlayerName = "Alice";
            config.PlayerColor = new Color(10, 20, 30);
            config.Rule.Words = 12;
            config.Rule.WaitTime = 300;
            config.IsSound = false;
            config.WordName = "word2jp.xml";
            config.UserInputMethod = nicola;
            // Maps the method's first key name to SPACE. The setting is stored per input method.
            config.UserKeyCustom[nicola].SetMappedKey(nicola.KeyFilter.GetNames()[0], WTKeyCode.SPACE);
            config.UserKeyboard[nicola] = InputKeyboardFactory.InputKeyboards.Single(x => x.Name == ResourceManager.Instance.GetString("KB101"));
            config.AutoPlayer = simulation;
            config.AutoPlayerLevel[simulation] = 7;
            await config.WriteConfig();

            WeatherTypingConfig read = new WeatherTypingConfig();
            await read.ReadConfig();
            // PlayerID is never assigned, so it must survive the round trip unchanged. Colours are
            // compared through ToString.
            Assert.Equal((config.PlayerID, "Alice", new Color(10, 20, 30).ToString(), 12, 300, false, "word2jp.xml"), (read.PlayerID, read.PlayerName, read.PlayerColor.ToString(), read.Rule.Words, read.Rule.WaitTime, read.IsSound, read.WordName));
            // The Japanese language option must set the culture to ja-JP when the config is read.
            Assert.Equal("ja-JP", read.Culture.Name);
            // The read config must give back the factory's own instances, not new ones with equal
            // values.
            Assert.Same(nicola, read.UserInputMethod);
            Assert.Equal(WTKeyCode.SPACE, read.UserKeyCustom[nicola].GetMappedKey(nicola.KeyFilter.GetNames()[0]));
            Assert.Equal(ResourceManager.Instance.GetString("KB101"), read.UserKeyboard[nicola].Name);
            Assert.Same(simulation, read.AutoPlayer);
            Assert.Equal(7, read.AutoPlayerLevel[simulation]);
            // The language is the process's, and the config keeps what it wrote: the tests after
            // this one read English.
            config.Language = ResourceManager.Instance.GetString("PreferenceLanguageEnglish");
            await config.WriteConfig();
        }
    }
}
