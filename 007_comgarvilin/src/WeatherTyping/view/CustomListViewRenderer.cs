using System;
using Xamarin.Forms;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// The pages' way to the platform's list renderer, which this library cannot reference: the
    /// host sets UnSelectHandler to its renderer's UnSelect (the WPF host to
    /// WPF.view.CustomListViewRenderer.UnSelect). Without a handler nothing is done.
    /// </summary>
    public static class CustomListViewRenderer
    {
        public static Action<ListView> UnSelectHandler { get; set; }

        public static void UnSelect(ListView listView)
        {
            UnSelectHandler?.Invoke(listView);
        }
    }
}
