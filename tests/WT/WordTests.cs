/*
 * Tests how word lists are read after WTSetup.Init. Write saves content into the word folder under
 * the write path. ReadXml reads the header info from that file, rewinds it, and parses the whole
 * document into a WordSourceLocalReaderV2File. The text and NN tests go through
 * WordSourceFactory.CreateWordSource instead. All files share one folder, and a test writing the
 * same name overwrites the earlier file.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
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

        static string Write(string name, string content)
        {
            string dir = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderWord"));
            Directory.CreateDirectory(dir);
            // UTF8Encoding(true) writes a byte order mark at the start of the file.
            System.IO.File.WriteAllText(Path.Combine(dir, name), content, new UTF8Encoding(true));
            return Path.Combine(dir, name);
        }

        /// <summary>
        /// What WordSourceFactory.CreateWordSource does with an XML word list.
        /// </summary>
        static async Task<WordSource> ReadXml(string name, string content)
        {
            string path = Write(name, content);
            using (Stream stream = System.IO.File.OpenRead(path))
            {
                WordSource.Info info = WordSource.ReadWordSourceInfo("Words", stream);
                // Reading the header moved the stream on, so it is rewound before XElement.Load
                // parses the document from the start.
                stream.Seek(0, SeekOrigin.Begin);
                return await new WordSourceLocalReaderV2File(info, XElement.Load(stream)).Read(false, null);
            }
        }

        [Fact]
        public async Task AnXmlWordListGivesItsWordsAndAKnownAuthorWithoutItsKeyIsRefused()
        {
            WordSource xml = await ReadXml("test.xml", "<Words Version=\"2\">\n<Name>Animals</Name>\n<Author>Tester</Author>\n<Language>ja-JP</Language>\n<Memo />\n<Signature />\n"
                + "<Part>\n<Word><Display>猫</Display><Characters>ねこ</Characters></Word>\n<Word><Display>犬</Display><Characters>いぬ</Characters></Word>\n</Part>\n</Words>");
            Assert.Equal("Animals", xml.Name);
            // A header written without line breaks keeps every field.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes("<Words Version=\"2\"><Name>A</Name><Author>B</Author><Language>ja-JP</Language><Memo /><Signature /><Part /></Words>")))
            {
                WordSource.Info info = WordSource.ReadWordSourceInfo("Words", stream);
                Assert.Equal(("A", "B", "ja-JP"), (info.Name, info.Author, info.Language));
            }
            Words.Word word = await xml.NextWord();
            // Either word is accepted, because the test does not fix which one NextWord returns
            // first.
            Assert.Contains((word.Kanji, word.Hira, word.Language), new[] { ("猫", "ねこ", "ja-JP"), ("犬", "いぬ", "ja-JP") });

            // Same layout as the first list, but the author is "Garvilin System" and the signature
            // is "00". Reading it must throw.
            Exception e = await Assert.ThrowsAnyAsync<Exception>(() => ReadXml("fake.xml", "<Words Version=\"2\">\n<Name>Fake</Name>\n<Author>Garvilin System</Author>\n<Language>ja-JP</Language>\n<Memo />\n<Signature>00</Signature>\n"
                + "<Part>\n<Word><Display>猫</Display><Characters>ねこ</Characters></Word>\n</Part>\n</Words>"));
            // The message must equal ErrorWordCheck formatted with the list's name, "Fake".
            Assert.Equal(string.Format(ResourceManager.Instance.GetString("ErrorWordCheck"), "Fake"), e.Message);
        }

        // Through WordSourceFactory and the text reader.
        [Fact]
        public async Task ATextWordListGivesWordsJoinedFromItsParts()
        {
            // Lines pair a display with its reading, and a blank line starts the next part. A word
            // joins one entry from each part; since each part has one entry here, 赤い + 花 gives
            // 赤い花.
            string path = Write("test.txt", "赤い\r\nあかい\r\n\r\n花\r\nはな\r\n");
            WordSource text = await new WordSourceFactory().CreateWordSource(new com.garvilin.Common.IO.File(path), false);
            Words.Word word = await text.NextWord();
            Assert.Equal(("赤い花", "あかいはな"), (word.Kanji, word.Hira));

            // A run of blank lines starts one new part.
            path = Write("blank.txt", "赤い\r\nあかい\r\n\r\n\r\n花\r\nはな\r\n");
            word = await (await new WordSourceFactory().CreateWordSource(new com.garvilin.Common.IO.File(path), false)).NextWord();
            Assert.Equal(("赤い花", "あかいはな"), (word.Kanji, word.Hira));
        }

        [Fact]
        public async Task TheShippedNNWordListGeneratesWords()
        {
            // The shipped list is copied into the word folder as nn-test.xml, so the factory reads
            // it like a user's file.
            string path = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderWord"), "nn-test.xml");
            using (Stream from = typeof(com.garvilin.CommonWT.CommonWT).Assembly.GetManifestResourceStream("com.garvilin.CommonWT.resource.word.nn_wordnetjp.xml"))
            using (Stream to = System.IO.File.Create(path))
            {
                from.CopyTo(to);
            }
            WordSource nn = await new WordSourceFactory().CreateWordSource(new com.garvilin.Common.IO.File(path), false);
            // The factory must choose WordSourceNN for this file.
            Assert.IsType<WordSourceNN>(nn);
            Words.Word word = await nn.NextWord();
            Assert.False(string.IsNullOrEmpty(word.Kanji));
            // The reading must hold only hiragana from ぁ to ゖ or the long vowel mark, with at
            // least one character.
            Assert.Matches("^[ぁ-ゖー]+$", word.Hira);
        }
    }
}
