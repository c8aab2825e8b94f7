using System.Xml.Serialization;

namespace Runner.Core.ProjectManagement
{
    /// <summary>
    /// A test project file (schema: Project.xsd beside this engine). Paths are relative to the
    /// project file's folder.
    /// </summary>
    [XmlRoot("Project")]
    public class ProjectInfo
    {
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Folder holding one sub-folder per target, each with its Unity test sources (test_*.c).
        /// </summary>
        [XmlAttribute]
        public string SourceDirectory { get; set; }

        /// <summary>
        /// Command lines that run a built test on the ghost (on this machine) and on the
        /// simulator; {variant}, {platform}, {target} and {test} stand for the test's.
        /// </summary>
        [XmlAttribute]
        public string GhostCommand { get; set; }

        [XmlAttribute]
        public string SimulatorCommand { get; set; }

        /// <summary>
        /// Seconds a test may run before it is stopped as timed out.
        /// </summary>
        [XmlAttribute]
        public int Timeout { get; set; } = 60;

        [XmlArrayItem("Target")]
        public TargetInfo[] Targets { get; set; }

        [XmlArrayItem("Variant")]
        public string[] Variants { get; set; }

        [XmlArrayItem("Platform")]
        public string[] Platforms { get; set; }

        /// <summary>
        /// The project file's folder, set when it is read.
        /// </summary>
        [XmlIgnore]
        public string Directory { get; set; }
    }
}
