/*
 * Tests the typing layer end to end, after the static constructor has loaded the shipped input
 * methods and keyboards through WTSetup.Init. Each test picks an input method by name with Method
 * and turns a reading into an InputAutomaton with that method's InputFilter. It then drives the
 * automaton with key codes. Type sends each key through KeyFilter.Convert as a press and then a
 * release, and stops at the first code the automaton does not match. Other tests feed the
 * automaton from a remapped key custom, from CPU players polled on a simulated clock, or from the
 * route a KeyCostEstimator plans.
 */
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.WeatherTyping.plugin.input;
using Xunit;

namespace Tests.WT
{
    public class TypingTests
    {
        /// <summary>
        /// Runs before any test in this class; WTSetup.Init sets its _done flag on the first call,
        /// so later calls from this class or WordTests return at once.
        /// </summary>
        static TypingTests()
        {
            WTSetup.Init();
        }

        static InputMethod Method(string name)
        {
            // Picks the entry with the highest Version among those sharing the name: with versions
            // 1 and 2 it returns 2. Single throws if no method has the name or if two share the
            // top version.
            return InputMethodFactory.InputMethods.Single(x => x.Name == name && x.Version == InputMethodFactory.InputMethods.Where(y => y.Name == name).Max(y => y.Version));
        }

        /// <summary>
        /// Presses and releases each key through the input method's key filter and feeds the codes
        /// to the word's automaton; true when every code is accepted and the word is complete.
        /// </summary>
        static bool Type(InputMethod im, string word, IEnumerable<int> keys, IKeyCustom keyCustom = null)
        {
            InputAutomaton current = im.InputFilter.ToAutomaton(word);
            foreach (int key in keys)
            {
                // The press codes are concatenated before the release codes, so the automaton sees
                // a key's press output before its release output.
                foreach (int code in im.KeyFilter.Convert(key, true, 0, keyCustom).Concat(im.KeyFilter.Convert(key, false, 0, keyCustom)))
                {
                    current = current.Input(code, out bool matched);
                    // Gives up at the first unmatched code, so no later key is tried.
                    if (!matched) return false;
                }
            }
            // Matching every code is not enough; the automaton must also be in an accepting state,
            // which is why "hon" fails for ほん.
            return current.IsAccept();
        }

        /// <summary>
        /// The codes of letters on a QWERTY keyboard.
        /// </summary>
        static IEnumerable<int> Letters(string s)
        {
            // Expects lowercase a to z and assumes WTKeyCode letters are consecutive from A; 'k'
            // gives A + 10.
            return s.Select(c => (int)WTKeyCode.A + (c - 'a'));
        }

        [Fact]
        public void EachShippedInputMethodAndKeyboardLoads()
        {
            // Pins the number of shipped input methods, so adding or removing a definition changes
            // this test.
            Assert.Equal(14, InputMethodFactory.InputMethods.Count);
            // The path name is the failure message, which names the method that did not load.
            Assert.All(InputMethodFactory.InputMethods, x => Assert.True(x.IsLoaded && x.KeyFilter != null && x.InputFilter != null, x.Path.PathName));
            // Software keyboards are filtered out and the remaining names are sorted before the
            // comparison.
            Assert.Equal(new[] { "101 keyboard", "106 keyboard" }, InputKeyboardFactory.InputKeyboards.Where(x => !x.IsSoftwareKeybaord()).Select(x => x.Name).OrderBy(x => x));
            Assert.Contains(InputMethodFactory.InputMethods, x => x.IsDefault());
            Assert.Contains(InputMethodFactory.InputMethods, x => x.IsSoftwareKeybaord());
        }

        [Fact]
        public void QwertyRomajiAcceptsEverySpellingAndRefusesAWrongKey()
        {
            InputMethod im = Method(ResourceManager.Instance.GetString("InputMethodQwerty"));
            Assert.True(Type(im, "かんじ", Letters("kanji")));
            Assert.True(Type(im, "かんじ", Letters("kannji")));
            Assert.True(Type(im, "かんじ", Letters("kaxnji")));
            Assert.True(Type(im, "かんじ", Letters("kanzi")));
            Assert.True(Type(im, "ほん", Letters("honn")));
            Assert.True(Type(im, "ほん", Letters("hoxn")));
            // Every key matches, but a lone final n leaves ん unfinished, so IsAccept is false.
            Assert.False(Type(im, "ほん", Letters("hon")));
            Assert.True(Type(im, "きって", Letters("kitte")));
            Assert.True(Type(im, "きって", Letters("kixtute")));
            Assert.True(Type(im, "しゃしん", Letters("shashinn")));
            Assert.True(Type(im, "しゃしん", Letters("syasixn")));
            // The o after "kanj" is unmatched, so Type returns false before the word ends.
            Assert.False(Type(im, "かんじ", Letters("kanjo")));
        }

