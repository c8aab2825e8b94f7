// Stand-in for Prism.Commands.DelegateCommand<T> (Prism library).
using System;

namespace Prism.Commands
{
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            // Prism's constructor rejects null and non-nullable value-type T.
            this.executeMethod = executeMethod;
        }

        public void Execute(T parameter) => executeMethod(parameter);

        protected override void Invoke(object? parameter) => executeMethod((T)parameter!);
    }
}
