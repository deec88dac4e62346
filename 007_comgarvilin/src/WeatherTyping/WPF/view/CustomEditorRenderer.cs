/*
 * Adapts Xamarin.Forms editors on WPF. It names the native text box from the TestEffect name
 * property and applies the TransparentTextBox style. For editors with EnableEnter false, it turns
 * Return into an enter key code sent to the nearest enclosing element that listens for keys.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;
using com.garvilin.Common.UI;
using System.Windows;
using com.garvilin.Common.Test;

namespace com.garvilin.WeatherTyping.WPF.view
{
    public class CustomEditorRenderer : Xamarin.Forms.Platform.WPF.EditorRenderer
    {
        public CustomEditorRenderer()
        {
 
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                Xamarin.Forms.Platform.WPF.FormsTextBox cntl = Control as Xamarin.Forms.Platform.WPF.FormsTextBox;
                cntl.Name = e.NewElement.GetValue(TestEffect.NameProperty) as string;
                // The handler captures e, so it keeps using the element that was current when the
                // handler was attached.
                cntl.PreviewKeyDown += (object sender, KeyEventArgs keyArg) =>
                {
                    if (keyArg.Key == Key.Return && (e.NewElement as CustomEditor).EnableEnter == false)
                    {
                        // Walks up the parents and stops at the first IKeyboardListener. Marking
                        // the key handled keeps the text box from inserting a line break; if no
                        // ancestor listens, Return is left to the text box.
                        for (var parent = e.NewElement.Parent; parent != null; parent = parent.Parent)
                        {
                            IKeyboardListener listener = parent as IKeyboardListener;
                            if (listener != null)
                            {
                                listener.OnKey(402); // KeyData.KEY_ENTER;
                                keyArg.Handled = true;
                                break;
                            }
                        }
                    }
                };
                Control.Style = System.Windows.Application.Current.Resources["TransparentTextBox"] as System.Windows.Style;
            }

        }
    }
}