        [Fact]
        public void DvorakTypesAnEnglishWordByItsOwnKeys()
        {
            InputMethod im = Method("Dvorak (English)");
            // h e l l o are on the QWERTY keys J D P P S.
            Assert.True(Type(im, "hello", Letters("jdpps")));
            // The QWERTY letters of hello produce other characters under Dvorak.
            Assert.False(Type(im, "hello", Letters("hello")));
        }

        [Fact]
        public void ARemappedThumbKeyChangesWhatAKeyTypes()
        {
            InputMethod im = Method("NICOLA");
            IKeyCustom keyCustom = im.KeyFilter.CreateKeyCustom();
            // Space then S: space is no thumb key yet, S alone types し.
            Assert.False(Type(im, "あ", new[] { (int)WTKeyCode.SPACE, (int)WTKeyCode.S }, keyCustom));
            Assert.True(Type(im, "し", Letters("s"), keyCustom));
            // Maps the key filter's first name onto SPACE in this key custom only.
            keyCustom.SetMappedKey(im.KeyFilter.GetNames()[0], WTKeyCode.SPACE);
            InputAutomaton current = im.InputFilter.ToAutomaton("あ");
            // The press of space is sent so that space is held; its own codes are not fed to the
            // automaton.
            im.KeyFilter.Convert((int)WTKeyCode.SPACE, true, 0, keyCustom);
            foreach (int code in im.KeyFilter.Convert((int)WTKeyCode.S, true, 0, keyCustom))
            {
                current = current.Input(code, out bool matched);
                Assert.True(matched);
            }
            // Space is released only after the codes of S are fed; the release of S is never sent.
            im.KeyFilter.Convert((int)WTKeyCode.SPACE, false, 0, keyCustom);
            Assert.True(current.IsAccept());
        }

        [Fact]
        public void CpuPlayersCompleteAWord()
        {
            InputMethod im = Method(ResourceManager.Instance.GetString("InputMethodQwerty"));
            InputKeyboardImpl keyboard = InputKeyboardFactory.InputKeyboards.Single(x => x.IsDefault());
            foreach (IAutoPlayer player in new IAutoPlayer[] { new AutoPlayerConstant(), new AutoPlayerSimulation() })
            {
                // Sets the last index of LevelString, the highest level listed.
                player.Level = player.LevelString.Length - 1;
                player.Init();
                player.SetInputMethod(im, im.KeyFilter.CreateKeyCustom(), im.InputFilter.CreateInputCustom(), keyboard);
                player.SetWord("ja-JP", "写真機", "しゃしんき");
                InputAutomaton current = im.InputFilter.ToAutomaton("しゃしんき");
                player.StartInput(current);
                bool done = false;
                // Simulated time moves in 20 ms steps up to 60000, so there are at most 3000
                // polls.
                for (int time = 0; time < 60000 && !done; time += 20)
                {
                    var inputs = new List<(int key, bool correct)>();
                    player.GetInput(current, inputs, time);
                    foreach (var input in inputs)
                    {
                        current = current.Input(input.key, out bool matched);
                        done = input.correct;
                    }
                }
                // Passes only if the last input was flagged correct and the automaton accepts; the
                // player's name labels a failure.
                Assert.True(done && current.IsAccept(), player.Name);
            }
        }

        [Fact]
        public void KeyCostEstimatorGivesARouteForAWord()
        {
            InputMethod im = Method(ResourceManager.Instance.GetString("InputMethodQwerty"));
            KeyCostEstimator estimator = new KeyCostEstimator();
            estimator.Initialize(InputKeyboardFactory.InputKeyboards.Single(x => x.IsDefault()));
            InputAutomaton current = im.InputFilter.ToAutomaton("ねこ");
            estimator.Reset(current);
            // Every step of the planned route must have a positive cost.
            Assert.All(estimator.Route, x => Assert.True(x.cost > 0));
            // The route's keys (ne then ko or co) type the word.
            foreach (var step in estimator.Route)
            {
                // The route's key code is fed straight to the automaton, without passing through
                // KeyFilter.
                current = current.Input(estimator.GetKey(step.point), out bool matched);
                Assert.True(matched);
            }
            Assert.True(current.IsAccept());
        }
    }
}
