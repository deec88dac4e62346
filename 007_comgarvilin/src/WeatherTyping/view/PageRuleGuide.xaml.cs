/*
 * Supplies the "Guide" connect method name and the Mode grid as layout root to the PageRuleConnect
 * base, binding itself as data context.
 */
namespace com.garvilin.WeatherTyping.view
{
	/// <summary>
	/// PageRuleGuideに対するインタラクション ロジック
	/// </summary>
	public partial class PageRuleGuide : PageRuleConnect
	{
		public string Description
		{
			get
			{
				// The description is always empty here, and the setter discards any value.
				return "";
			}
			set
			{
			}
		}

		protected override string GetConnectMethod()
		{
			return "Guide";
		}

		protected override System.Windows.Controls.Grid GetRoot()
		{
			return Mode;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PageRuleGuide(PageMode parent)
			: base(parent)
		{
			this.InitializeComponent();
			DataContext = this;
		}
	}
}
