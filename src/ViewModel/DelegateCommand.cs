using System;
using System.Windows.Input;

namespace PelvoRo.ViewModel
{
    /// <summary>
    /// Hands a command's Execute and CanExecute to view-model methods. CanExecute is asked again
    /// whenever WPF's CommandManager suggests a requery.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> m_execute;
        private readonly Func<object, bool> m_canExecute;

        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            m_execute = execute;
            m_canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // A command without a CanExecute method is always enabled.
            return m_canExecute == null || m_canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            m_execute(parameter);
        }
    }
}
