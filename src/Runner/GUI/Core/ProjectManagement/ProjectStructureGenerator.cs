using DalrotroCore.TestFixtures;
using Runner.Core.Suites;

namespace Runner.Core.ProjectManagement
{
    public class ProjectStructureGenerator
    {
        /// <summary>
        /// Builds the tree from the tests' paths: project, variant, namespaces (platform, target
        /// and sub-folders), test, then its test cases.
        /// </summary>
        public ProjectStructure Create(TestSuite suite)
        {
            var root = new ProjectStructure { Name = suite.Name, Type = ProjectStructureType.Project };
            foreach (TestFixture test in suite.Tests)
            {
                // E.g. "Proj\debug\arm\tgt\test_a" gives variant debug, namespaces arm and tgt,
                // and test test_a.
                string[] path = test.NameSpace.Split('\\');
                ProjectStructure node = root;
                // The loop starts at 1 because the first part is the project name, which the root
                // already is.
                for (int i = 1; i < path.Length; i++)
                    node = Child(node, path[i], i == path.Length - 1 ? ProjectStructureType.Test : i == 1 ? ProjectStructureType.Variant : ProjectStructureType.Namespace);
                // A case name repeated in the source yields one node.
                foreach (string testCase in test.Cases)
                    Child(node, testCase, ProjectStructureType.TestCase);
            }
            return root;
        }

        private static ProjectStructure Child(ProjectStructure parent, string name, ProjectStructureType type)
        {
            // Same-named nodes merge, so tests sharing a folder share its node.
            ProjectStructure child = parent.Children.Find(c => c.Name == name);
            if (child == null)
            {
                child = new ProjectStructure { Name = name, Type = type };
                parent.Children.Add(child);
            }
            return child;
        }
    }
}
