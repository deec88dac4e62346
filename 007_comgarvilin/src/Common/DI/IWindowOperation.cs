using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.DI
{
    /// <summary>
    /// The program window and the screen it is on.
    /// </summary>
    public interface IWindowOperation
    {
        Rect GetScreeenRect();
        Rect GetWindowRect();
        void SetWindowRect(Rect rect);
        void Flash();
    }
}
