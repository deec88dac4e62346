using com.garvilin.Common.Util;
using System;
using System.Collections.Generic;
namespace com.garvilin.WeatherTyping.input
{
    // シングルトン
    public class InputMethodManager
    {
        private static InputMethodManager instance;

        /// <summary>
        /// このマネージャのインスタンスを返す
        /// 初期化されていなければ初期化してから返す
        /// </summary>
        public static InputMethodManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new InputMethodManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// このマネージャが持つ入力メソッドファクトリを返す
        /// 生のリストが返されるので変更注意
        /// </summary>
        /// <returns>ファクトリのリスト</returns>
        public List<InputMethodFactory> getFactory()
        {
            // Callers get the live list, so adding to it registers a factory that findFactory will
            // then search.
            return factory;
        }

        /// <summary>
        /// 指定の入力メソッド名のファクトリを返す
        /// アセンブラ名_入力メソッド名
        /// o 候補	nameA_methodB
        /// x 候補	nameA - methodB	nameA -methodB nameA- methodB	nameA-methodB_
        /// x 候補	nameA	methodB	nameAmethodB	namemethodB_	A_B	a_b	_
        /// </summary>
        /// <param name="s">入力メソッド名</param>
        /// <returns>見つからなければnull</returns>
        public InputMethodFactory findFactory(string s)
        {
            foreach (InputMethodFactory item in factory)
            {
                // The match is on the combined author and name string, ignoring case. The first
                // matching factory wins, so a later duplicate is never returned.
                if (InputMethod.GetString(item.GetInputMethod().Author, item.GetInputMethod().Name).Equals(s, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }
            // Null also when the list is empty.
            return null;
        }


        private List<InputMethodFactory> factory = new List<InputMethodFactory>();

    }
}
