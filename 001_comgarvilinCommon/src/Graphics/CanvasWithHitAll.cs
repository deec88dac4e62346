/*
 * Canvas that counts every tested point as a hit, even where nothing is drawn, so pointer input
 * over empty areas still reaches it.
 */
namespace com.garvilin.Common.Graphics
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class CanvasWithHitAll : Canvas
    {
        // 全部取れるように
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            Point p = hitTestParameters.HitPoint;
            return new PointHitTestResult(this, p);
        }
    }
}
