/*
 * Loads paired text samples, such as a question and its answer, and encodes them character by
 * character into ID tensors. Each line is split at '_' into an input and a target that keeps '_'
 * as its first character. The character vocabulary grows over the training pairs and then the test
 * pairs in first-seen order. TrainX/TrainT and TestX/TestT are then filled row by row, with inputs
 * optionally reversed. SaveParameter and LoadParameter persist the character map as one-character
 * strings with their IDs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using com.garvilin.Common.IO;

namespace com.garvilin.Common.NN
{
    public class TextSequenceLoader : ILoader
    {
        List<Tuple<string, string>> TrainData;
        List<Tuple<string, string>> TestData;

        public Tensor TrainX, TrainT, TestX, TestT;
        public Dictionary<char, int> Char2ID { get; set; }
        public Dictionary<int, char> ID2Char { get; set; }
        public bool Reverse { get; set; } = true;

        public virtual async Task LoadData(IAnalyzer analyzer, Stream trainLabel, Stream train, Stream validLabel, Stream valid, Stream testLabel, Stream test, int limit)
        {
            Char2ID = new Dictionary<char, int>();
            ID2Char = new Dictionary<int, char>();

            TrainData = LoadData(train, limit);
            TestData = LoadData(test, limit);

            // The vocabulary must hold every character of both sets before encoding, since the
            // Char2ID lookups below throw on an unknown character.
            foreach (var x in TrainData)
            {
                UpdateVocab(x.Item1);
                UpdateVocab(x.Item2);
            }
            foreach (var x in TestData)
            {
                UpdateVocab(x.Item1);
                UpdateVocab(x.Item2);
            }

            // Widths come from the first sample only, so every line needs the same input length
            // and the same target length. Each set must hold at least one pair.
            TrainX = new Tensor(new[] { TrainData.Count, TrainData[0].Item1.Length });
            TrainT = new Tensor(new[] { TrainData.Count, TrainData[0].Item2.Length });
            TestX = new Tensor(new[] { TestData.Count, TestData[0].Item1.Length });
            TestT = new Tensor(new[] { TestData.Count, TestData[0].Item2.Length });

            var (trainXraw, _, _) = TrainX.GetRaw();
            var (trainTraw, _, _) = TrainT.GetRaw();
            for (int n = 0; n < TrainData.Count; n++)
            {
                for (int i =0; i < TrainData[n].Item1.Length; i++)
                {
                    // With Reverse, character i goes to position length - i - 1, e.g. "12+3" is
                    // stored as the IDs of "3+21". Targets are never reversed.
                    if (Reverse)
                        trainXraw[n * TrainData[n].Item1.Length + (TrainData[n].Item1.Length - i - 1)] = Char2ID[TrainData[n].Item1[i]];
                    else
                        trainXraw[n * TrainData[n].Item1.Length + i] = Char2ID[TrainData[n].Item1[i]];
                }
                for (int i = 0; i < TrainData[n].Item2.Length; i++)
                {
                    trainTraw[n * TrainData[n].Item2.Length + i] = Char2ID[TrainData[n].Item2[i]];
                }
            }
            var (testXraw, _, _) = TestX.GetRaw();
            var (testTraw, _, _) = TestT.GetRaw();
            for (int n = 0; n < TestData.Count; n++)
            {
                for (int i = 0; i < TestData[n].Item1.Length; i++)
                {
                    if (Reverse)
                        testXraw[n * TestData[n].Item1.Length + (TestData[n].Item1.Length - i - 1)] = Char2ID[TestData[n].Item1[i]];
                    else
                        testXraw[n * TestData[n].Item1.Length + i] = Char2ID[TestData[n].Item1[i]];
                }
                for (int i = 0; i < TestData[n].Item2.Length; i++)
                {
                    testTraw[n * TestData[n].Item2.Length + i] = Char2ID[TestData[n].Item2[i]];
                }
            }
            await Task.FromResult((object)null);
        }


        protected void UpdateVocab(string txt)
        {
            foreach (char chr in txt)
            {
                if (!Char2ID.ContainsKey(chr))
                {
                    // The next ID is the current count, so IDs run 0, 1, 2… without gaps and both
                    // maps stay in step.
                    var t = Char2ID.Count;
                    Char2ID[chr] = t;
                    ID2Char[t] = chr;
                }
            }
        }

        protected virtual List<Tuple<string, string>> LoadData(Stream s, int limit)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();
            using (StreamReader sr = new StreamReader(s))
            {
                while (!sr.EndOfStream)
                {
                    // Each line must contain '_'; only the parts before the first '_' and between
                    // the first and second are used. E.g. "16+75_91" gives ("16+75", "_91").
                    var text = sr.ReadLine().Split('_');
                    result.Add(new Tuple<string, string>(text[0], "_" + text[1]));
                }
            }
            return result;

        }

        public void LoadParameter(IAnalyzer analyzer, BinaryReader file)
        {
            Char2ID = new Dictionary<char, int>();
            ID2Char = new Dictionary<int, char>();
            int count = file.GetInt();
            for (int i = 0; i < count; i++)
            {
                // Each key was saved as a one-character string, so its first character restores
                // the char.
                var s = file.GetString()[0];
                var d = file.GetInt();
                Char2ID[s] = d;
                ID2Char[d] = s;
            }
        }

        public void SaveParameter(BinaryWriter file)
        {
            file.PutInt(Char2ID.Count());
            foreach (var item in Char2ID)
            {
                file.PutString(item.Key.ToString());
                file.PutInt(item.Value);
            }
        }
    }


}
