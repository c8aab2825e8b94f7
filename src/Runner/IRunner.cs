/*
 * Declares a generic run and abort contract with a callback, plus the four states a runner
 * reports.
 */
namespace Runner
{
    public interface IRunner<T, U, V>
    {
        void Run(T parameter, IRunnerCallback<U, V> callback);

        void Abort();

        public RunnerState State { get; }
    }

    public enum RunnerState
    {
        Ready,
        InProgress,
        Finished,
        Aborted
    }
}
