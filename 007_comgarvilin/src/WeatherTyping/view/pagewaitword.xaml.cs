/*
 * Keeps a single, lazily built instance of this page. Reconstruct drops that instance, so the next
 * Instance call builds a new page and runs InitializeComponent again; the private constructor
 * forces every caller through Instance.
 */
using System.Windows.Controls;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Graphics;
using com.garvilin.WeatherTyping.model;
using com.garvilin.WeatherTyping.game;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// PageWaitWord.xaml の相互作用ロジック
    /// </summary>
    public partial class PageWaitWord : PageBase
    {
        #region Singleton
        private static PageWaitWord _instance;

        public static void Reconstruct()
        {
            _instance = null;
        }
        public static PageWaitWord Instance()
        {
            if (_instance == null)
            {
                _instance = new PageWaitWord();
            }
            return _instance;
        }

        private PageWaitWord()
        {
            InitializeComponent();
            // Bindings in the page's XAML resolve against the page's own properties.
            DataContext = this;
        }
        #endregion
    }
}
