// Stand-in for the Xamarin.Forms WPF backend (Xamarin.Forms.Platform.WPF), which no package
// registry serves on this machine. It holds only the members that the game's WPF host and its
// renderers call. Forms.Init installs the platform Xamarin.Forms asks for (the headless platform's
// services of stubs/Headless, on the WPF dispatcher); LoadApplication starts the application. It
// is not a renderer: it draws nothing of the pages.
using System;
using System.Windows;
using System.Windows.Threading;

namespace Xamarin.Forms
{
    /// <summary>
    /// Names the renderer of an element type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Installs the platform services, the device and the system resources, with the dispatcher
        /// of the calling (UI) thread as the main thread; the application's quit shuts WPF down.
        /// </summary>
        public static void Init()
        {
            if (IsInitialized)
            {
                return;
            }
            Device.PlatformServices = new Headless.PlatformServices(new Headless.MainThread(Dispatcher.CurrentDispatcher), () => System.Windows.Application.Current?.Shutdown());
            Device.Info = new Headless.DeviceInfo();
            Device.SetIdiom(TargetIdiom.Desktop);
            DependencyService.RegisterSingleton<Xamarin.Forms.Internals.ISystemResourcesProvider>(new Headless.SystemResourcesProvider());
            IsInitialized = true;
        }
    }
}

namespace Headless
{
    /// <summary>
    /// The main thread of the headless platform's services (stubs/Headless/PlatformServices.cs):
    /// here a WPF dispatcher, which also runs their timers' and ticker's callbacks.
    /// </summary>
    internal sealed class MainThread
    {
        private readonly Dispatcher _dispatcher;

        public MainThread(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public bool IsCurrent => _dispatcher.CheckAccess();

        public void Post(Action action)
        {
            _dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }
    }
}

namespace Xamarin.Forms.Platform.WPF
{
    /// <summary>
    /// The window that hosts a Xamarin.Forms application.
    /// </summary>
    public class FormsApplicationPage : Window
    {
        public Application Application { get; private set; }

        public void LoadApplication(Application application)
        {
            Application = application;
            Application.Current = application;
            application.SendStart();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public TElement OldElement { get; private set; }
        public TElement NewElement { get; private set; }

        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }
    }

    /// <summary>
    /// Pairs a Xamarin.Forms element with the WPF control that shows it.
    /// </summary>
    public class ViewRenderer<TElement, TNativeElement> : System.Windows.Controls.ContentControl
        where TElement : VisualElement
    {
        public TElement Element { get; private set; }
        public TNativeElement Control { get; private set; }

        public void SetElement(TElement element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected void SetNativeControl(TNativeElement control)
        {
            Control = control;
            Content = control;
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, System.Windows.Controls.Button>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new System.Windows.Controls.Button());
            }
        }
    }

    public class FormsTextBox : System.Windows.Controls.TextBox
    {
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsTextBox>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new FormsTextBox { AcceptsReturn = true });
            }
        }
    }

    /// <summary>
    /// Its control is a grid holding the WPF list view.
    /// </summary>
    public class ListViewRenderer : ViewRenderer<ListView, System.Windows.Controls.Grid>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            if (e.NewElement != null && Control == null)
            {
                var grid = new System.Windows.Controls.Grid();
                grid.Children.Add(new System.Windows.Controls.ListView());
                SetNativeControl(grid);
            }
        }
    }

    /// <summary>
    /// An effect on a WPF element.
    /// </summary>
    public abstract class PlatformEffect : PlatformEffect<FrameworkElement, FrameworkElement>
    {
    }
}
