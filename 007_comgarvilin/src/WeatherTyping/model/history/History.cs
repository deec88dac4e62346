/*
 * Keeps the list of play results and computes each score's total point. `CalcTotalPoint`
 * multiplies speed by accuracy, scales down runs with completion under 30, applies an input-method
 * language weight and divides by `SPEED_ADJUST`. `Calc` applies it to every player score of a
 * `HistoryItem`. `Insert`, `Remove`, `Clear` and `Calc` change `Results` through
 * `UIDispatcher.UIDispatch`, while `UpdateCache` marks each result's replay and upload
 * availability from the replay folder and known author keys.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.history;
using com.garvilin.WeatherTyping.model.input;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace com.garvilin.WeatherTyping.model.history
{
    /// <summary>
    /// 記録　クラス
    /// </summary>
    public class History
    {
        /// <summary>
        /// Final divisor of `CalcTotalPoint`, applied after the language weight.
        /// </summary>
        public static readonly int SPEED_ADJUST = 100;

        public History()
        {
            // `Results` starts empty; `Insert` either appends or places an item by
            // `LocalScore.TotalPoint` in descending order.
            Results = new System.Collections.ObjectModel.ObservableCollection<HistoryItem>();
        }

        public System.Collections.ObjectModel.ObservableCollection<HistoryItem> Results { get; set; }

        /// <summary>
        /// クリア
        /// </summary>
        public void Clear()
        {
            UIDispatcher.UIDispatch(() =>
            {
                Results.Clear();
            });
        }

        /// <summary>
        /// トータルポイント算出
        /// </summary>
        /// <param name="speed"></param>
        /// <param name="accuracy"></param>
        /// <returns></returns>
        public static int CalcTotalPoint(
            int speed,
            int accuracy,
            int complete,
            string inputMethodAuthor,
            string inputMethodName,
            int inputMethodVersion,
            Dictionary<string, double?> inputMethodWeight,
            List<string> languages)
        {
            //トータルポイント計算の呪文
            int totalPoint = 0;
            // The base score is the plain product; for example, speed 300 and accuracy 95 give
            // 28500.
            totalPoint = speed * accuracy;

            // Completion below 30 scales the base by complete/30, multiplying first so the integer
            // division keeps precision: 28500 with complete 15 becomes 427500 / 30 = 14250. At 30
            // or more the base is left as is.
            if (complete < 30)      //完走割合を加味
            {
                totalPoint *= complete;
                totalPoint /= 30;
            }

            // Weight stays 0 unless a branch below sets it, and a weight of 0 makes the total 0.
            double weight = 0;

            //言語重さ係数対応
            if (VersionWeatherTyping.InstanceApp.EnableWordLanguage() == false)
            {
                //クイズ
                var quiz = InputMethodFactory.InputMethods.Where(x =>
                    x.Author == inputMethodAuthor &&
                    x.Name == inputMethodName &&
                    x.Version == inputMethodVersion);

                // Without word languages, the weight comes only from the single input method
                // matching author, name and version; no match or several matches yield 0.
                if (quiz.Count() != 1)
                {
                    return 0;
                }

                // Only the ja-JP entry counts here; a missing key or a null value yields 0.
                if (quiz.First().Weight.ContainsKey("ja-JP"))
                {
                    if (quiz.First().Weight["ja-JP"].HasValue)
                    {
                        weight = quiz.First().Weight["ja-JP"].Value;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // A null weight table is looked up from the installed input methods by author,
                // name and version, again requiring exactly one match.
                if (inputMethodWeight == null)
                {
                    //対応前
                    var quiz = InputMethodFactory.InputMethods.Where(x =>
                        x.Author == inputMethodAuthor &&
                        x.Name == inputMethodName &&
                        x.Version == inputMethodVersion);

                    if (quiz.Count() != 1)
                    {
                        return 0;
                    }

                    inputMethodWeight = quiz.First().Weight;
                }

                // Averages the weight over the score's languages: a language with a non-null entry
                // adds its value, and any other adds 1. For example, ja-JP at 1.2 plus an unlisted
                // language gives (1.2 + 1) / 2 = 1.1.
                foreach (var language in languages)
                {
                    //スコア言語に設定されているIMWeightかつvalueがあり
                    if (inputMethodWeight.ContainsKey(language) == true &&
                        inputMethodWeight[language] != null)
                    {
                        weight += inputMethodWeight[language].Value;    //複数部屋対応
                    }
                    else //なければ1
                    {
                        weight++; //複数部屋対応
                    }
                }

                // An empty language list skips the division and leaves weight at 0, so the total
                // becomes 0.
                if (languages.Count > 0)
                {
                    weight /= languages.Count();
                }
                
            }

            // The cast truncates toward zero: 14250 * 1.1 gives 15675, and the division by
            // `SPEED_ADJUST` then gives 156.
            totalPoint = (int)(totalPoint * weight);

            totalPoint /= SPEED_ADJUST;

            return totalPoint;
        }

        /// <summary>
        /// 算出
        /// </summary>
        /// <param name="history"></param>
        /// <param name="check"></param>
        public void Calc(HistoryItem history, bool check)
        {
            // Recomputes every player score inside one dispatched action. Only afterwards does it
            // optionally refresh `Check`, so `getCheckAll` runs after every `TotalPoint` is
            // updated.
            UIDispatcher.UIDispatch(() =>
            {
                foreach (HistoryItem.PlayerScore item in history.PlayerScores)
                {
                    item.TotalPoint = CalcTotalPoint(
                        item.Speed,
                        item.Accuracy,
                        item.Complete,
                        item.InputMethodAuthor,
                        item.InputMethodName,
                        item.InputMethodVersion,
                        item.InputMethodWeight,
                        item.Languages);
                }

                if (check)
                {
                    history.Check = history.getCheckAll();
                }
            });
        }

        /// <summary>
        /// 項目追加チェック
        /// </summary>
        /// <param name="history"></param>
        /// <param name="sort"></param>
        public bool InsertCheck(HistoryItem history, bool sort)
        {
            //端末毎の重複は発生し得る
            int count = Results.Where(x => x.Compare(history)).Count();
            // Returns false when any stored result `Compare`s equal to the candidate, and true
            // otherwise; this method only reads `Results` and inserts nothing.
            if (count > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 項目追加
        /// </summary>
        /// <param name="history"></param>
        /// <param name="sort"></param>
        public void Insert(HistoryItem history, bool sort)
        {
            UIDispatcher.UIDispatch(() =>
            {
                if (sort)
                {
                    int i = 0;
                    // The scan passes every entry whose `LocalScore.TotalPoint` is greater than or
                    // equal to the new one, so a descending list stays descending and ties go
                    // after existing entries. For example, totals 500, 300, 300 with a new 300
                    // insert at index 3.
                    for (; (i < Results.Count()) && (Results[i].LocalScore.TotalPoint >= history.LocalScore.TotalPoint); i++) { }

                    Results.Insert(i, history);
                }
                else
                {
                    // Appending does not keep order; a later sorted `Insert` only scans the
                    // leading run of entries at or above its own total.
                    Results.Add(history);
                }
            });
        }

        /// <summary>
        /// 項目削除
        /// </summary>
        /// <param name="history"></param>
        public void Remove(HistoryItem history)
        {
            //見つからない場合の考慮
            if (Results.Contains(history))
            {
                // Membership is tested on the calling thread and only the removal itself is
                // dispatched; a history not in `Results` is ignored.
                UIDispatcher.UIDispatch(() =>
                {
                    Results.Remove(history);
                });

            }
        }

        /// <summary>
        /// ランキングに反映されるかみる
        /// </summary>
        /// <param name="author"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool IsEntryNetworkRanking(string author, string name)
        {
            if (string.IsNullOrEmpty(name) == true)    //問題名がないはだめ
            {
                // Eligible only with a non-empty name and an author for which `KnownSignature`
                // returns a public key.
                return false;
            }

            if (KnownSignature.GetPublicKey(author) == null) //作者署名が鍵がない場合はパス。作者がない場合も駄目
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// キャッシュ更新
        /// </summary>
        /// <returns></returns>
        public async Task UpdateCache()
        {
            // Opens the replay folder under the write folder, with folder name and file extension
            // both taken from resources, and keeps only bare file names for matching against
            // `item.Replay`.
            var folder = await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderReplay", null), false);
            List<string> files = (await folder.GetFiles("*." + ResourceManager.Instance.GetString("ReplayExt", null))).Select((x) => Path.GetFileName(x.PathName)).ToList();

            //Replyファイル有無
            foreach (var item in this.Results)
            {
                // Replay is enabled only when a file with exactly that name exists, using ordinal
                // string equality.
                if (files.Exists((x) => x == item.Replay) == true)
                {
                    item.IsEnableReplay = true;
                }
                else
                {
                    item.IsEnableReplay = false;
                }

                //ネットワークランキング反映有無
                if (IsEntryNetworkRanking(item.WordAuthor, item.WordName) == true &&
                    IsEntryNetworkRanking(item.LocalScore.InputMethodAuthor, item.LocalScore.InputMethodName) == true)
                {
                    // Upload needs both the word and the local input method to pass
                    // `IsEntryNetworkRanking`.
                    item.IsEnableUpload = true;
                }
                else
                {
                    item.IsEnableUpload = false;
                }

            }
        }

    }
}
