/*
 * Draws a small gray arrow with a white outline near the right edge of the element it adorns,
 * pointing up for ascending order and down for descending order.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace com.garvilin.Common.UI {
	/// <summary>
	/// スマートリストビューでカラムヘッダのソートアイコンを管理する
	/// </summary>
    public class SortAdorner : Adorner {
        /// <summary>
        /// ソート方向
        /// </summary>
        public ListSortDirection Direction { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="element">リストビューのカラムヘッダ</param>
        /// <param name="dir">ソート方向</param>
        public SortAdorner(UIElement element, ListSortDirection dir) :
            base(element) {
            Direction = dir;
        }

        /// <summary>
        /// カラムヘッダにソート方向アイコンを表示
        /// </summary>
        /// <param name="drawingContext">描画コンテキスト</param>
        protected override void OnRender(DrawingContext drawingContext) {
            base.OnRender(drawingContext);
            
            // ヘッダの表示幅が狭い時は描画しない
            if (AdornedElement.RenderSize.Width < 20) return;

            // 描画
            TranslateTransform transform = new TranslateTransform(
                AdornedElement.RenderSize.Width - 15,
                (AdornedElement.RenderSize.Height - 5) / 2);

            // The transform places the 7x4 arrow 15 units from the right and centers it
            // vertically; for a 100x25 header it starts at (85, 10).
            drawingContext.PushTransform(transform);

            Geometry geometry = ascGeometry;
            if (Direction == ListSortDirection.Descending)
                geometry = descGeometry;

            drawingContext.DrawGeometry(Brushes.Gray, new Pen(Brushes.White, 1.0), geometry);
            // Pop removes the pushed transform so later drawing in this context is not offset.
            drawingContext.Pop();
        }

        // 矢印型ジオメトリ
        private static Geometry ascGeometry = Geometry.Parse("M 0 4 L 3.5 0 L 7 4 Z");
        /// <summary>
        /// Both paths are 7 wide and 4 tall; because y grows downward, the ascending path has its
        /// apex at the top.
        /// </summary>
        private static Geometry descGeometry = Geometry.Parse("M 0 0 L 3.5 4 L 7 0 Z");
    }
}
