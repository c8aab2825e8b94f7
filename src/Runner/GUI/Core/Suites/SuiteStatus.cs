namespace Runner.Core.Suites
{
    /// <summary>
    /// The worst test status so far; same order as CompositeTestStatus.
    /// </summary>
    public enum SuiteStatus
    {
        Unknown,
        Passed,
        Ignored,
        Inconclusive,
        Timedout,
        Failed
    }
}
