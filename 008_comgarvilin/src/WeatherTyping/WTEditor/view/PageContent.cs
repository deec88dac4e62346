/*
 * Base editor page control that keeps a link to its parent page and tab, set through SetParent,
 * plus a command list and an Error text that raises PropertyChanged. Init, Update, IsOpen and End
 * are virtual defaults that finish at once: End yields true and IsOpen false.
 */
using com.garvilin.Common.UI;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;


namespace com.garvilin.WeatherTyping.WTEditor.view
{
    public class PageContent : UserControl, INotifyPropertyChanged
    {


        /// <summary>
        /// This is a public field, so assigning a new collection raises no change notification.
        /// </summary>
        public ObservableCollection<DelegateCommand> Operations = new ObservableCollection<DelegateCommand>();

        protected PageMain _parent;
        protected PageTab _tab;
        private string _error;

        /// <summary>
        /// Both references are stored without null checks and stay null until this is called.
        /// </summary>
        public void SetParent(PageMain parent, PageTab tab)
        {
            _parent = parent;
            _tab = tab;
        }



        public event PropertyChangedEventHandler PropertyChanged;
        public void ChangeProperty(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public string Error
        {
            get { return _error; }
            set
            {
                _error = value;
                // Raised after assignment, even when the value is unchanged, so listeners read the
                // new text.
                ChangeProperty("Error");
            }
        }

        public virtual async Task Init()
        {
            await Task.FromResult((object)null);
        }

        public virtual async Task Update()
        {
            await Task.FromResult((object)null);
        }

        public virtual bool IsOpen(PageContent page)
        {
            return false;
        }

        public virtual Task<bool> End()
        {
            return Task.FromResult(true);
        }

    }
}
