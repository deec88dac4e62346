/*
 * Renders the shared GridSplitter view on WPF as a grid holding a small grey bar with an invisible
 * Thumb laid over it. Dragging the thumb passes the horizontal and vertical change to the
 * element's Move method. The native control is built only the first time an element is attached,
 * and the cursor and bar shape follow the splitter's resize direction.
 */
using com.garvilin.Common.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform;
using com.garvilin.Common.UI;
using Xamarin.Forms.Platform.WPF;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace com.garvilin.WeatherTyping.WPF.view
{
    public class GridSplitterRenderer : ViewRenderer<com.garvilin.Common.UI.GridSplitter, FrameworkElement>
    {
        public GridSplitterRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<com.garvilin.Common.UI.GridSplitter> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                // Because the control is built once, a later element attached to the same renderer
                // keeps the first element's direction, bar and background.
                if (Control == null)
                {
                    com.garvilin.Common.UI.GridSplitter splitter = Element;
                    System.Windows.Controls.Grid grid = new System.Windows.Controls.Grid();

                    SetNativeControl(grid);

                    System.Windows.Shapes.Rectangle rectangle = new System.Windows.Shapes.Rectangle();
                    // A grey bar with alpha 180 of 255, about 70% opaque, marks the grip.
                    rectangle.Fill = new System.Windows.Media.SolidColorBrush(new System.Windows.Media.Color
                    {
                        A = 180,
                        R = 128,
                        G = 128,
                        B = 128,
                    });

                    // The Thumb supplies the drag gestures. At opacity 0 it is invisible but still
                    // takes mouse input, so the bar beneath shows while the thumb catches the
                    // drags.
                    Thumb thumb = new Thumb();
                    thumb.DragDelta += OnDragDelta;
                    // Rows gives a 15×2 bar and a north–south cursor, and Columns gives a 2×15 bar
                    // and an east–west cursor. Any other direction leaves the cursor at its
                    // default and the bar unsized.
                    if (splitter.ResizeDirection == com.garvilin.Common.UI.GridResizeDirection.Rows)
                    {
                        thumb.Cursor = System.Windows.Input.Cursors.SizeNS;
                        rectangle.Width = 15;
                        rectangle.Height = 2;
                    }
                    else if (splitter.ResizeDirection == com.garvilin.Common.UI.GridResizeDirection.Columns)
                    {
                        thumb.Cursor = System.Windows.Input.Cursors.SizeWE;
                        rectangle.Width = 2;
                        rectangle.Height = 15;
                    }
                    thumb.Opacity = 0;

                    // Each 0–1 channel is multiplied by 255 and truncated to a byte.
                    grid.Background = new System.Windows.Media.SolidColorBrush(new System.Windows.Media.Color
                    {
                        A = (byte)(splitter.BackgroundColor.A * 0xFF),
                        R = (byte)(splitter.BackgroundColor.R * 0xFF),
                        G = (byte)(splitter.BackgroundColor.G * 0xFF),
                        B = (byte)(splitter.BackgroundColor.B * 0xFF)
                    });

                    grid.Children.Add(rectangle);
                    // Added after the rectangle so the thumb lies on top and receives the mouse.
                    grid.Children.Add(thumb);
                }
            }
        }

        public void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Both offsets are passed on for every DragDelta event raised while the thumb is
            // dragged.
            Element.Move(e.HorizontalChange, e.VerticalChange);
        }
    }
}
