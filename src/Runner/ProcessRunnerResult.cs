/*
 * Carries the integer exit code of one process run.
 */
namespace Runner
{
    public record ProcessRunnerResult(int ExitCode);
}
