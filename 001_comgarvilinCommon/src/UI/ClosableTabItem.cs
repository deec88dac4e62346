/*
 * Provides a tab item that can be closed. Closing works through a command or a middle mouse click.
 * Either way, the item raises a bubbling Close routed event and leaves removing the tab to an
 * ancestor that handles that event. The Closable dependency property, which defaults to true,
 * controls whether closing is allowed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
namespace com.garvilin.Common.UI
{
    public class ClosableTabItem : TabItem, INotifyPropertyChanged 
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public static readonly DependencyProperty ClosableProperty =DependencyProperty.Register("Closable", typeof(Boolean), typeof(ClosableTabItem), new PropertyMetadata(true));
        public new bool Closable
        {
            get { return (bool)GetValue(ClosableProperty); }
            // PropertyChanged is raised only when the value goes through this CLR setter. Changes
            // made by bindings, styles or direct SetValue calls update the property without
            // raising it.
            set 
            { 
                SetValue(ClosableProperty, value);
                
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Closable"));
                }
                                                                                                                                                                         
            }
        }
                
        /// <summary>
        /// The event bubbles, so a parent such as the TabControl or a window can handle Close for
        /// all its tabs in one place.
        /// </summary>
        public static readonly RoutedEvent CloseEvent = EventManager.RegisterRoutedEvent("Close", RoutingStrategy.Bubble,
        typeof(RoutedEventHandler), typeof(ClosableTabItem));

        public ClosableTabItem()
        {
            
        }

        DelegateCommand _closeCommand;
        public DelegateCommand CloseCommand
        {
            get
            {
                // The command is created on first access and then reused.
                if (_closeCommand == null)
                {
                    _closeCommand = new DelegateCommand(ExecuteClose, CanExecuteClose);
                }
                return _closeCommand;
            }
        }

        private void ExecuteClose(object parameter)
        {
            RaiseEvent(new RoutedEventArgs(ClosableTabItem.CloseEvent));
        }

        public bool CanExecuteClose(object parameter)
        {
            return Closable;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Closable is read only when the template is applied. Changing it afterwards does not
            // add or remove the middle-click handler.
            if (Closable)
            {
                MouseDown += (sender, e) =>
                {
                    // A middle click calls ExecuteClose directly, so the CanExecuteClose check is
                    // skipped.
                    if (e.ChangedButton == MouseButton.Middle && e.ButtonState == MouseButtonState.Pressed)
                    {
                        ExecuteClose(null);
                    }
                };
            }
        }
    }
}
