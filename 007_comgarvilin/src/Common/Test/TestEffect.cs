using Xamarin.Forms;

namespace com.garvilin.Common.Test
{
    /// <summary>
    /// テスト用バインディング属性
    /// </summary>
    public static class TestEffect
    {
        /// <summary>
        /// バインド
        /// </summary>
        public static readonly BindableProperty NameProperty = BindableProperty.CreateAttached("Name", typeof(string), typeof(TestEffect), "",
            propertyChanged: OnNameChanged);

        /// <summary>
        /// 名前を得る
        /// </summary>
        /// <param name="view">ビュー</param>
        /// <returns>属性</returns>
        public static string GetName(BindableObject view)
        {
            return (string)view.GetValue(NameProperty);
        }

        /// <summary>
        /// 名前をセットする
        /// </summary>
        /// <param name="view">ビュー</param>
        /// <param name="value">属性</param>
        public static void SetName(BindableObject view, string value)
        {
            view.SetValue(NameProperty, value);
        }

        /// <summary>
        /// 名前が変更された
        /// </summary>
        /// <param name="bindable">オブジェクト</param>
        /// <param name="oldValue">古い値</param>
        /// <param name="newValue">新しい値</param>
        static void OnNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only a View carries Effects; other bindable objects are ignored.
            if (!(bindable is View view))
            {
                return;
            }

            var name = (string)newValue;
            // Every change adds one more UITestEffect and none is removed, so changing the name
            // twice leaves two on the view.
            view.Effects.Add(new UITestEffect());
        }
    }

    /// <summary>
    /// ルーティングエフェクト
    /// </summary>
    internal class UITestEffect : RoutingEffect
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UITestEffect() : base("com.garvilin.TestEffect")
        {
        }
    }
}
