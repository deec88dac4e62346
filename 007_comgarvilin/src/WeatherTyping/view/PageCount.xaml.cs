using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using com.garvilin.WeatherTyping.game;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// The count-down before the words: 3, 2, 1 a second apart with the count sound, then the
    /// start sound, and the game moves its players on to the words (CountOver).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageCount : ContentPage
    {
        public const int CountStart = 3;

        private static PageCount _instance;

        public static PageCount Instance()
        {
            if (_instance == null)
            {
                _instance = new PageCount();
            }
            return _instance;
        }

        private int _count;
        /// <summary>
        /// Each Init starts a new count; a timer of an earlier count stops when it sees another.
        /// </summary>
        private int _generation;

        public int Count
        {
            get { return _count; }
            private set { _count = value; OnPropertyChanged(nameof(Count)); }
        }

        private PageCount()
        {
            InitializeComponent();
            BindingContext = this;
        }

        /// <summary>
        /// Starts the count-down, when the game enters its count state.
        /// </summary>
        public void Init()
        {
            int generation = ++_generation;
            Count = CountStart;
            WeatherTypingApplication.Instance.PlaySound("count");
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (generation != _generation)
                {
                    return false;
                }
                Count--;
                if (Count > 0)
                {
                    WeatherTypingApplication.Instance.PlaySound("count");
                    return true;
                }
                WeatherTypingApplication.Instance.PlaySound("start");
                WeatherTypingApplication.Instance.CountOver();
                return false;
            });
        }
    }
}
