/*
 * Names the node kinds a view-model tree tells apart, from Project through TestCase.
 */
using Runner.Core.PlatformRunners;

namespace Runner.GUI.ViewModels
{
    public enum TreeNodeType
    {
        Project,
        Variant,
        Namespace,
        Test,
        TestCase
    }
}
