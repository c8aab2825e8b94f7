namespace Runner.Core.TestOutputParsers
{
    /// <summary>
    /// In rising severity: the GUI raises a parent's status with '>'.
    /// </summary>
    public enum CompositeTestStatus
    {
        Unknown,
        Passed,
        Ignored,
        Inconclusive,
        Timedout,
        Failed
    }
}
