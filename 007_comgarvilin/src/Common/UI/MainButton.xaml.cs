/*
 * Exposes two XAML buttons and a label, held in a StackLayout, as one control. The constructor
 * points each child's BindingContext at the control, so the XAML binds to ButtonLabel, to three
 * strings derived from it and to LabelOpacity. The derived strings and LabelOpacity have no
 * backing property, so the change handlers raise PropertyChanged for them by name. InitLayout
 * hands the same three children to a LayoutConditionManager.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.Common.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainButton : StackLayout
    {
        /// <summary>
        /// The default is 18.0, and the XAML reads the value through bindings.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(MainButton), 18.0);
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public static readonly BindableProperty ButtonCaptionProperty =
            BindableProperty.Create(nameof(ButtonCaption), typeof(string), typeof(MainButton), null);
        public string ButtonCaption
        {
            get { return (string)GetValue(ButtonCaptionProperty); }
            set { SetValue(ButtonCaptionProperty, value); }
        }

        public static readonly BindableProperty ButtonLabelProperty =
            BindableProperty.Create(nameof(ButtonLabel), typeof(string), typeof(MainButton), null, propertyChanged: OnLabelChanged);
        /// <summary>
        /// The derived strings are recomputed from ButtonLabel on every get. Bindings to them
        /// refresh only because their names are announced here along with ButtonLabel.
        /// </summary>
        private static void OnLabelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as MainButton).OnPropertyChanged("ButtonLabel");
            (bindable as MainButton).OnPropertyChanged("ButtonNarrow");
            (bindable as MainButton).OnPropertyChanged("ButtonWide");
            (bindable as MainButton).OnPropertyChanged("LabelWide");
        }
        public string ButtonLabel
        {
            get { return (string)GetValue(ButtonLabelProperty); }
            set { SetValue(ButtonLabelProperty, value); }
        }
        public string ButtonNarrow
        {
            get
            {
                // A null label gives an empty string instead of null, here and in ButtonWide and
                // LabelWide.
                if (ButtonLabel != null)
                {
                    // Spaces are removed, so "Save File" becomes "SaveFile".
                    return ButtonLabel.Replace(" ", "");
                }
                else
                {
                    return "";
                }
            }
        }
        public string ButtonWide
        {
            get
            {
                if (ButtonLabel != null)
                {
                    // Example: "Save File" gives "SaveFile_button", and LabelWide below gives
                    // "SaveFile_label".
                    return ButtonLabel.Replace(" ", "") + "_button";
                }
                else
                {
                    return "";
                }
            }
        }
        public string LabelWide
        {
            get
            {
                if (ButtonLabel != null)
                {
                    return ButtonLabel.Replace(" ", "") + "_label";
                }
                else
                {
                    return "";
                }
            }
        }

        public static readonly BindableProperty ClickCommandProperty =
    BindableProperty.Create(nameof(ClickCommand), typeof(DelegateCommand), typeof(MainButton), null, propertyChanged: OnChangeClickCommand);
        private static void OnChangeClickCommand(BindableObject bindable, object oldValue, object newValue)
        {
            // Each non-null command assigned here gets a handler that announces LabelOpacity
            // whenever CanExecuteChanged fires. The label then dims and brightens with the
            // command's state. A null command adds nothing.
            var com = newValue as DelegateCommand;
            var button = bindable as MainButton;
            if (com != null)
            {
                com.CanExecuteChanged += (b, c) =>
                {
                    button.OnPropertyChanged("LabelOpacity");
                };
            }
        }
        public DelegateCommand ClickCommand
        {
            get { return (DelegateCommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }
        public double LabelOpacity
        {
            get
            {
                // No command counts as enabled and gives full opacity. A command whose
                // CanExecute(null) is false gives 0.5.
                if (ClickCommand == null)
                {
                    return 1.0;
                }
                else
                {
                    if (ClickCommand.CanExecute(null))
                    {
                        return 1.0;
                    }
                    else
                    {
                        return 0.5;
                    }
                }
            }
        }

        public MainButton()
        {
            InitializeComponent();

            // Pointing the context at the control makes the XAML bindings read this class's
            // properties instead of any context inherited from a parent.
            _buttonWide.BindingContext = this;
            _buttonNarrow.BindingContext = this;
            _label.BindingContext = this;
        }
        public void InitLayout(LayoutConditionManager layout)
        {
            // The three XAML children are registered, not the StackLayout that holds them.
            layout.AddElement(_buttonWide);
            layout.AddElement(_buttonNarrow);
            layout.AddElement(_label);
        }
    }
}
