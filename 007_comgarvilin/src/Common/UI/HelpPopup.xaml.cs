using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.Common.UI
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HelpPopup : Popup
	{
		/// <summary>
		/// 表示項目の設定
		/// </summary>
		public static readonly BindableProperty ItemProperty = BindableProperty.Create(nameof(Item), typeof(string), typeof(HelpPopup));
		/// <summary>
		/// 表示項目の設定
		/// </summary>
		public string Item
		{
			get { return (string)GetValue(ItemProperty); }
			set { SetValue(ItemProperty, value); }
		}

		/// <summary>
		/// 説明の設定
		/// </summary>
		public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(HelpPopup));
		/// <summary>
		/// 説明の設定
		/// </summary>
		public string Message
		{
			get { return (string)GetValue(MessageProperty); }
			set { SetValue(MessageProperty, value); }
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public HelpPopup() : base()
		{
			InitializeComponent();

			// Only the two labels bind to the popup itself, so Item and Message show even when the
			// popup's BindingContext is set to something else.
			_item.BindingContext = this;
			_message.BindingContext = this;
		}

		/// <summary>
		/// 閉じるボタン押下イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnClose(object sender, System.EventArgs e)
		{
			// 親のPopupStackから自身を削除
			IsOpen = false;
		}

		/// <summary>
		/// 開いたとき
		/// </summary>
		/// <returns></returns>
		protected override bool Open()
		{
			bool result = base.Open();

			// Focus is moved only when base.Open reports success, and that result is passed on
			// unchanged.
			if (result)
			{
				//	プログラムからフォーカスを強制的に当てないとキーボード操作が出来なくなる
				_button.Focus();
			}

			return result;
		}
	}
}
