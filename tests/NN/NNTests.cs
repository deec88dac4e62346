/*
 * Checks the neural-network code of com.garvilin.Common.NN: tensor maths and views, training that
 * lowers loss, the Japanese reading-pair analyzer, and word generation by an RNNLM1. The
 * language-model tests share one path. Learn trains a PTBLoader and an RNNLM1 and returns their
 * parameters as Base64. Xml wraps that text in a word file, Read checks the file's header and
 * parses it, and Load rebuilds the loader and network from the NN element. Generate reseeds the
 * shared random generator before producing five words, so equal weights give equal words.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using com.garvilin.Common.NN;
using Xunit;

namespace Tests.NN
{
    public class NNTests
    {
        static NNTests()
        {
            TestSetup.Init();
        }

        static Tensor T(float[] values, params int[] shape)
        {
            var t = new Tensor(shape);
            t.Fill(values);
            return t;
        }

        static float[] Values(Tensor t)
        {
            // The asserts below read views through this, so the clone must give a view's elements
            // in row order; a transposed view comes out as 1, 4, 2, 5, 3, 6.
            return t.Clone().GetRaw().value;
        }

        [Fact]
        public void TensorArithmeticAndViews()
        {
            var a = T(new float[] { 1, 2, 3, 4, 5, 6 }, 2, 3);
            var b = T(new float[] { 7, 8, 9, 10, 11, 12 }, 3, 2);
            // The matrix product of 2x3 by 3x2: row 0 is 1*7+2*9+3*11 = 58 and 1*8+2*10+3*12 = 64.
            Assert.Equal(new float[] { 58, 64, 139, 154 }, Values(a * b));
            Assert.Equal(new[] { 3, 2 }, a.Transpose(1, 0).Shape);
            Assert.Equal(new float[] { 1, 4, 2, 5, 3, 6 }, Values(a.Transpose(1, 0)));
            // The element-wise square is [[1, 4, 9], [16, 25, 36]], and Sub((0, 0)) keeps row 0
            // without its axis, so 2x-1 gives 1, 7, 17.
            Assert.Equal(new float[] { 1, 7, 17 }, Values(2f * Tensor.HadamardProduct(a, a).Sub((0, 0)) - 1f));

            // (1, 1) takes column 1 and drops the axis; writing into the view writes into a.
            var column = a.Sub((-1, -1), (1, 1));
            Assert.Equal(new[] { 2 }, column.Shape);
            T(new float[] { 20, 50 }, 2).CopyTo(column);
            Assert.Equal(new float[] { 1, 20, 3, 4, 50, 6 }, Values(a));
            // (1, -1) runs from column 1 to the end, so the block is the 2x2 of columns 1 and 2,
            // sharing a's storage.
            var block = a.Sub((-1, -1), (1, -1));
            Assert.Equal(new float[] { 20, 3, 50, 6 }, Values(block));
            // The layers index a view as offset + i * (inner + stride[0]) + j * stride[1].
            var (raw, offset, stride) = block.GetRaw();
            // Element (1, 0) of the block is 50, reached one row step past the offset; inner is
            // the block's row width of 2.
            Assert.Equal(50f, raw[offset + 1 * (2 + stride[0]) + 0 * stride[1]]);

            // Column sums 1+4, 20+50 and 3+6; the row sums below are 1+20+3 and 4+50+6.
            Assert.Equal(new float[] { 5, 70, 9 }, Values(a.SumColumn()));
            Assert.Equal(new float[] { 24, 60 }, Values(a.SumRow()));
            Assert.Equal(84f, a.Sum());
            // 25 and not 5: L2Norm here is the sum of squares, with no root taken.
            Assert.Equal(25f, T(new float[] { 3, 4 }, 2).L2Norm());
            // Max gives the flat index and the value; 50 sits at index 4 of the 2x3.
            Assert.Equal((4, 50f), a.Max());
            Assert.Equal(new float[] { 1, 1 }, Values(a.MaxRow().indices));
            Assert.Equal(new float[] { 20, 50 }, Values(a.MaxRow().value));

            var stream = new MemoryStream();
            block.Write(new BinaryWriter(stream));
            stream.Position = 0;
            // The tensor starts with one element, so Load must take the block's shape as well as
            // its values for Equal to hold.
            var read = new Tensor(1);
            read.Load(new BinaryReader(stream));
            Assert.Equal(block, read);
        }

        /// <summary>
        /// Runs 100 optimizer steps. The loss is read after each Gradient call, which sets it, so
        /// first is the loss before any update.
        /// </summary>
        static (float first, float last) Fit(Func<(Tensor[][], Tensor[][])> gradient, Func<float> loss, INeuralNetwork network, IOptimizer optimizer)
        {
            float first = 0;
            for (int i = 0; i < 100; i++)
            {
                var (w, b) = gradient();
                if (i == 0) first = loss();
                optimizer.Update(network, w, b);
            }
            // One more Gradient pass, so the loss returned reflects the last update.
            gradient();
            return (first, loss());
        }

        [Fact]
        public void SimpleNNAndRNNLM1LowerTheirLoss()
        {
            // Fixed seed so initial weights, and so the loss thresholds, repeat from run to run.
            Seed();
            var nn = new SimpleNN();
            nn.SimpleInit(new[] { 2, 8, 2 }, 4, 0.5f);
            var x = T(new float[] { 0, 0, 0, 1, 1, 0, 1, 1 }, 4, 2);
            // One-hot XOR: 00 and 11 are class 0, 01 and 10 are class 1.
            var t = T(new float[] { 1, 0, 0, 1, 0, 1, 1, 0 }, 4, 2);
            var (first, last) = Fit(() => nn.Gradient(x, t), () => nn.LastLoss, nn, new OptimizerAdam(0.05f));
            Assert.True(last < first / 10, $"{first} -> {last}");
            Assert.Equal(1f, nn.Accuracy(x, t));

            var lm = new RNNLM1();
            lm.Init(5, 4, 4, true);
            var ids = T(new float[] { 0, 1, 2, 3, 4, 0, 1, 2, 3 }, 9);
            // Sub ranges are inclusive: (0, 7) takes the 8 ids 0..7, and (1, 8) the next 8, so
            // each target is the id after its input.
            var xs = ids.Sub((0, 7)).Reshape(1, 8);
            var ts = ids.Sub((1, 8)).Reshape(1, 8);
            (first, last) = Fit(() => { lm.Reset(); return lm.Gradient(xs, ts); }, () => lm.LastLoss, lm, new OptimizerSDG(1f));
            Assert.True(last < first / 2, $"{first} -> {last}");
        }

        [Fact]
        public void JapaneseAnalyzerReadsReadingPairsLineByLine()
        {
            var analyzer = new JapaneseAnalyzer();
            // Tokens split on runs of spaces, each line with text ends in <eos>, the blank line
            // adds none, and the \r is dropped.
            Assert.Equal(new[] { "今日/きょう", "は", "<eos>", "晴れ/はれ", "<eos>" }, analyzer.Analyze("今日/きょう  は\r\n\n晴れ/はれ\n"));
            Assert.Equal("今日", analyzer.First("今日/きょう"));
            Assert.Equal("きょう", analyzer.Second("今日/きょう"));
            // A token with no slash gives itself for both parts.
            Assert.Equal("は", analyzer.First("は"));
            Assert.Equal("は", analyzer.Second("は"));
        }

        [Fact]
        public async Task RNNLM1LearnedAndReadBackGeneratesTheSameWords()
        {
            // Repeat 2 and size 8 keep training short; the test checks only that the saved model
            // reads back unchanged.
            var (loader, network, parameter) = await Learn(File.ReadAllText(Corpus()), 2, 8);
            var file = new MemoryStream();
            Xml(parameter).Save(file);
            file.Position = 0;
            var (loader2, network2) = await Load(Read(file));
            var words = Generate(loader, network);
            // Generate reseeds, so equal weights must yield the same five words.
            Assert.Equal(words, Generate(loader2, network2));
            Assert.All(words, w => Assert.NotEmpty(w.Item1));
        }

        [Fact]
        public async Task ShippedModelGeneratesJapaneseWords()
        {
            XElement root;
            using (var s = typeof(com.garvilin.CommonWT.CommonWT).Assembly.GetManifestResourceStream("com.garvilin.CommonWT.resource.word.nn_wordnetjp.xml"))
                root = Read(s);
            Assert.Equal("2", (string)root.Attribute("Version"));
            Assert.Equal("ja-JP", (string)root.Element("Language"));
            Assert.NotEqual("Garvilin System", (string)root.Element("Author"));
            var (loader, network) = await Load(root);
            foreach (var (kanji, hira) in Generate(loader, network))
            {
                Assert.NotEmpty(kanji);
                // Each reading must be hiragana or the long-vowel mark only.
                Assert.Matches("^[ぁ-ゖー]+$", hira);
            }
        }

        internal static string Corpus([CallerFilePath] string source = null)
        {
            // CallerFilePath fills in this source file's compile-time path, so the corpus is read
            // beside the source, not the build output.
            return Path.Combine(Path.GetDirectoryName(source), "corpus_ja.txt");
        }

        static void Seed()
        {
            // The flag is set before the new generator is made; Learn and Generate call this so
            // their runs repeat.
            RandomGenerator.FixSeed = true;
            MathUtil.Random = new RandomGenerator();
        }

        /// <summary>
        /// What WordSourceNN.Learn does, on corpus given repeat times (RNNLMTrainer1 learns from
        /// batches of 20 x 35 words), with an RNNLM1 of word vectors and hidden state of size:
        /// RNNLMTrainer1.Init builds the network at its own size, 100, so it is built again before
        /// Learn, which does not depend on the size. corpus_ja.txt, repeat 40 and size 16 made
        /// 005/src/resource/word/nn_wordnetjp.xml, with Xml.
        /// </summary>
        internal static async Task<(PTBLoader, RNNLM1, string)> Learn(string corpus, int repeat, int size)
        {
            Seed();
            var loader = new PTBLoader();
            var network = new RNNLM1();
            var trainer = new RNNLMTrainer1();
            // The corpus is concatenated repeat times into one UTF-8 stream for LoadData.
            using (var train = new MemoryStream(Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat(corpus, repeat)))))
                await loader.LoadData(new JapaneseAnalyzer(), null, train, null, null, null, null, 20000);
            await trainer.Init(network, loader, true);
            network.Init(loader.ID2Word.Count, size, size, true);
            trainer.Learn();

            using (var stream = new MemoryStream())
            {
                // The writer and CryptoStream are disposed before ToArray, which flushes the last
                // Base64 block; ToArray still works on the MemoryStream after it is closed.
                using (var crypt = new CryptoStream(stream, new ToBase64Transform(), CryptoStreamMode.Write))
                using (var writer = new BinaryWriter(crypt))
                {
                    // Loader parameters come first, then the network; Load reads them back in this
                    // order.
                    loader.SaveParameter(writer);
                    network.Save(writer);
                }
                return (loader, network, Encoding.ASCII.GetString(stream.ToArray()));
            }
        }

        /// <summary>
        /// The word file as WordSource.ReadWordSourceInfo and WordSourceNNReader read it; an author
        /// with no known key needs no signature.
        /// </summary>
        internal static XDocument Xml(string parameter)
        {
            // Version 2 is the value the shipped model is also checked for; Read expects the saved
            // stream to begin with a UTF-8 BOM.
            return new XDocument(new XDeclaration("1.0", "UTF-8", "yes"),
                new XElement("Words", new XAttribute("Version", 2),
                    new XElement("Name", "NN Japanese phrases"),
                    new XElement("Author", "WeatherTyping Project"),
                    new XElement("Language", "ja-JP"),
                    new XElement("Memo", "Phrases made up by a small language model trained on everyday phrases."),
                    new XElement("Signature", ""),
                    new XElement("NN", parameter)));
        }

        /// <summary>
        /// WordSourceFactory takes a file for XML only when it starts with a UTF-8 BOM and '&lt;'.
        /// </summary>
        static XElement Read(Stream file)
        {
            var header = new byte[4];
            // ReadExactly throws on a file shorter than four bytes.
            file.ReadExactly(header, 0, 4);
            Assert.Equal(new byte[] { 0xef, 0xbb, 0xbf, 0x3c }, header);
            // Rewound so XElement.Load parses from the start, BOM included.
            file.Position = 0;
            return XElement.Load(file);
        }

        /// <summary>
        /// What WordSourceNN.NextWord does with the NN element, but decoding the Base64 at once:
        /// on .NET Core a CryptoStream gives short reads, which StreamHelper.GetInt does not take.
        /// </summary>
        static async Task<(PTBLoader, RNNLM1)> Load(XElement root)
        {
            var loader = new PTBLoader();
            var network = new RNNLM1();
            using (var reader = new BinaryReader(new MemoryStream(Convert.FromBase64String((string)root.Element("NN")))))
            {
                // The reader is consumed in Learn's order: loader parameters, then trainer Init
                // with false, then the network weights.
                loader.LoadParameter(new JapaneseAnalyzer(), reader);
                await new RNNLMTrainer1().Init(network, loader, false);
                network.Load(reader);
            }
            return (loader, network);
        }

        static List<(string, string)> Generate(PTBLoader loader, RNNLM1 network)
        {
            Seed();
            // Five independent generations, each with a fresh LSTMGenerator and analyzer, and a
            // limit of 20.
            return Enumerable.Range(0, 5).Select(i => new LSTMGenerator().Generate(new JapaneseAnalyzer(), network, loader, new List<string> { "<unk>" }, "<eos>", "<eos>", 20, "", 1.2f)).ToList();
        }
    }
}
