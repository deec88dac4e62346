/*
 * Each test builds or loads a model, changes it, writes it with the local key's signature info,
 * and loads it again through the factory. The comparison uses a flat string form of the data, so
 * field order and values must survive the trip. KeyManager must have read its key before any test
 * signs, and the static constructor makes sure of that. Every test also checks the signature over
 * GetBinary of the loaded copy. Each test deletes the file it wrote, so reruns start clean.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.word;
using Tests.WT;
using Xunit;
using File = com.garvilin.Common.IO.File;

namespace Tests.Tools
{
    /// <summary>
    /// The saves of WTEditor and WordMaker, through the model calls their pages make: a copy of a
    /// shipped input method or keyboard edited, signed with the local key, written beside it as the
    /// pages' ".tmp" file, and read back as the factories read files.
    /// </summary>
    public class ToolsTests
    {
        static ToolsTests()
        {
            WTSetup.Init();
            // Blocks until the key is loaded, so SignatureInfo is ready before any test writes.
            KeyManager.Instance.Read().Wait();
        }

        /// <summary>
        /// Both the input method and the keyboard files go into this localized folder name under
        /// the write path.
        /// </summary>
        private static string InputMethodFolder(string file)
        {
            return Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderInputMethod"), file);
        }

        [Fact]
        public async Task InputMethodEditedAndSavedReadsBackTheSame()
        {
            // Builds a new instance that carries only the path of the first loaded method. Edits
            // then change this copy, not the factory's shared entry.
            InputMethodLocal im = new InputMethodLocal { Path = InputMethodFactory.InputMethods.First(x => x.IsLoaded).Path };
            await InputMethodFactory.LoadContent(im);
            im.Name = "Edited";
            im.Language.Add("fr-FR");
            // Changes one existing key and adds a key to the second plane. The write must keep
            // both the change and the addition.
            im.InputFilter.KeyMaps[0][0].VirtualKey = '@';
            im.InputFilter.KeyMaps[1].Add(new com.garvilin.WeatherTyping.plugin.input.KeyMap { PhysicalKey = KeyCode.Shift | KeyCode.Space, VirtualKey = '_' });
            im.InputFilter.InitKeyMap();
            File file = File.Create(InputMethodFolder("Tools.keymap.tmp"));
            try
            {
                await new InputMethodLocalWriter(file).Write(im, KeyManager.Instance.SignatureInfo);
                InputMethodLocal back = new InputMethodLocal { Path = file };
                await InputMethodFactory.LoadContent(back);

                // Name was changed but Author and Version were not, so they must come back exactly
                // as loaded.
                Assert.Equal(("Edited", im.Author, im.Version), (back.Name, back.Author, back.Version));
                Assert.Equal(im.Language, back.Language);
                Assert.Equal(Planes(im.InputFilter.KeyMaps), Planes(back.InputFilter.KeyMaps));
                Assert.True(KeyManager.Instance.SignatureInfo.Verify(back.GetBinary(), back.Signature));
            }
            finally
            {
                System.IO.File.Delete(file.PathName);
            }
        }

        /// <summary>
        /// Turns each plane into one string of PhysicalKey:VirtualKey pairs joined by commas. Any
        /// difference in order, count or value within a plane makes the sequences unequal.
        /// </summary>
        private static IEnumerable<string> Planes(List<List<com.garvilin.WeatherTyping.plugin.input.KeyMap>> keyMaps)
        {
            return keyMaps.Select(plane => string.Join(",", plane.Select(x => x.PhysicalKey + ":" + x.VirtualKey)));
        }

        [Fact]
        public async Task KeyboardEditedAndSavedReadsBackTheSame()
        {
            // Picks the first keyboard for which IsSoftwareKeybaord is false, and copies it by
            // path as above.
            InputKeyboardLocal kb = new InputKeyboardLocal { Path = InputKeyboardFactory.InputKeyboards.First(x => !x.IsSoftwareKeybaord()).Path };
            await InputKeyboardFactory.LoadContent(kb);
            kb.Name = "Edited";
            // Covers three kinds of edits: a changed field, a removed key, and a whole new line
            // holding a single key.
            kb.KeyLines[0].KeyTops[0].Margin = 0.5;
            kb.KeyLines[1].KeyTops.RemoveAt(0);
            kb.KeyLines.Add(new InputKeyboardImpl.KeyLine { KeyTops = { new InputKeyboardImpl.KeyTop { KeyCode = KeyCode.Space, Width = 6, Height = 1, IsHome = true } } });
            File file = File.Create(InputMethodFolder("Tools.keyboard.tmp"));
            try
            {
                await new InputKeyboardLocalWriter(file).Write(kb, KeyManager.Instance.SignatureInfo);
                InputKeyboardLocal back = new InputKeyboardLocal { Path = file };
                await InputKeyboardFactory.LoadContent(back);

                Assert.Equal("Edited", back.Name);
                Assert.Equal(Keys(kb), Keys(back));
                Assert.True(KeyManager.Instance.SignatureInfo.Verify(back.GetBinary(), back.Signature));
            }
            finally
            {
                System.IO.File.Delete(file.PathName);
            }
        }

        /// <summary>
        /// Flattens each line into one string of five fields per key, so the margin, size and home
        /// flag all take part in the comparison.
        /// </summary>
        private static IEnumerable<string> Keys(InputKeyboardImpl kb)
        {
            return kb.KeyLines.Select(line => string.Join(",", line.KeyTops.Select(x => $"{x.KeyCode}:{x.Margin}:{x.Width}:{x.Height}:{x.IsHome}")));
        }

        [Fact]
        public async Task WordListSavedSignedReadsBackAndVerifies()
        {
            // Builds the list from scratch in two parts: two words, then one.
            WordSourceLocal source = new WordSourceLocal { Name = "Tools", Author = "Tools test", Language = "ja-JP", Memo = "memo" };
            source.Words.Add(new ObservableCollection<ISmartListItem> { new Words.Word { Kanji = "雨", Hira = "あめ" }, new Words.Word { Kanji = "雪", Hira = "ゆき" } });
            source.Words.Add(new ObservableCollection<ISmartListItem> { new Words.Word { Kanji = "晴れ", Hira = "はれ" } });
            string path = Path.Combine(PathManager.GetWritePath(), "Tools.xml");
            await new WordSourceLocalWriterV2File(File.Create(path)).Write(source, KeyManager.Instance.SignatureInfo);

            // As WordMaker's MainWindow.Read and WTEditor's PageWordEdit open a list.
            WordSourceLocal back = (WordSourceLocal)await new WordSourceFactory().CreateWordSource(new File(path), false);
            // The file is removed before the asserts run, so a failing assert still leaves no file
            // behind.
            System.IO.File.Delete(path);

            Assert.Equal(("Tools", "Tools test", "ja-JP", "memo"), (back.Name, back.Author, back.Language, back.Memo));
            // Each part becomes its words' kanji plus reading, joined by spaces. The first part
            // gives "雨あめ 雪ゆき", so both the part boundaries and the word order are checked.
            Assert.Equal(new[] { "雨あめ 雪ゆき", "晴れはれ" }, back.Words.Select(part => string.Join(" ", part.Cast<Words.Word>().Select(x => x.Kanji + x.Hira))));
            Assert.True(KeyManager.Instance.SignatureInfo.Verify(back.GetBinary(), back.Signature));
        }
    }
}
