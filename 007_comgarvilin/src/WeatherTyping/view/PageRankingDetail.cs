/*
 * Abstract base for views placed in the ranking page's content area; subclasses supply setup and
 * teardown against a shared layout manager, toolbar actions and key handling.
 */
using System.Threading.Tasks;
using com.garvilin.Common.UI;
using Xamarin.Forms;

namespace com.garvilin.WeatherTyping.view
{
    public abstract class PageRankingDetail : ContentView
    {
        public PageRanking ParentPage { get; set; }

        public abstract Task Init(LayoutConditionManager layoutCondition);
        public abstract void Destroy(LayoutConditionManager layoutCondition);
        /// <summary>
        /// A false result keeps the owning page on this view: Destroy is skipped and neither a menu
        /// switch nor back navigation happens.
        /// </summary>
        public abstract Task<bool> Cancel();

        public abstract void OnImport();
        public abstract void OnReplay();
        public abstract void OnFilter();

        public abstract void OnKey(int key);
    }
}
