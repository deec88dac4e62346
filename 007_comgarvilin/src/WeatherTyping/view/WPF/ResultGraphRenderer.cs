/*
 * Hosts a WPF ResultGraph for the shared ResultGraph element and forwards the element's result and
 * filter events into the graph's Result and Filter properties. Nothing is copied when the element
 * is attached, so the graph changes only after one of these events fires.
 */
namespace com.garvilin.WeatherTyping.view.WPF
{
    using com.garvilin.WeatherTyping.model.history;
    using com.garvilin.WeatherTyping.view;
    using Xamarin.Forms.Platform.WPF;

    public class ResultGraphRenderer : ViewRenderer<com.garvilin.WeatherTyping.view.ResultGraph, ResultGraph>
    {
        /// <summary>
        /// One native graph per renderer, reused as the native control for each new element.
        /// </summary>
        private ResultGraph _resultGraph;

        public ResultGraphRenderer() : base()
        {
            _resultGraph = new ResultGraph();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<com.garvilin.WeatherTyping.view.ResultGraph> e)
        {
            base.OnElementChanged(e);

            if (null != e.NewElement)
            {
                e.NewElement.OnResultChanged += (HistoryItem result) =>
                {
                    _resultGraph.Result = result;
                };

                e.NewElement.OnFilterChanged += (HistoryItem.PlayerScore result) =>
                {
                    _resultGraph.Filter = result;
                };

                SetNativeControl(_resultGraph);
            }

        }
    }
}
