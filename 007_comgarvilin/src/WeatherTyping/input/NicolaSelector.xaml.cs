/*
 * Settings panel for two thumb-shift keys. Init sets the starting key code of the left and right
 * KeyCodeSelector and attaches the callback each one calls when a key is picked.
 */
using com.garvilin.Common.Util;
using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.WeatherTyping.input
{
    /// <summary>
    /// NicolaSelector.xaml の相互作用ロジック
    /// </summary>
    public partial class NicolaSelector : InputMethodCustomUI
    {
        public NicolaSelector()
        {
            InitializeComponent();
        }

        public void Init(KeyCodeSelector.KeySelectedCallback OnLSShift, KeyCodeSelector.KeySelectedCallback OnRSShift, int LSKey, int RSKey)
        {
            _lSelector.KeyCode = LSKey;
            _rSelector.KeyCode = RSKey;

            _lSelector.OnKeySelect = OnLSShift;
            _rSelector.OnKeySelect = OnRSShift;
        }
    }
}
