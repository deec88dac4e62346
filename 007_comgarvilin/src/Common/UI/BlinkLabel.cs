/*
 * A Xamarin.Forms label that, while IsBlink is true, flashes by switching its opacity between full
 * and Rate on a System.Timers timer ticking every Interval milliseconds. Its text colour is
 * ColorBlink while blinking and ColorNotBlink otherwise. Turning IsBlink on or off subscribes or
 * unsubscribes the tick handler and starts or stops the timer. Each tick flips a flag and hands
 * the opacity change to UIDispatcher.UIDispatch. The label also raises ValueChanged whenever its
 * Text changes.
 */
using System;
using Xamarin.Forms;
using System.Timers;

namespace com.garvilin.Common.UI
{
    /// <summary>
    /// Blink Label
    /// </summary>
    public class BlinkLabel : Label
    {
        /// <summary>
        /// The timer and colours follow every change of the bindable property, whether it is
        /// assigned in code or through a binding.
        /// </summary>
        public static readonly BindableProperty IsBlinkProperty =
            BindableProperty.Create("IsBlink",
                                    typeof(bool),
                                    typeof(BlinkLabel),
                                    false,
                                    BindingMode.TwoWay,
                                    propertyChanged: (bindable, oldValue, newValue) =>
                                        ((BlinkLabel)bindable).OnIsBlinkChanged((bool)oldValue, (bool)newValue));

        /// <summary>
        /// Blinkする
        /// </summary>
        public bool IsBlink
        {
            get
            {
                return (bool)GetValue(IsBlinkProperty);
            }
            set
            {
                SetValue(IsBlinkProperty, value);
            }
        }

        // Called by the bindable property only on a real false-to-true or true-to-false change;
        // setting the same value twice does nothing.
        private void OnIsBlinkChanged(bool oldvalue, bool newvalue)
        {
            if (!oldvalue && newvalue)
            {
                // A zero or negative Interval leaves the timer's previous interval, because
                // System.Timers.Timer rejects non-positive values.
                if (Interval > 0)
                {
                    _timer.Interval = Interval;
                }
                // The subscription here is paired with the removal on stop, so repeated toggles
                // never stack handlers.
                _timer.Elapsed += OnTimer;
                _timer.Start();
                TextColor = ColorBlink;
                Opacity = 1.0;
            }
            else if (oldvalue && !newvalue)
            {
                // Opacity is forced back to 1.0 below because the timer may stop on a dimmed tick.
                _timer.Stop();
                _timer.Elapsed -= OnTimer;
                TextColor = ColorNotBlink;
                Opacity = 1.0;
            }
        }

        /// <summary>
        /// Default 1000 ms. A change reaches the timer only in the constructor or when blinking
        /// next starts, so editing it mid-blink has no effect until restarted.
        /// </summary>
        public static readonly BindableProperty IntervalProperty =
            BindableProperty.Create("Interval",
                                    typeof(int),
                                    typeof(BlinkLabel),
                                    1000,
                                    BindingMode.TwoWay);

        /// <summary>
        /// 表示間隔(ms)
        /// </summary>
        public int Interval
        {
            get
            {
                return (int)GetValue(IntervalProperty);
            }
            set
            {
                SetValue(IntervalProperty, value);
            }
        }

        /// <summary>
        /// Opacity for the dimmed half of each cycle; the default 0.5 fades the label to half.
        /// </summary>
        public static readonly BindableProperty RateProperty =
            BindableProperty.Create("Rate",
                                    typeof(double),
                                    typeof(BlinkLabel),
                                    0.5,
                                    BindingMode.TwoWay);

        /// <summary>
        /// Blink時の割合
        /// </summary>
        public double Rate
        {
            get
            {
                return (double)GetValue(RateProperty);
            }
            set
            {
                SetValue(RateProperty, value);
            }
        }

        /// <summary>
        /// Applied only in the constructor and when blinking stops; changing it while idle does not
        /// recolour the text.
        /// </summary>
        public static readonly BindableProperty ColorNotBlinkProperty =
            BindableProperty.Create("ColorNotBlink",
                                    typeof(Color),
                                    typeof(BlinkLabel),
                                    Color.White,
                                    BindingMode.TwoWay);
        /// <summary>
        /// Blinkでない時の文字色
        /// </summary>
        public Color ColorNotBlink
        {
            get
            {
                return (Color)GetValue(ColorNotBlinkProperty);
            }
            set
            {
                SetValue(ColorNotBlinkProperty, value);
            }
        }

        /// <summary>
        /// Read only when blinking starts, so a change mid-blink waits for the next start.
        /// </summary>
        public static readonly BindableProperty ColorBlinkProperty =
            BindableProperty.Create("ColorBlink",
                                    typeof(Color),
                                    typeof(BlinkLabel),
                                    Color.Red,
                                    BindingMode.TwoWay);
        /// <summary>
        /// Blink時の文字色
        /// </summary>
        public Color ColorBlink
        {
            get
            {
                return (Color)GetValue(ColorBlinkProperty);
            }
            set
            {
                SetValue(ColorBlinkProperty, value);
            }
        }

        /// <summary>
        /// Written on the timer thread and read inside the dispatched action.
        /// </summary>
        private bool _blinkOn = true;
        /// <summary>
        /// One timer per label, reused across every blink period.
        /// </summary>
        private readonly Timer _timer = new Timer();

        public BlinkLabel()
            : base()
        {
            this.PropertyChanged += OnPropertyChanged;
            // Runs before any XAML or binding values arrive, so it uses the property defaults.
            _timer.Interval = Interval;
            TextColor = ColorNotBlink;
        }

        /// <summary>
        /// Carries no data; handlers read Text themselves.
        /// </summary>
        public event EventHandler ValueChanged;

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Text changes are forwarded; other property changes are ignored.
            if(e.PropertyName == "Text")
            {
                ValueChanged?.Invoke(this, new EventArgs());
            }
        }

        private void OnTimer(object sender, ElapsedEventArgs e)
        {
            // With defaults and a fresh label, opacity goes 1.0, then 0.5 after 1000 ms, then 1.0
            // after 2000 ms.
            _blinkOn = !_blinkOn;
            // Opacity is a UI property, so it is not set directly on the timer's thread.
            UIDispatcher.UIDispatch(() =>
            {
                Opacity = _blinkOn ? 1.0 : Rate;
            });
        }
    }
}
