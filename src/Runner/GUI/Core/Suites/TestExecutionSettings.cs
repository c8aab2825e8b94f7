namespace Runner.Core.Suites
{
    public class TestExecutionSettings
    {
        /// <summary>
        /// With neither set, each test runs nowhere and its status stays Unknown.
        /// </summary>
        public bool RunOnGhost { get; set; }
        public bool RunOnSimulator { get; set; }
        public bool CreateXMLReport { get; set; }
        public string XMLReportFileName { get; set; }
    }
}
