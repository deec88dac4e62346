/*
 * Turns analyzed text into lists of word IDs. LoadData resets both dictionaries, then reads train,
 * valid and test in that order. Only the training pass builds the set of most frequent words; the
 * later passes reuse it, so words outside it become <unk>. IDs are handed out in first-seen order
 * across all corpora and mirrored in Word2ID and ID2Word. SaveParameter and LoadParameter write
 * and read the Word2ID pairs, so a vocabulary can be restored without the corpora.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using com.garvilin.Common.IO;

namespace com.garvilin.Common.NN
{
    public class PTBLoader : ILoader
    {
        IAnalyzer _analyzer;
        /// <summary>
        /// Built only when LoadCorpus runs with register set. A later call with register false
        /// needs it to exist already.
        /// </summary>
        HashSet<string> _wordSet;
        public Dictionary<string, int> Word2ID { get; set; }
        public Dictionary<int, string> ID2Word { get; set; }

        public List<float> TrainCorpus { get; set; }
        public List<float> TestCorpus { get; set; }
        public List<float> ValidCorpus { get; set; }

        public async Task LoadData(IAnalyzer analyzer, Stream trainLabel, Stream train, Stream validLabel, Stream valid, Stream testLabel, Stream test, int limit)
        {
            _analyzer = analyzer;
            Word2ID = new Dictionary<string, int >();
            ID2Word = new Dictionary<int, string >();

            if (train != null) TrainCorpus = LoadCorpus(train, limit, true);
            if (valid != null) ValidCorpus = LoadCorpus(valid, limit, false);
            if (test != null) TestCorpus = LoadCorpus(test, limit, false);

            // The work is synchronous; this await only satisfies the async signature.
            await Task.FromResult((object)null);
        }

        private List<float> LoadCorpus(Stream fileStream, int limit, bool register)
        {
            var result = new List<float>();
            var cnt = new Dictionary<string, int>();

            using (StreamReader stream = new StreamReader(fileStream))
            {
                // The analyzer splits the whole text into a word list, which the rest of the
                // method indexes and rewrites in place.
                var text = _analyzer.Analyze(stream.ReadToEnd());

                if (register)
                {
                    // 使用している単語数をlimitに抑える
                    // 登録頻度の低い語句を削りたいので、
                    // 一度集計してからソートして使用文字数を絞り込む
                    foreach (var word in text)
                    {
                        if (!cnt.ContainsKey(word)) cnt[word] = 1;
                        else cnt[word]++;
                    }
                    var sortWord = cnt.ToList();
                    // Sorts by count, highest first. Words with equal counts have no defined
                    // order, so which of them survive the cut is not fixed.
                    sortWord.Sort((x, y) => { return y.Value - x.Value; });

                    // Keeps limit - 1 words, leaving one ID for <unk>, e.g. limit 10000 keeps the
                    // 9999 most frequent words.
                    sortWord = sortWord.GetRange(0, Math.Min(limit - 1, sortWord.Count));

                    _wordSet = new HashSet<string>(sortWord.Select(x => x.Key));
                }

                for (int i = 0; i < text.Count(); i++)
                {
                    if (!_wordSet.Contains(text[i]))
                        text[i] = "<unk>";
                }


                foreach (var word in text)
                {
                    // $B8l8l(Bからid $B$X$N<-=q$r:n@.(B
                    if (!Word2ID.ContainsKey(word))
                    {
                        // A new ID is the current dictionary size, so IDs run 0, 1, 2… with no
                        // gaps. Valid and test continue numbering from where training stopped.
                        var newId = Word2ID.Count();
                        Word2ID[word] = newId;
                        ID2Word[newId] = word;
                    }

                    result.Add(Word2ID[word]);
                }


            }
            return result;
        }

        public void LoadParameter(IAnalyzer analyzer, BinaryReader file)
        {
            _analyzer = analyzer;
            Word2ID = new Dictionary<string, int>();
            ID2Word = new Dictionary<int, string>();
            // Reads a count followed by that many string/int pairs, the same layout SaveParameter
            // writes.
            int count = file.GetInt();
            for (int i = 0; i < count; i++)
            {
                var s = file.GetString();
                var d = file.GetInt();
                Word2ID[s] = d;
                ID2Word[d] = s;
            }

        }

        public void SaveParameter(BinaryWriter file)
        {
            file.PutInt(Word2ID.Count());
            foreach (var item in Word2ID)
            {
                file.PutString(item.Key);
                file.PutInt(item.Value);
            }
        }
    }
}
