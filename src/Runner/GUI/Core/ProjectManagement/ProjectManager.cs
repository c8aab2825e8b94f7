using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DalrotroCore.TestFixtures;
using Runner.Core.PlatformRunners;
using Runner.Core.Suites;
using SystemWrapper.IO;
using SystemWrapper.XML.Serialization;

namespace Runner.Core.ProjectManagement
{
    /// <summary>
    /// Only a one-line "void test...(void)" at the start of a line counts as a case. "static void
    /// test_X(void)" or a declaration split over lines is not found.
    /// </summary>
    public class ProjectManager
    {
        /// <summary>
        /// A test case as Unity's runner generator finds it: "void test_Name(void)".
        /// </summary>
        private static readonly Regex TestCase = new Regex(@"^\s*void\s+(test\w*)\s*\(\s*void\s*\)");

        private readonly FileWrap _file;
        private readonly XmlSerializerWrapper _serializer;
        private readonly RunnerStore _runners;
        private readonly FileDiscovery _discovery;

        public ProjectManager(FileWrap file, XmlSerializerWrapper serializer, RunnerStore runners, FileDiscovery discovery)
        {
            _file = file;
            _serializer = serializer;
            _runners = runners;
            _discovery = discovery;
        }

        public ProjectInfo Read(string projectFile)
        {
            var project = (ProjectInfo)_serializer.Deserialize(new StringReader(_file.ReadAllText(projectFile)));
            // The path is made full first, so SourceDirectory resolves against the project's
            // folder and not the current directory.
            project.Directory = Path.GetDirectoryName(Path.GetFullPath(projectFile));
            return project;
        }

        /// <summary>
        /// One test per test source of each target, for each variant and platform, with the test
        /// cases its source declares. The platforms' commands are taken into the runner store.
        /// </summary>
        public TestSuite CreateMasterSuite(ProjectInfo project)
        {
            // This is loaded first so the suite's Runners hold this project's commands.
            _runners.Load(project);
            string sources = Path.Combine(project.Directory, project.SourceDirectory);
            // ToList reads each source once. Left lazy, every variant and platform would read the
            // files again.
            var files = project.Targets.SelectMany(target => _discovery.FindTestFiles(Path.Combine(sources, target.Name)).Select(file => new
            {
                Target = target.Name,
                Path = Path.GetRelativePath(sources, file).Replace('\\', '/'),
                Cases = _file.ReadAllLines(file).Select(line => TestCase.Match(line)).Where(m => m.Success).Select(m => m.Groups[1].Value).ToArray()
            })).ToList();

            var tests = new List<TestFixture>();
            foreach (string variant in project.Variants)
                foreach (string platform in project.Platforms)
                    foreach (var file in files)
                        tests.Add(new TestFixture
                        {
                            Name = Path.GetFileNameWithoutExtension(file.Path),
                            Target = file.Target,
                            Variant = variant,
                            Platform = platform,
                            TestFullName = file.Path,
                            NameSpace = string.Join("\\", project.Name, variant, platform, Path.ChangeExtension(file.Path, null).Replace('/', '\\')),
                            Cases = file.Cases
                        });
            return new TestSuite { Name = project.Name, Runners = _runners, Tests = tests.ToArray() };
        }
    }
}
