using DalrotroCore.TestFixtures;
using Runner.Core.PlatformRunners;

namespace Runner.Core.Suites
{
    public class TestSuite
    {
        /// <summary>
        /// The project's name, the root of the tests' paths.
        /// </summary>
        public string Name { get; set; }
        public TestFixture[] Tests { get; set; }
        public RunnerStore Runners { get; set; }
    }
}
