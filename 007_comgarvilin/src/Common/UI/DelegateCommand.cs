using System;
using System.Windows.Input;

namespace com.garvilin.Common.UI
{
    /// <summary>
    /// A command made of two methods. Without a CanExecute method it can always run. Bound
    /// controls ask CanExecute again when RaiseCanExecuteChanged is called.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        public delegate void ExecuteCommand(object parameter);
        public delegate bool CanExecuteCommand(object parameter);

        private readonly ExecuteCommand _execute;
        private readonly CanExecuteCommand _canExecute;

        public event EventHandler CanExecuteChanged;

        public string Name { get; set; }

        public DelegateCommand(ExecuteCommand execute, CanExecuteCommand canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
