/*
 * A Label that shrinks its font so the text fits the available width. After a font restore, the
 * next size change measures the text's unconstrained width at OriginalFontSize. The font size is
 * then scaled by available width divided by that natural width, clamped to the range 0.1 to 1. The
 * label works in plain Text mode or in FormattedText mode, where every span is resized as well.
 * Changes to the text or to OriginalFontSize restore the original font, which starts the measuring
 * again.
 */
using System;
using Xamarin.Forms;
using System.ComponentModel;

namespace com.garvilin.Common.UI {
    public class StretchLabel : Label {
        /// <summary>
        /// When positive, this value is used as the available width instead of the label's actual
        /// Width.
        /// </summary>
        public static readonly BindableProperty WidthHintProperty = BindableProperty.Create(
        propertyName: "WidthHint",
        returnType: typeof(double),
        declaringType: typeof(StretchLabel),
        defaultValue: (double)0);

        /// <summary>
        /// The base font size. The rate is capped at 1, so the font never grows above this value.
        /// </summary>
        public static readonly BindableProperty OriginalFontSizeProperty = BindableProperty.Create(
        propertyName: "OriginalFontSize",
        returnType: typeof(double),
        declaringType: typeof(StretchLabel),
        defaultValue: (double)0);

        public static readonly BindableProperty LeftMarginProperty = BindableProperty.Create(
        propertyName: "LeftMargin",
        returnType: typeof(double),
        declaringType: typeof(StretchLabel),
        defaultValue: (double)0);

        /// <summary>
        /// True when Text was null at binding time; the label then tracks FormattedText and its
        /// spans.
        /// </summary>
        private bool _format;
        /// <summary>
        /// The natural text width at OriginalFontSize; it stays null until the first successful
        /// measurement.
        /// </summary>
        private double? _originalWidth = null;
        /// <summary>
        /// The last FormattedText string seen, so a notification that leaves the string unchanged
        /// does not restore the font.
        /// </summary>
        private string _old;
        /// <summary>
        /// Set by RestoreFont to tell the next size change to measure the natural width again.
        /// </summary>
        private bool _initFont = false;
        /// <summary>
        /// Set after this class changes FontSize, so the resize that change causes is skipped once.
        /// </summary>
        private bool _changeFont;
        private double _adjustFontSize;

        public double WidthHint {
            get { return (double)GetValue(WidthHintProperty); }
            set { SetValue(WidthHintProperty, value); }
        }

        public double OriginalFontSize {
            get { return (double)GetValue(OriginalFontSizeProperty); }
            set { SetValue(OriginalFontSizeProperty, value); }
        }

        /// <summary>
        /// A plain field that raises a change notification; it is not a bindable property.
        /// </summary>
        public double AdjustFontSize {
            get { return _adjustFontSize; }
            set { _adjustFontSize = value; OnPropertyChanged(nameof(AdjustFontSize)); }
        }

        public double LeftMargin {
            get { return (double)GetValue(LeftMarginProperty); }
            set { SetValue(LeftMarginProperty, value); }
        }


        public void Reset() {
            RestoreFont();
        }

        /// <summary>
        /// Chooses between Text and FormattedText mode, then starts listening for property changes.
        /// </summary>
        private void OnBindingChanged(object sender, EventArgs e) {
            _format = Text == null;
            PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "OriginalFontSize") {
                RestoreFont();
                return;
            }
            if (!_format && e.PropertyName == "Text") {
                RestoreFont();
                return;
            }
            if (_format && e.PropertyName == "FormattedText") {
                if (_old != FormattedText.ToString()) {
                    _old = FormattedText.ToString();
                    RestoreFont();
                }
                return;
            }
        }

        /// <summary>
        /// Setting FontSize to its current value raises no change. So when the font is already
        /// original, the bounds are widened by 0.1 to force a new layout and size change instead.
        /// </summary>
        private void RestoreFont() {
            if (!_format) {
                if (FontSize == OriginalFontSize && Width > 0 && Height > 0) {
                    Layout(new Rectangle(X, Y, Width + 0.1, Height));
                }
                else {
                    FontSize = OriginalFontSize;
                }
            }
            else {
                // In formatted mode nothing happens until the label has a size. Each span is
                // either reset or triggers the layout nudge.
                if (Width > 0 && Height > 0) {
                    FontSize = OriginalFontSize;
                    foreach (var s in FormattedText.Spans) {
                        if (s.FontSize == OriginalFontSize) {
                            Layout(new Rectangle(X, Y, Width + 0.1, Height));
                        }
                        else {
                            s.FontSize = OriginalFontSize;
                        }
                    }
                }
            }
            _initFont = true;
        }

        private void OnSizeChanged(object sender, EventArgs e) {
            // Empty text has no meaningful width, so no adjustment is made.
            if ((!_format && (Text == null || Text == "")) ||
                (_format && (FormattedText == null || FormattedText.ToString() == ""))) {
                return;
            }
            if (_initFont) {
                // Unbounded constraints give the natural width at the current font, which
                // RestoreFont has just set back to the original. A negative result leaves
                // _initFont set, so the measurement is tried again on the next size change.
                _originalWidth = Measure(double.MaxValue, double.MaxValue).Request.Width;
                if (_originalWidth < 0) {
                    return;
                }
                _initFont = false;
            }
            if (_changeFont) {
                _changeFont = false;
                return;
            }

            double width = Width;
            if (WidthHint > 0) {
                width = WidthHint;
            }
            if (_originalWidth == null) {
                return;
            }
            // Example: width 200, no margins and a natural width of 400 give a rate of 0.5, so a
            // font of 20 becomes 10. A rate of 0.05 is raised to 0.1.
            var rate = (width - Margin.Left - Margin.Right) / (double)_originalWidth;
            if (rate > 1) {
                rate = 1;
            }
            if (rate <= 0.1) {
                rate = 0.1;
            }

            AdjustFontSize = rate * OriginalFontSize;
            if (AdjustFontSize != FontSize) {
                FontSize = AdjustFontSize;
                if (_format) {
                    foreach (var s in FormattedText.Spans) {
                        s.FontSize = AdjustFontSize;
                    }
                }
                _changeFont = true;
            }
        }
    }
}
