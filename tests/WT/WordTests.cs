// Uses the model classes that wait for the game to build (WeatherTyping.csproj, WTWaitsForGame);
// remove this #if and its #endif when they enter the build.
#if WT_GAME_BUILDS
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.model.word;
using Xunit;

namespace Tests.WT
{
    public class WordTests
    {
        static WordTests()
        {
            WTSetup.Init();
        }

        static async Task<WordSource> Read(string name, string content, Encoding encoding)
        {
            string dir = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderWord"));
            Directory.CreateDirectory(dir);
            System.IO.File.WriteAllText(Path.Combine(dir, name), content, encoding);
            return await new WordSourceFactory().CreateWordSource(new com.garvilin.Common.IO.File(Path.Combine(dir, name)), false);
        }

        [Fact]
        public async Task AWordListFileGivesItsWords()
        {
            WordSource xml = await Read("test.xml", "<Words Version=\"2\">\n<Name>Animals</Name>\n<Author>Tester</Author>\n<Language>ja-JP</Language>\n<Memo />\n<Signature />\n"
                + "<Part>\n<Word><Display>猫</Display><Characters>ねこ</Characters></Word>\n<Word><Display>犬</Display><Characters>いぬ</Characters></Word>\n</Part>\n</Words>", new UTF8Encoding(true));
            Assert.Equal("Animals", xml.Name);
            Words.Word word = await xml.NextWord();
            Assert.Contains((word.Kanji, word.Hira, word.Language), new[] { ("猫", "ねこ", "ja-JP"), ("犬", "いぬ", "ja-JP") });

            // Text form: display and reading line pairs, a blank line between parts; a word is one
            // entry of each part joined.
            WordSource text = await Read("test.txt", "赤い\r\nあかい\r\n\r\n花\r\nはな\r\n", new UTF8Encoding(true));
            word = await text.NextWord();
            Assert.Equal(("赤い花", "あかいはな"), (word.Kanji, word.Hira));
        }

        [Fact]
        public async Task AListClaimingAKnownAuthorWithoutItsKeyIsRefused()
        {
            Exception e = await Assert.ThrowsAnyAsync<Exception>(() => Read("fake.xml", "<Words Version=\"2\">\n<Name>Fake</Name>\n<Author>Garvilin System</Author>\n<Language>ja-JP</Language>\n<Memo />\n<Signature>00</Signature>\n"
                + "<Part>\n<Word><Display>猫</Display><Characters>ねこ</Characters></Word>\n</Part>\n</Words>", new UTF8Encoding(true)));
            Assert.Equal(string.Format(ResourceManager.Instance.GetString("ErrorWordCheck"), "Fake"), e.Message);
        }
    }
}
#endif
