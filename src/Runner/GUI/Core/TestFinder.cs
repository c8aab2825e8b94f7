using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalrotroCore;
using DalrotroCore.TestFixtures;
using Runner.Core.ProjectManagement;
using Runner.Core.Suites;
using SystemWrapper.IO;

namespace Runner.Core
{
    public class TestFinder
    {
        private readonly FileGlobber _globber;

        /// <summary>
        /// Filtering works on the suite already discovered, so the file wrapper is not needed.
        /// </summary>
        public TestFinder(FileWrap file, FileGlobber globber)
        {
            _globber = globber;
        }

        /// <summary>
        /// Keeps the tests inside the scope (a tree path: a test case's path keeps its test), of the
        /// named target, variant and platform, whose source matches the glob: its file name, or its
        /// path under the source folder when the glob has a separator. A name the project does not
        /// hold is an error.
        /// </summary>
        public TestSuite FilterTests(ProjectInfo project, TestSuite suite, FilterCriteria criteria)
        {
            CheckName("target", criteria.TargetName, project.Targets.Select(t => t.Name));
            CheckName("variant", criteria.VariantName, project.Variants);
            CheckName("platform", criteria.PlatformName, project.Platforms);
            string scope = criteria.FullyResolvedScope;
            string glob = criteria.Glob;
            TestFixture[] tests = suite.Tests.Where(t =>
                (string.IsNullOrEmpty(scope) || t.NameSpace == scope || t.NameSpace.StartsWith(scope + "\\") || scope.StartsWith(t.NameSpace + "\\")) &&
                Matches(criteria.TargetName, t.Target) &&
                Matches(criteria.VariantName, t.Variant) &&
                Matches(criteria.PlatformName, t.Platform) &&
                (string.IsNullOrEmpty(glob) || _globber.IsMatch(glob.IndexOfAny(new[] { '/', '\\' }) < 0 ? Path.GetFileName(t.TestFullName) : t.TestFullName, glob)))
                .ToArray();
            return new TestSuite { Name = suite.Name, Runners = suite.Runners, Tests = tests };
        }

        private static bool Matches(string wanted, string value)
        {
            return string.IsNullOrEmpty(wanted) || wanted == value;
        }

        private static void CheckName(string kind, string name, IEnumerable<string> known)
        {
            if (!string.IsNullOrEmpty(name) && !known.Contains(name))
                throw new RunnerCoreException("The project has no " + kind + " '" + name + "'.");
        }
    }
}
