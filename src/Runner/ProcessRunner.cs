using System.Diagnostics;
using System.Threading.Tasks;

namespace Runner
{
    /// <summary>
    /// Runs one process for one run: each output line goes to callback.Progress, then the run ends
    /// in Finished with the exit code or in Aborted. Start failures throw from Run.
    /// </summary>
    public class ProcessRunner : IRunner<ProcessRunnerParameter, ProcessRunnerProgress, ProcessRunnerResult>
    {
        private Process? process;

        public RunnerState State { get; private set; } = RunnerState.Ready;

        public void Run(ProcessRunnerParameter parameter, IRunnerCallback<ProcessRunnerProgress, ProcessRunnerResult> callback)
        {
            var process = new Process
            {
                // The arguments make one command line, which the started program splits again; this is
                // what turns the tripled quotes of {parametersJson} back into plain ones.
                StartInfo = new ProcessStartInfo(parameter.Command, string.Join(" ", parameter.Arguments))
                {
                    WorkingDirectory = parameter.Directory,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                },
            };
            // Output and error lines arrive on separate threads; the lock hands them on one at a time.
            DataReceivedEventHandler received = (sender, e) =>
            {
                if (e.Data != null)
                {
                    lock (process)
                    {
                        callback.Progress(new ProcessRunnerProgress(e.Data));
                    }
                }
            };
            process.OutputDataReceived += received;
            process.ErrorDataReceived += received;
            process.Start();
            this.process = process;
            State = RunnerState.InProgress;
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            Task.Run(() =>
            {
                // Without a timeout, WaitForExit also waits until all output has been handed on.
                process.WaitForExit();
                if (State == RunnerState.Aborted)
                {
                    callback.Aborted();
                    return;
                }
                State = RunnerState.Finished;
                callback.Finished(new ProcessRunnerResult(process.ExitCode));
            });
        }

        public void Abort()
        {
            State = RunnerState.Aborted;
            process?.Kill(true);
        }
    }
}
