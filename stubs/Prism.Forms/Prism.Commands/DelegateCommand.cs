// Stand-in for Prism.Commands: commands that run a delegate (bound from XAML or called from code).
// Plain .NET; nothing is drawn.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _executeMethod;

        public DelegateCommand(Action executeMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// This stub always returns true and never raises CanExecuteChanged; Prism's
        /// DelegateCommand can take a canExecute delegate and raise that event.
        /// </summary>
        public bool CanExecute() => true;

        public void Execute() => _executeMethod();

        bool ICommand.CanExecute(object parameter) => CanExecute();

        void ICommand.Execute(object parameter) => Execute();
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(T parameter) => _executeMethod(parameter);

        bool ICommand.CanExecute(object parameter) => true;

        void ICommand.Execute(object parameter) => Execute(parameter == null ? default : (T)parameter);
    }
}
