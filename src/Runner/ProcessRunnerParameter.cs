/*
 * An optional directory, a command and its arguments for one process run.
 */
namespace Runner
{
    public record ProcessRunnerParameter(string? Directory, string Command, string[] Arguments);
}
