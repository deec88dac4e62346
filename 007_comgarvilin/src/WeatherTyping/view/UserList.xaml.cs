/*
 * Lists players and galleries with itself as binding context, reading both from
 * WeatherTypingApplication on every access. Update raises change notifications for all three
 * properties so the bindings query them again.
 */
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using com.garvilin.Common.Log;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.player;

namespace com.garvilin.WeatherTyping.view
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserList : StackLayout
    {
        public IEnumerable<Player> Players => WeatherTypingApplication.Instance.GetPlayers();
        public IEnumerable<Player> Galleries => WeatherTypingApplication.Instance.GetGalleries();
        /// <summary>
        /// True when at least one gallery exists.
        /// </summary>
        public bool ShowGallery{
            get
            {
                if (Galleries.Count() > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public UserList()
        {
            InitializeComponent();

            BindingContext = this;
        }

        /// <summary>
        /// Call after players or galleries change; the lists are not cached, so the new query sees
        /// current data.
        /// </summary>
        public void Update()
        {
            OnPropertyChanged(nameof(Players));
            OnPropertyChanged(nameof(Galleries));
            OnPropertyChanged(nameof(ShowGallery));
        }
    }

}
