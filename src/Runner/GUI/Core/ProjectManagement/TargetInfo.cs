using System.Xml.Serialization;

namespace Runner.Core.ProjectManagement
{
    public class TargetInfo
    {
        /// <summary>
        /// Also the name of the target's folder under the project's source folder.
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }
    }
}
