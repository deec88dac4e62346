/*
 * Wraps a PageContent in a closable tab, gives the content both its parent page and this tab, and
 * then adds the content as the tab's child.
 */
using com.garvilin.Common.UI;

namespace com.garvilin.WeatherTyping.WTEditor.view
{
    /// <summary>
    /// ページタブ
    /// </summary>
    public class PageTab : ClosableTabItem
    {
        /// <summary>ページ内容</summary>
        public PageContent PageContent { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">親ページ</param>
        /// <param name="content">ページ内容</param>
        public PageTab(PageMain parent, PageContent content)
        {
            this.DataContext = this;
            this.PageContent = content;
            content.SetParent(parent, this);
            this.AddChild(content);
        }
    }
}
