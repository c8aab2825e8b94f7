using SystemWrapper.IO;

namespace Runner.Core.Suites
{
    public class XMLReportFileGenerator
    {
        private readonly SuiteReportToXMLFormatter _formatter;
        private readonly FileWrap _file;

        public XMLReportFileGenerator(SuiteReportToXMLFormatter formatter, FileWrap file)
        {
            _formatter = formatter;
            _file = file;
        }

        /// <summary>
        /// Called after every finished run; writes the report only when the settings ask for it.
        /// </summary>
        public void CreateXMLFile(TestSuiteReport report, TestExecutionSettings settings, TestSuite suite)
        {
            if (settings.CreateXMLReport)
                _file.WriteAllLines(settings.XMLReportFileName, new[] { _formatter.Format(report, suite).ToString() });
        }
    }
}
