/*
 * Two-column layout that puts Pane in column 0 and Content in column 1 of row 1, adding and
 * removing them as Grid children whenever either property changes. IsPopup switches the pane
 * between docked mode, where it is visible in its own column, and popup mode, where it moves into
 * the content column and stays hidden until toggled. IsShow tracks whether the pane is shown,
 * OnChangePanel flips it, and ShowLabel gives the matching localized button text. The constructor
 * binds _changePanel to this view so its bindings read these properties.
 */
using System;
using System.Text;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SplitView : Grid
    {
        #region Property

        public static readonly BindableProperty PaneProperty = BindableProperty.Create(
            "Pane", 
            typeof(View), 
            typeof(SplitView), 
            null,
            BindingMode.TwoWay,
            null,
            OnChangePane
        );

        public View Pane
        {
            get { return (View)GetValue(PaneProperty); }
            set { SetValue(PaneProperty, value); }
        }

        public static readonly BindableProperty ContentProperty = BindableProperty.Create(
            "Content",
            typeof(View),
            typeof(SplitView),
            null,
            BindingMode.TwoWay,
            null,
            OnChangeContent
        );

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public static readonly BindableProperty IsPopupProperty = BindableProperty.Create(
            "IsPopup",
            typeof(bool),
            typeof(SplitView),
            false,
            BindingMode.TwoWay,
            null,
            OnIsPopupContent
        );
        public bool IsPopup
        {
            get { return (bool)GetValue(IsPopupProperty); }
            set { SetValue(IsPopupProperty, value); }
        }

        /// <summary>
        /// Pane must be set before IsPopup changes. Popup mode moves the pane into column 1 beside
        /// Content, hides it and resets IsShow; docked mode returns it to column 0 and shows it
        /// without changing IsShow.
        /// </summary>
        private static void OnIsPopupContent(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as SplitView;
            if ((bool)newValue)
            {
                view.Pane.SetValue(Grid.ColumnProperty, 1);
                view.Pane.IsVisible = false;
                view.IsShow = false;
            }
            else
            {
                view.Pane.SetValue(Grid.ColumnProperty, 0);
                view.Pane.IsVisible = true;
            }
        }

        /// <summary>
        /// Whether the pane is currently toggled on; the setter raises notifications for both
        /// IsShow and ShowLabel because the label depends on it.
        /// </summary>
        private bool _isShow = false;
        public bool IsShow
        {
            get
            {
                return _isShow;
            }
            set
            {
                _isShow = value;
                this.OnPropertyChanged("IsShow");
                this.OnPropertyChanged("ShowLabel");
            }
        }
        public string ShowLabel
        {
            get
            {
                // When shown, this is the "HideLabel" resource; when hidden, it is the "ShowLabel"
                // resource.
                return IsShow == true ?
                    ResourceManager.Instance.GetString("HideLabel") :
                    ResourceManager.Instance.GetString("ShowLabel");
            }
        }

        public SplitView()
		{
			InitializeComponent ();
            // Bindings inside _changePanel resolve against this SplitView instead of an inherited
            // context.
            this._changePanel.BindingContext = this;
        }

        #endregion

        #region PropertyChanged


        private static void OnChangePane(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (View)newValue;
            // The old pane is removed first, so a swap does not leave two children in column 0;
            // setting null only removes it.
            if (oldValue != null) ((SplitView)bindable).Children.Remove((View)oldValue);
            if (view == null) return;
            view.SetValue(Grid.ColumnProperty, 0);
            view.SetValue(Grid.RowProperty, 1);
            ((SplitView)bindable).Children.Add(view);
        }
        /// <summary>
        /// Same handling as OnChangePane, but for column 1.
        /// </summary>
        private static void OnChangeContent(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (View)newValue;
            if (oldValue != null) ((SplitView)bindable).Children.Remove((View)oldValue);
            if (view == null) return;
            view.SetValue(Grid.ColumnProperty, 1);
            view.SetValue(Grid.RowProperty, 1);
            ((SplitView)bindable).Children.Add(view);

        }

        /// <summary>
        /// Toggles the pane, so IsShow false becomes true and the pane appears. This also works in
        /// docked mode, where it can hide the docked pane.
        /// </summary>
        public void OnChangePanel(object sender, EventArgs e)
        {
            IsShow = !IsShow;
            Pane.IsVisible = IsShow;
            this.OnPropertyChanged("ShowLabel");
        }
        #endregion
    }
}
