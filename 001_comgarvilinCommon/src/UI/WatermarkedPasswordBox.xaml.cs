/*
 * Code-behind for a resource dictionary that shows a watermark text in an empty PasswordBox. It
 * defines two attached properties: Watermark holds the text and ShowWatermark holds a Visibility
 * value. Update sets ShowWatermark to Visible when the password is empty and to Collapsed
 * otherwise. Update runs when Watermark changes, when the templated box loads and on every
 * PasswordChanged. OnLoaded subscribes to that event and OnUnloaded removes the handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.Common.UI {
    /// <summary>
    /// WatermarkedPasswordBox の相互作用ロジック
    /// </summary>
    public partial class WatermarkedPasswordBox : ResourceDictionary {
		/// <summary>
		/// Watermark の透過設定
		/// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(WatermarkedPasswordBox),
            new UIPropertyMetadata("", new PropertyChangedCallback(OnWatermarkChanged)));
		/// <summary>
		/// ShowWatermark の透過設定
		/// </summary>
		public static readonly DependencyProperty ShowWatermarkProperty =
            DependencyProperty.RegisterAttached("ShowWatermark", typeof(Visibility), typeof(WatermarkedPasswordBox),
            new UIPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// コードビハインド内でUIコンポーネント定義を可能にする
        /// </summary>
        public WatermarkedPasswordBox() {
            // InitializeComponent loads the dictionary's XAML part.
            InitializeComponent();
        }

		/// <summary>
		/// Watermark プロパティ取得メソッド
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
        public static string GetWatermark(DependencyObject obj) {
            return (string)obj.GetValue(WatermarkProperty);
        }

		/// <summary>
		/// Watermark プロパティ設定メソッド
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="value"></param>
        public static void SetWatermark(DependencyObject obj, string value) {
            obj.SetValue(WatermarkProperty, value);
        }
        
		/// <summary>
		/// ShowWatermark プロパティ取得メソッド
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
        public static Visibility GetShowWatermark(DependencyObject obj) {
            return (Visibility)obj.GetValue(ShowWatermarkProperty);
        }

        /// <summary>
        /// ShowWatermarkプロパティ設定メソッド
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetShowWatermark(DependencyObject obj, Visibility value) {
            obj.SetValue(ShowWatermarkProperty, value);
        }

		/// <summary>
		/// Watermarkの隠蔽情報を更新
		/// </summary>
		/// <param name="passwordBox"></param>
        private static void Update(PasswordBox passwordBox) {
            // The watermark is Visible only for an empty password; any typed character collapses
            // it.
            if (passwordBox.Password == string.Empty) {
                passwordBox.SetValue(ShowWatermarkProperty, Visibility.Visible);
            }
            else {
                passwordBox.SetValue(ShowWatermarkProperty, Visibility.Collapsed);
            }
        }

        /// <summary>
        /// ShowWatermarkの初期値を強制的にVisibleにする
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        public static void OnWatermarkChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            // Setting Watermark also refreshes ShowWatermark, which otherwise keeps its Collapsed
            // default until the box loads. The property must be attached to a PasswordBox, because
            // the as-cast passes null otherwise.
            Update(obj as PasswordBox);
        }

        /// <summary>
        /// テキストボックス呼び出し時にWatermark透過を更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnLoaded(object sender, RoutedEventArgs e) {
            // The sender is an element inside the PasswordBox template, so its TemplatedParent is
            // the box itself.
            PasswordBox passwordBox = (sender as FrameworkElement).TemplatedParent as PasswordBox;
            // PasswordChanged is subscribed so that each edit re-evaluates the watermark.
            passwordBox.PasswordChanged += OnTextChanged;
            Update(passwordBox);
        }

        /// <summary>
        /// テキストボックスの入力時にWatermark透過を更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnTextChanged(object sender, RoutedEventArgs e) {
            Update(sender as PasswordBox);
        }

        /// <summary>
        /// Removing the handler on unload pairs with the subscription in OnLoaded, so a box that
        /// loads again holds one subscription rather than two.
        /// </summary>
        public void OnUnloaded(object sender, RoutedEventArgs e) {
            PasswordBox passwordBox = (sender as FrameworkElement).TemplatedParent as PasswordBox;
            passwordBox.PasswordChanged -= OnTextChanged;
        }
    }
}
