/*
 * Generates typing words from a neural language model instead of a fixed list. Learn trains the
 * model on the Corpus file and stores the loader parameters and network weights as one Base64
 * string in Parameter. NextWord restores that state on its first call, when no analyzer exists
 * yet, and then asks the generator for a display/reading pair. The analyzer field doubles as the
 * marker of whether the model is loaded. After Learn, the in-memory model is therefore used
 * without decoding Parameter.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.NN;
using com.garvilin.Common.Resource;
using static com.garvilin.WeatherTyping.model.word.Words;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.model.word {
    /// <summary>
    /// ニューラルネットワーク単語ソース
    /// </summary>
    public class WordSourceNN : WordSource {
        /// <summary>
        /// 学習したパラメーター
        /// </summary>
        public string Parameter { get; set; }
        
        /// <summary>
        /// 学習対象の文書
        /// </summary>
        public File Corpus { get; set; }
        
        /// <summary>
        /// 学習する
        /// </summary>
        public async Task Learn() {
            if (_analyzer == null) {
                // Any language other than ja-JP gets the English analyzer.
                if (Language == "ja-JP") {
                    _analyzer = new JapaneseAnalyzer();
                } else {
                    _analyzer = new EnglishAnalyzer();
                }
            }

            using (Stream train = await Corpus.GetInputStream()) {
                await _loader.LoadData(_analyzer, null, train, null, null, null, null, 20000);
            }
            // Training is set up after the corpus is loaded, because the trainer is initialised
            // from the loader.
            await _trainer.Init(_network, _loader, true);
            _trainer.Learn();

            using (MemoryStream stream = new MemoryStream())
            using (CryptoStream cryptStream = new CryptoStream(stream, new ToBase64Transform(), System.Security.Cryptography.CryptoStreamMode.Write))
            using (BinaryWriter writer = new BinaryWriter(cryptStream)) {
                // Loader parameters are written before the network, and NextWord reads them back
                // in the same order.
                _loader.SaveParameter(writer);
                _network.Save(writer);
                // Closing the writer and the crypto stream flushes the final Base64 block;
                // MemoryStream.ToArray still works after Close.
                writer.Close();
                cryptStream.Close();
                stream.Close();

                // Base64 output is pure ASCII, so this decoding loses nothing.
                Parameter = Encoding.ASCII.GetString(stream.ToArray());
            }
        }
        
        /// <summary>
        /// 単語リスト解放
        /// </summary>
        public override void Clear() {
        }
        
        /// <summary>
        /// ファイル出力用データ取得
        /// </summary>
        /// <returns></returns>
        public override byte[] GetBinary() {
            StringBuilder buffer = new StringBuilder();

            // Name, author and Parameter are joined by spaces, with no space after Parameter.
            buffer.Append(Name + " ");
            buffer.Append(Author + " ");
            buffer.Append(Parameter);

            return Encoding.UTF8.GetBytes(buffer.ToString());
        }

        /// <summary>
        /// ランダムで単語取得
        /// </summary>
        /// <returns>単語</returns>
        public async override Task<Word> NextWord() {
            TaskCompletionSource<Word> tcs = new TaskCompletionSource<Word>();
            // The model work runs on a thread-pool thread, and the completion source carries its
            // result back.
            await Task.Run(async ()=> {
                if (_analyzer == null) {
                    if (Language == "ja-JP") {
                        _analyzer = new JapaneseAnalyzer();
                    } else {
                        _analyzer = new EnglishAnalyzer();
                    }
                    // Decodes Parameter from Base64 while reading, mirroring the write side of
                    // Learn.
                    using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(Parameter)))
                    using (CryptoStream cs = new CryptoStream(ms, new FromBase64Transform(), System.Security.Cryptography.CryptoStreamMode.Read))
                    using (BinaryReader bs = new BinaryReader(cs)) {
                        _loader.LoadParameter(_analyzer, bs);
                        // The trainer is set up between loading the loader parameters and the
                        // network weights, keeping the saved order.
                        await _trainer.Init(_network, _loader, false);
                        _network.Load(bs);
                    }
                }

                List<string> prefix = new List<string>();
                string line = "";
                // Generation is seeded with the <unk> token and returns the display text and its
                // reading together.
                prefix.Add("<unk>");

                (string kanji, string hira) = _generator.Generate(_analyzer, _network, _loader, prefix, "<eos>", "<eos>", 20, line, 1.2f);

                // Language is copied from the source so the word matches the analyzer choice.
                tcs.SetResult(new Word() { Kanji = kanji, Hira = hira, Language = Language });
            });
            return await tcs.Task;
        }

        #region 内部プロパティ
        /// <summary>
        /// アナライザー
        /// </summary>
        private IAnalyzer _analyzer;

        /// <summary>
        /// トレーナー
        /// </summary>
        private ITrainer _trainer = new RNNLMTrainer1();

        /// <summary>
        /// ジェネレーター
        /// </summary>
        private IGenerator _generator = new LSTMGenerator();

        /// <summary>
        /// ローダー
        /// </summary>
        private ILoader _loader = new PTBLoader();

        /// <summary>
        /// ネットワーク
        /// </summary>
        private INeuralNetwork _network  = new RNNLM1();
        #endregion
    }
}
