/*
 * Resizes the two grid columns or rows on either side of a splitter view by a drag offset and
 * stores both as star sizes. Move reads the splitter's own cell from its parent Grid. It turns the
 * neighbours' current star weights into shares of the space left after the splitter's own track,
 * shifts that space by the offset, clamps each side and raises SplitterChanged.
 */
using System;

using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
	public class GridSplitter : View
	{
		/// <summary>
		/// Smallest size, in the parent grid's units, that either neighbour may shrink to; each
		/// neighbour is also kept at least this far below the grid's full size.
		/// </summary>
		private const int SizeMargin = 10;

		/// <summary>
		/// GridのResizeディレクション
		/// </summary>
		public static readonly BindableProperty ResizeDirectionProperty = BindableProperty.Create(nameof(ResizeDirection), typeof(GridResizeDirection), typeof(GridSplitter), GridResizeDirection.Auto);
		/// <summary>
		/// GridのResizeディレクション
		/// </summary>
		public GridResizeDirection ResizeDirection
		{
			get { return (GridResizeDirection)GetValue(ResizeDirectionProperty); }
			set { SetValue(ResizeDirectionProperty, value); }
		}

		/// <summary>
		/// スプリッター移動時のイベントハンドラ
		/// </summary>
		public event EventHandler SplitterChanged;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GridSplitter() : base()
		{
		}

		/// <summary>
		/// スプリッター移動時の処理
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public void Move(double x, double y)
		{
			Grid parentGrid = this.Parent as Grid;

			// Without a Grid parent there are no definitions to change, so the call does nothing.
			if(parentGrid == null)
			{
				return;
			}

			// With ResizeDirection left at Auto, neither branch runs and the grid is unchanged.
			if(ResizeDirection == GridResizeDirection.Columns)
			{
				//	カラムリサイズ
				int colNo = Grid.GetColumn(this);

				// Column 0 has no left neighbour, so a splitter there is ignored; the neighbours
				// are the definitions just before and just after the splitter's column.
				if (colNo > 0)
				{
					ColumnDefinition colDef1 = parentGrid.ColumnDefinitions[colNo - 1];
					ColumnDefinition colDef2 = parentGrid.ColumnDefinitions[colNo + 1];

					// Worked example: grid width 300, splitter column 10, neighbours 1* and 1*, x
					// = 20 gives temp 290 and total 2, so width1 = 145 + 20 = 165 and width2 = 145
					// - 20 = 125.
					double temp = parentGrid.Width - parentGrid.ColumnDefinitions[colNo].Width.Value;
					double total = colDef1.Width.Value + colDef2.Width.Value;

					double width1 = temp * (colDef1.Width.Value / total) + x;
					if (width1 < SizeMargin)
					{
						width1 = SizeMargin;
					}
					if (width1 > parentGrid.Width - SizeMargin)
					{
						width1 = parentGrid.Width - SizeMargin;
					}

					// The result is stored as a star weight; while neither side is clamped the two
					// weights sum to temp, so the columns split the remaining space in the ratio
					// of the computed sizes.
					colDef1.Width = new GridLength(width1, GridUnitType.Star);

					double width2 = temp * (colDef2.Width.Value / total) - x;
					if (width2 < SizeMargin)
					{
						width2 = SizeMargin;
					}
					if (width2 > parentGrid.Width - SizeMargin)
					{
						width2 = parentGrid.Width - SizeMargin;
					}

					colDef2.Width = new GridLength(width2, GridUnitType.Star);

					// Listeners receive a null EventArgs.
					SplitterChanged?.Invoke(this, null);
					return;
				}
			}
			else if (ResizeDirection == GridResizeDirection.Rows)
			{
				//	行リサイズ
				int rowNo = Grid.GetRow(this);

				if (rowNo > 0)
				{
					RowDefinition rowDef1 = parentGrid.RowDefinitions[rowNo - 1];
					RowDefinition rowDef2 = parentGrid.RowDefinitions[rowNo + 1];

					// Same calculation as for columns, using heights and the y offset.
					double temp = parentGrid.Height - parentGrid.RowDefinitions[rowNo].Height.Value;
					double total = rowDef1.Height.Value + rowDef2.Height.Value;

					double height1 = temp * (rowDef1.Height.Value / total) + y;
					if (height1 < SizeMargin)
					{
						height1 = SizeMargin;
					}
					if (height1 > parentGrid.Height - SizeMargin)
					{
						height1 = parentGrid.Height - SizeMargin;
					}

					rowDef1.Height = new GridLength(height1, GridUnitType.Star);

					double height2 = temp * (rowDef2.Height.Value / total) - y;
					if (height2 < SizeMargin)
					{
						height2 = SizeMargin;
					}
					if (height2 > parentGrid.Height - SizeMargin)
					{
						height2 = parentGrid.Height - SizeMargin;
					}

					rowDef2.Height = new GridLength(height2, GridUnitType.Star);
					SplitterChanged?.Invoke(this, null);
				}
			}
		}
	}
}
