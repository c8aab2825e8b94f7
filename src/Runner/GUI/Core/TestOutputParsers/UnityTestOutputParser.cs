using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Runner.Core.TestOutputParsers
{
    /// <summary>
    /// Reads the output of a Unity (C test framework) test executable:
    /// "file:line:test:PASS|FAIL|IGNORE[:message]" per case, then "N Tests N Failures N Ignored".
    /// </summary>
    public class UnityTestOutputParser
    {
        private static readonly Regex CaseLine = new Regex(@"^(.+?):(\d+):(\w+):(PASS|FAIL|IGNORE)(?::\s?(.*))?$");
        private static readonly Regex CountsLine = new Regex(@"^(\d+) Tests \d+ Failures \d+ Ignored");

        /// <summary>
        /// complete is set when the closing counts are there and count as many cases as were read.
        /// </summary>
        public TestCaseReport[] Parse(IEnumerable<string> lines, out bool complete)
        {
            var cases = new List<TestCaseReport>();
            complete = false;
            foreach (string line in lines)
            {
                Match match = CaseLine.Match(line.Trim());
                if (match.Success)
                    cases.Add(new TestCaseReport
                    {
                        FileName = match.Groups[1].Value,
                        LineNumber = int.Parse(match.Groups[2].Value),
                        TestFunction = match.Groups[3].Value,
                        Status = match.Groups[4].Value == "PASS" ? TestCaseStatus.Passed : match.Groups[4].Value == "FAIL" ? TestCaseStatus.Failed : TestCaseStatus.Ignored,
                        Message = match.Groups[5].Value
                    });
                match = CountsLine.Match(line.Trim());
                if (match.Success)
                    complete = int.Parse(match.Groups[1].Value) == cases.Count;
            }
            return cases.ToArray();
        }
    }
}
