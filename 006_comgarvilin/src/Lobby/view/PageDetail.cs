/*
 * Abstract WPF page with change notification and the lifecycle hooks (init, check, commit, cancel,
 * edit state, save) a parent page calls on each detail page.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.Lobby.view
{
    public abstract class PageDetail : Page, INotifyPropertyChanged
    {
        public abstract event PropertyChangedEventHandler PropertyChanged;
        public abstract void Init();
        public abstract bool Check();
        public abstract bool Commit();
        public abstract bool CanCancel();
        public abstract bool Cancel();
        public abstract bool IsEdit();
        public abstract void Save(bool commit);
    }
}
