namespace Runner.Core.TestOutputParsers
{
    public class TestCaseReport
    {
        public string FileName { get; set; }
        public int LineNumber { get; set; }
        public string Message { get; set; }
        public TestCaseStatus Status { get; set; }
        /// <summary>
        /// The platform the case ran on: "ghost" or "simulator".
        /// </summary>
        public string Tag { get; set; }
        public string TestFunction { get; set; }
    }
}
