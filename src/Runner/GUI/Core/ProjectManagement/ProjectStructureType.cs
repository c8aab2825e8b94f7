namespace Runner.Core.ProjectManagement
{
    /// <summary>
    /// Same order as the GUI's TreeNodeType, which is cast from it.
    /// </summary>
    public enum ProjectStructureType
    {
        Project,
        Variant,
        Namespace,
        Test,
        TestCase
    }
}
