/*
 * LogViewItem holds one line of log text with its colour and an opacity that notifies bindings
 * when it changes. LogView is a Xamarin.Forms view that does no drawing itself and forwards log
 * batches and zoom reads and writes to delegates that platform code assigns; until they are set,
 * calls do nothing and the zoom reads as 1.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.Common.UI
{
    public class LogViewItem : INotifyPropertyChanged
    {
        private double _opacity;

        public string Text { get; set; }
        public Color TextColor { get; set; }
        /// <summary>
        /// Only Opacity raises PropertyChanged, so later changes to Text or TextColor do not reach
        /// bound views.
        /// </summary>
        public double Opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                _opacity = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Opacity"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogView : View
    {
        public delegate void AddLogNative(List<LogViewItem> logs);
        public delegate double GetZoomRateNative();
        public delegate void SetZoomRateNative(double rate);
        /// <summary>
        /// These delegates are assigned by native code; each may be null, which the members below
        /// allow for.
        /// </summary>
        public AddLogNative OnAddLogNative;
        public SetZoomRateNative OnSetZoomRateNative;
        public GetZoomRateNative OnGetZoomRateNative;
        public double ZoomRate
        {
            get
            {
                // With no getter assigned this yields 1, and a value written through the setter
                // while no setter delegate exists is dropped rather than stored.
                return OnGetZoomRateNative?.Invoke() ?? 1;
            }
            set
            {
                OnSetZoomRateNative?.Invoke(value);
            }
        }

        public LogView()
        {
            InitializeComponent();
        }
        public void AddLog(List<LogViewItem> logs)
        {
            // The list is handed on as is, with no copy or filtering.
            OnAddLogNative?.Invoke(logs);
        }
   }
}
