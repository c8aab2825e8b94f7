// Stand-in for Prism.Commands.DelegateCommandBase (Prism library): a command that can always execute.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        public event EventHandler? CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object? parameter) => true;

        void ICommand.Execute(object? parameter) => Invoke(parameter);

        protected abstract void Invoke(object? parameter);
    }
}
