using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.Common.UI
{
	/// <summary>
	/// WatermarkedTextBox の相互作用ロジック
	/// </summary>
    public partial class WatermarkedTextBox : ResourceDictionary
    {
		/// <summary>
		/// Watermark の透過設定
		/// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(WatermarkedTextBox),
            new UIPropertyMetadata("", new PropertyChangedCallback(OnWatermarkChanged)));

		/// <summary>
		/// ShowWatermark の透過設定
		/// </summary>
        public static readonly DependencyProperty ShowWatermarkProperty =
            DependencyProperty.RegisterAttached("ShowWatermark", typeof(Visibility), typeof(WatermarkedTextBox),
            new UIPropertyMetadata(Visibility.Collapsed));

		/// <summary>
		/// コードビハインド内でUIコンポーネント定義を可能にする
		/// </summary>
        public WatermarkedTextBox()
        {
            InitializeComponent();
        }

		/// <summary>
		/// Watermark プロパティ取得メソッド
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
        public static string GetWatermark(DependencyObject obj)
        {
            return (string)obj.GetValue(WatermarkProperty);
        }

		/// <summary>
		/// Watermark プロパティ設定メソッド
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="value"></param>
        public static void SetWatermark(DependencyObject obj, string value)
        {
            obj.SetValue(WatermarkProperty, value);
        }

		/// <summary>
		/// ShowWatermark プロパティ取得メソッド
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
        public static Visibility GetShowWatermark(DependencyObject obj)
        {
            return (Visibility)obj.GetValue(ShowWatermarkProperty);
        }

		/// <summary>
		/// ShowWatermark プロパティ設定メソッド
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="value"></param>
        public static void SetShowWatermark(DependencyObject obj, Visibility value)
        {
            obj.SetValue(ShowWatermarkProperty, value);
        }

		/// <summary>
		/// Watermarkの隠蔽情報を更新
		/// </summary>
		/// <param name="textBox"></param>
        private static void Update(TextBox textBox)
        {
            // Empty text shows the hint; any text hides it.
            if ( textBox.Text == string.Empty )
            {
                textBox.SetValue(ShowWatermarkProperty, Visibility.Visible);
            }
            else
            {
                textBox.SetValue(ShowWatermarkProperty, Visibility.Collapsed);
            }
        }

		/// <summary>
		/// ShowWatermarkの初期値を強制的にVisibleにする
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="e"></param>
        public static void OnWatermarkChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The property change callback is the only update that runs before the template loads,
            // so the hint state is right even before OnLoaded.
            Update(obj as TextBox);
        }

		/// <summary>
		/// テキストボックス呼び出し時にWatermark透過を更新
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The sender is the template Border, so the box is its TemplatedParent; this is only
            // valid when the handler is wired from that template.
            TextBox textBox = (sender as FrameworkElement).TemplatedParent as TextBox;
            // A reload adds the handler again without removing it first, since the template does
            // not wire OnUnloaded.
            textBox.TextChanged += OnTextChanged;
            Update(textBox);
        }

		/// <summary>
		/// テキストボックスの入力時にWatermark透過を更新
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        public void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Update(sender as TextBox);
        }

        public void OnUnloaded(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (sender as FrameworkElement).TemplatedParent as TextBox;
            textBox.TextChanged -= OnTextChanged;
        }
    }
}
