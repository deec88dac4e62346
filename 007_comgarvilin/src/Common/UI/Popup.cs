/*
 * A Grid that shows and hides itself when IsOpen changes, aligning itself by Placement and
 * optionally sliding its height in and out. The IsOpen setter calls Open or Close and stores the
 * new value only if that call returns true. With Animation on, Open hides the children and sets
 * _waiting. The next Height change then reaches OnLayoutChanged, which animates HeightRequest from
 * 0 up to the measured height. The _animating semaphore lets only one slide run at a time: Open or
 * Close takes it, and the finish callback of the slide releases it.
 */
using com.garvilin.Common.Log;
using System;
using System.ComponentModel;
using System.Threading;
using Xamarin.Forms;

namespace com.garvilin.Common.UI
{
    public class Popup : Grid
    {
        /// <summary>
        /// Open and Close run only through the IsOpen property setter below; a value applied
        /// straight to IsOpenProperty, as a binding does, skips them.
        /// </summary>
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create("IsOpen", typeof(Boolean), typeof(Popup), false, BindingMode.TwoWay);
        public static readonly BindableProperty PlacementTargetProperty = BindableProperty.Create("PlacementTarget", typeof(Layout<View>), typeof(Popup), null, BindingMode.TwoWay);
        public static readonly BindableProperty PlacementProperty = BindableProperty.Create("Placement", typeof(PlacementMode), typeof(Popup), PlacementMode.Center, BindingMode.TwoWay);
        public static readonly BindableProperty HorizontalOffsetProperty = BindableProperty.Create("HorizontalOffset", typeof(Double), typeof(Popup), 0.0, BindingMode.TwoWay);
        public static readonly BindableProperty VerticalOffsetProperty = BindableProperty.Create("VerticalOffset", typeof(Double), typeof(Popup), 0.0, BindingMode.TwoWay);
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create("Animation", typeof(Boolean), typeof(Popup), false, BindingMode.TwoWay, null, OnAnimationChanged);
        /// <summary>
        /// Stays true until the first assignment of false, which the constructor makes, so that
        /// Close never runs for a popup that was never opened.
        /// </summary>
        public Boolean _first = true;
        /// <summary>
        /// Initial and maximum count of 1, so at most one slide holds it.
        /// </summary>
        private SemaphoreSlim _animating = new SemaphoreSlim(1, 1);

        public Boolean IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set
            {
                if(value == false)
                {
                    if(_first == false)
                    {
                        if (!Close())
                        {
                            // The slide or Close was refused, so IsOpen keeps its previous value.
                            return;
                        }
                    }
                    else
                    {
                        _first = false;
                    }
                }
                else
                {
                    if (!Open())
                    {
                        return;
                    }
                }
                SetValue(IsOpenProperty, value); 
            }
        }

		public Layout<View> PlacementTarget
		{
			get { return (Layout<View>)GetValue (PlacementTargetProperty); }
			set { SetValue (PlacementTargetProperty, value); }
		}

		public PlacementMode Placement
		{
			get { return (PlacementMode)GetValue (PlacementProperty); }
			set { SetValue (PlacementProperty, value); }
		}

		public Double HorizontalOffset
		{
			get { return (Double)GetValue (HorizontalOffsetProperty); }
			set { SetValue (HorizontalOffsetProperty, value); }
		}

		public Double VerticalOffset
		{
			get { return (Double)GetValue (VerticalOffsetProperty); }
			set { SetValue (VerticalOffsetProperty, value); }
		}

		public bool Animation
		{
			get { return (Boolean)GetValue (AnimationProperty); }
			set { SetValue (AnimationProperty, value); }
		}

		private static void OnAnimationChanged(BindableObject bindable, object oldValue, object newValue)
		{
			Popup pop = bindable as Popup;
			if( pop.Animation )
            {
                // Height changes on this popup now reach OnLayoutChanged, which starts the
                // slide-in after Open.
                pop.PropertyChanged += OnPropertyChanged;
			}
		}

