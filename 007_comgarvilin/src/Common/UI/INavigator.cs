using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
    /// <summary>
    /// Switches the displayed screen to the given page, going forward or back.
    /// </summary>
    public interface INavigator
    {
        void NavigateNext(Page page);
        void NavigateBack(Page page);
    }
}
