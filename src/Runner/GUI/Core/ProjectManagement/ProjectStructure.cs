using System.Collections.Generic;

namespace Runner.Core.ProjectManagement
{
    public class ProjectStructure
    {
        public string Name { get; set; }
        public ProjectStructureType Type { get; set; }
        /// <summary>
        /// Names are unique among siblings; ProjectStructureGenerator merges by name.
        /// </summary>
        public List<ProjectStructure> Children { get; } = new List<ProjectStructure>();
    }
}
