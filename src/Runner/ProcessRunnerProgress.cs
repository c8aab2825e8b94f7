namespace Runner
{
    /// <summary>
    /// One line the process wrote to its standard output or error.
    /// </summary>
    public record ProcessRunnerProgress(string StandardOutput);
}
