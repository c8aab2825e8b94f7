/*
 * Receives a runner's progress reports, its final result, or an abort notice.
 */
namespace Runner
{
    public interface IRunnerCallback<T, U>
    {
        void Progress(T progress);

        void Finished(U finished);

        void Aborted();
    }
}
