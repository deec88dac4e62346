using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.UI
{
    /// <summary>
    /// Takes the mouse pointer entering, moving over and leaving the program's window.
    /// </summary>
    public interface IMouseListener
    {
        void OnMouseEnter();
        void OnMouseMove(Point pt);
        void OnMouseLeave();
    }
}
