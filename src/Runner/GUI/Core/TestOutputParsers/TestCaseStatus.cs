namespace Runner.Core.TestOutputParsers
{
    /// <summary>
    /// In rising severity, as CompositeTestStatus, whose names it shares.
    /// </summary>
    public enum TestCaseStatus
    {
        Unknown,
        Passed,
        Ignored,
        Timedout,
        Failed
    }
}
