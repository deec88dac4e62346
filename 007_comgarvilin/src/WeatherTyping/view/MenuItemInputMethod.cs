/*
 * Holds a menu item's list of input methods and the one selected, together with the control that
 * shows it. Each entry wraps an InputMethod and exposes its name and the player's level for it,
 * taken from the application history. When the selection changes, the control rebuilds the item's
 * Description from the first description it saw. It appends the current method's name, memo,
 * author and languages, then raises InputMethodChanged on every change but the first. The help
 * button forwards to HelpClicked.
 */
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.WeatherTyping.game;
using com.garvilin.Common.Resource;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using com.garvilin.Common.UI;

namespace com.garvilin.WeatherTyping.view
{
    public class MenuItemInputMethod : MenuItemBase
    {
        public ObservableCollection<InputMethodDisplay> InputMethods { get; set; }
        public InputMethodDisplay SelectedInputMethod { get; set; }

        public EventHandler InputMethodChanged { get; set; }
        public HelpHandler HelpClicked { get; set; }

        /// <summary>
        /// Derived from ID, so an ID of "X" gives "X_Error".
        /// </summary>
        public string ErrorID { get { return ID + "_Error"; } }

        public class InputMethodDisplay
        {
            public InputMethod InputMethod { get; set; }

            public InputMethodDisplay(InputMethod inputMethod)
            {
                InputMethod = inputMethod;
            }

            public string Name { get { return InputMethod.Name; } }

            public string Level
            {
                get
                {
                    // Recomputed from the full history on every read; nothing is cached.
                    var level = PlayerLevel.CalcLevel(WeatherTypingApplication.Instance.GetHistory(), InputMethod);
                    return level.DisplayString;
                }
            }

            /// <summary>
            /// Compares the display string to "0.0", so each read computes Level again.
            /// </summary>
            public bool HasLevel { get { return !Level.Equals("0.0"); } }

            public override string ToString()
            {
                return Name;
            }
        }

        public delegate void GotFocusHandler(object sender);
    }


    /// <summary>
    /// ユーザーコントロール
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemInputMethodUI : ContentView
    {
        public MenuItemInputMethodUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setter only: the given manager is not stored, it just gets _content registered with it.
        /// </summary>
        public LayoutConditionManager LayoutManager { set {
                value.AddElement(_content);
            } }

        /// <summary>
        /// The item's description as it was before any rebuild, so repeated changes append to it
        /// rather than to the previous memo.
        /// </summary>
        private string descOrg;

        private void OnInputMethodChanged(object sender, EventArgs e)
        {
            var item = BindingContext as MenuItemInputMethod;
            if (item != null)
            {
                // Captured only once, on the first change; later calls reuse it even if the item's
                // Description has since been overwritten.
                if (descOrg == null) descOrg = item.Description;
                string memo = descOrg;
                var im = item.SelectedInputMethod.InputMethod;
                memo += Environment.NewLine + ResourceManager.Instance.GetString("RuleCurrent") + Environment.NewLine +
                    im.Name + Environment.NewLine;
                // Each optional block appends a localized label followed by the value and a
                // newline, and is skipped when the value is missing or empty.
                if (im.Memo != null && im.Memo != "")
                {
                    memo += ResourceManager.Instance.GetString("PluginDisplayFormat1");
                    memo += im.Memo + Environment.NewLine;
                }
                if (im.Author != null & im.Author != "")
                {
                    memo += ResourceManager.Instance.GetString("PluginDisplayFormat2");
                    memo += im.Author + Environment.NewLine;
                }
                if (im.Language != null && im.Language.Count > 0)
                {
                    memo += ResourceManager.Instance.GetString("PluginDisplayFormat3");
                    // Languages are joined with commas, so ["ja","en"] gives "ja,en".
                    memo += String.Join(",", im.Language) + Environment.NewLine;
                }
                // The rebuilt text is written back to the bound item.
                item.Description = memo;

                //初回時のみ変更イベントを発生しない（初回イベントで上の条件に引っかかるので）
                if (!_first)
                {
                    if (item.InputMethodChanged != null) item.InputMethodChanged(sender, e);
                }
                _first = false;
            }
        }

        /// <summary>
        /// True until OnInputMethodChanged has run once; it then stays false for the life of this
        /// control.
        /// </summary>
        bool _first = true;

        private void OnHelp(object sender, EventArgs e)
        {
            var item = BindingContext as MenuItemInputMethod;
            if (item != null)
            {
                // The handler receives only the sender and no event args.
                if (item.HelpClicked != null) item.HelpClicked(sender);
            }
        }

    }
}
