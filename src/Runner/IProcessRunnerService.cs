/*
 * Declares a service that holds a script collection, reloads it, runs a script reporting to a
 * callback, and aborts.
 */
using System.Collections.ObjectModel;

namespace Runner
{
    public interface IProcessRunnerService
    {
        ProcessRunner Runner { get; }
        ObservableCollection<Script> Scripts { get; }

        void RefreshScripts();

        void Run(Script definition, IRunnerCallback<ProcessRunnerProgress, ProcessRunnerResult> callback);

        void Abort();
    }
}