		public Popup()
        {
            HorizontalOptions = LayoutOptions.Start;
            VerticalOptions = LayoutOptions.Start;

            // This takes the _first path, so no Close runs here.
            IsOpen = false;
			IsVisible = false;
		}

        private static void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Height"))
            {
                ((Popup)sender).OnLayoutChanged();
            }
        }

        /// <summary>
        /// Set by an animated Open and cleared by the first Height change that follows, so only
        /// that one layout pass starts a slide.
        /// </summary>
        private Boolean _waiting = false;

        private void OnLayoutChanged()
        {
            if (_waiting)
            {
                _waiting = false;

                // With a measured Height of 200, HeightRequest steps from 0 to 200 over 300 ms, in
                // 8 ms ticks with cubic easing.
                var animate = new Animation(
                (v) =>
                {
                    HeightRequest = v;
                },
                0, Height);
                animate.Commit(this, "SlideIn", 8, 300, Easing.CubicOut, (v, b) =>
                {
                    foreach (View view in Children)
                    {
                        view.Opacity = 1;
                    }
                    IsClippedToBounds = false;
                    // A value of -1 returns the height to automatic sizing after the slide.
                    HeightRequest = -1;
                    // Frees the slot taken in Open.
                    _animating.Release();
                });
            }
        }

        protected virtual Boolean Open()
        {
            if (Animation)
            {
                // Already open: no height change would follow, so no slide is started.
                if (IsOpen)
                {
                    return true;
                }

                // A zero timeout never blocks; it fails while another slide is running, and IsOpen
                // then stays unchanged.
                if (!_animating.Wait(0))
                {
                    return false;
                }

                // The children stay invisible until the slide-in finishes and restores their
                // opacity.
                foreach (View view in Children)
                {
                    view.Opacity = 0;
                }
            }

            IsVisible = true;
            // Any other placement keeps the current alignment options, which start as Start and
            // Start from the constructor.
            if (Placement == PlacementMode.Center)
            {
                HorizontalOptions = LayoutOptions.Center;
                VerticalOptions = LayoutOptions.Center;
            }
            else if (Placement == PlacementMode.LeftBottom)
            {
                HorizontalOptions = LayoutOptions.Start;
                VerticalOptions = LayoutOptions.End;
            }
            else if (Placement == PlacementMode.CenterBottom)
            {
                HorizontalOptions = LayoutOptions.Center;
                VerticalOptions = LayoutOptions.End;
            }
            if (Animation)
            {
                _waiting = true;
                // Clipping stops the children drawing outside the growing HeightRequest.
                IsClippedToBounds = true;
            }

            return true;
        }

        protected virtual Boolean Close()
        {
            try
            {
                if (Animation)
                {
                    // Refuses to close while a slide is in progress.
                    if (!_animating.Wait(0))
                    {
                        return false;
                    }

                    IsClippedToBounds = true;

                    foreach (View view in Children)
                    {
                        view.Opacity = 0;
                    }
                    // This slide runs from the current Height down to 0, the reverse of the
                    // slide-in.
                    var animate = new Animation(
                    (v) =>
                    {
                        HeightRequest = v;
                    },
                    Height, 0);
                    animate.Commit(this, "SlideOut", 8, 300, Easing.CubicOut, (v, b) =>
                    {
                        // The popup is hidden only once the slide ends, and the reset that follows
                        // leaves it ready for the next Open.
                        IsVisible = false;
                        foreach (View view in Children)
                        {
                            view.Opacity = 1;
                        }
                        IsClippedToBounds = false;
                        HeightRequest = -1;
                        _animating.Release();
                    });
                }
                else
                {
                    IsVisible = false;
                }

                return true;
            }
            catch(Exception ex)
            {
                // The exception is logged and false is returned, so IsOpen keeps its old value.
                LogWriter.Instance.StackTrace(ex);
                return false;
            }
        }
    }
}
