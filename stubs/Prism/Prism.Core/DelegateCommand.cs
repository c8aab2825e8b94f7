// Stand-in for Prism.Commands.DelegateCommand (Prism library).
using System;

namespace Prism.Commands
{
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action executeMethod;

        public DelegateCommand(Action executeMethod)
        {
            // Prism throws ArgumentNullException on null, but this stub does not.
            this.executeMethod = executeMethod;
        }

        public void Execute() => executeMethod();

        protected override void Invoke(object? parameter) => executeMethod();
    }
}
