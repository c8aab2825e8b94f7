/*
 * Tests project loading, the project tree and test filtering on the example project kept under the
 * GUI source folder. Engine builds a ProjectManager on real file, process and XML wrappers. It
 * reads a project file into a ProjectInfo and a master TestSuite, and it filters a suite with a
 * TestFinder; TestRunnerRunTests uses it as well. The example has a math test and a text test
 * under Debug and Release on x86, so the master suite holds four tests, each with a NameSpace of
 * the form Project\Variant\Platform\Target\test.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using DalrotroCore;
using Runner.Core;
using Runner.Core.PlatformRunners;
using Runner.Core.ProjectManagement;
using Runner.Core.Suites;
using SystemWrapper.IO;
using SystemWrapper.XML.Serialization;
using Xunit;

namespace Tests.TestRunnerGui
{
    /// <summary>
    /// The engine, joined as the GUI's CoreServices joins it.
    /// </summary>
    internal static class Engine
    {
        /// <summary>
        /// CallerFilePath gives this source file's compile-time path, so the GUI folder is found
        /// from the source tree (two levels up, then src/Runner/GUI) rather than from the build
        /// output.
        /// </summary>
        public static readonly string GuiFolder = Path.GetFullPath(Path.Combine(SourceFolder(), "..", "..", "src", "Runner", "GUI"));

        public static ProjectManager NewProjectManager()
        {
            var xs = new XmlSerializerWrapper();
            // TargetInfo is passed as an extra type so the serializer can read the targets inside
            // a ProjectInfo.
            xs.NewXMLSerializer(typeof(ProjectInfo), new Type[] { typeof(TargetInfo) });
            return new ProjectManager(new FileWrap(), xs, new RunnerStore(new ProcessSpawner(), new FileWrap()), new FileDiscovery(new DirectoryWrap()));
        }

        public static TestSuite Load(string projectFile, out ProjectInfo project)
        {
            ProjectManager manager = NewProjectManager();
            project = manager.Read(projectFile);
            return manager.CreateMasterSuite(project);
        }

        public static TestSuite Filter(ProjectInfo project, TestSuite suite, FilterCriteria criteria)
        {
            return new TestFinder(new FileWrap(), new FileGlobber()).FilterTests(project, suite, criteria);
        }

        private static string SourceFolder([CallerFilePath] string file = null)
        {
            return Path.GetDirectoryName(file);
        }
    }

    public class TestRunnerProjectTests
    {
        private readonly ProjectInfo project;
        private readonly TestSuite suite;

        public TestRunnerProjectTests()
        {
            suite = Engine.Load(Path.Combine(Engine.GuiFolder, "Example", "Example.testproject.xml"), out project);
        }

        [Fact]
        public void LoadsTheExampleAndBuildsItsTree()
        {
            Assert.Equal(new[] { "math", "text" }, project.Targets.Select(t => t.Name));
            Assert.Equal(4, suite.Tests.Length);

            // The tree goes root, then variant, then a platform namespace, a target namespace, the
            // test, and finally its test cases.
            ProjectStructure root = new ProjectStructureGenerator().Create(suite);
            Assert.Equal("Example", root.Name);
            Assert.Equal(new[] { "Debug", "Release" }, root.Children.Select(c => c.Name));
            ProjectStructure x86 = root.Children[0].Children.Single();
            ProjectStructure test = x86.Children[0].Children.Single();
            Assert.Equal(new[] { ProjectStructureType.Variant, ProjectStructureType.Namespace, ProjectStructureType.Namespace, ProjectStructureType.Test },
                new[] { root.Children[0].Type, x86.Type, x86.Children[0].Type, test.Type });
            Assert.Equal("test_add", test.Name);
            Assert.Equal(new[] { "test_AddsPositives", "test_AddsNegatives" }, test.Children.Select(c => c.Name));
            Assert.All(test.Children, c => Assert.Equal(ProjectStructureType.TestCase, c.Type));
            Assert.Equal("Example\\Debug\\x86\\math\\test_add", suite.Tests[0].NameSpace);
        }

        private string[] Filter(FilterCriteria criteria)
        {
            return Engine.Filter(project, suite, criteria).Tests.Select(t => t.NameSpace).ToArray();
        }

        [Fact]
        public void ScopeKeepsTheTestsBelowItOrTheTestOfACase()
        {
            Assert.Equal(new[] { "Example\\Release\\x86\\math\\test_add", "Example\\Release\\x86\\text\\test_upper" },
                Filter(new FilterCriteria { FullyResolvedScope = "Example\\Release" }));
            Assert.Equal(new[] { "Example\\Debug\\x86\\math\\test_add" },
                Filter(new FilterCriteria { FullyResolvedScope = "Example\\Debug\\x86\\math\\test_add\\test_AddsNegatives" }));
            // Scope matches whole path segments, so "mat" is a prefix of "math" yet keeps nothing.
            // A case-level scope keeps its test, and an empty scope keeps all four.
            Assert.Empty(Filter(new FilterCriteria { FullyResolvedScope = "Example\\Debug\\x86\\mat" }));
            Assert.Equal(4, Filter(new FilterCriteria { FullyResolvedScope = string.Empty }).Length);
        }

        [Fact]
        public void TargetVariantAndPlatformCombine()
        {
            Assert.Equal(new[] { "Example\\Release\\x86\\text\\test_upper" },
                Filter(new FilterCriteria { TargetName = "text", VariantName = "Release", PlatformName = "x86" }));
        }

        [Fact]
        public void GlobMatchesTheFileNameOrWithASeparatorThePath()
        {
            // Without a separator the glob matches the file name and ignores case; with one it
            // matches the path. Each match counts twice, once per variant, and "test_add" without
            // its .c matches nothing.
            Assert.Equal(2, Filter(new FilterCriteria { Glob = "TEST_UP*" }).Length);
            Assert.Equal(2, Filter(new FilterCriteria { Glob = "**/test_upper.c" }).Length);
            Assert.Equal(2, Filter(new FilterCriteria { Glob = "m*/test_?dd.c" }).Length);
            Assert.Empty(Filter(new FilterCriteria { Glob = "test_add" }));
        }

        [Fact]
        public void AnUnknownNameIsTheUsersError()
        {
            // An unknown platform surfaces as a RunnerCoreException that names it.
            var error = Assert.Throws<RunnerCoreException>(() => Filter(new FilterCriteria { PlatformName = "arm" }));
            Assert.Contains("platform 'arm'", error.Message);
        }
    }
}
