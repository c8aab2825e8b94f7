using System;
using System.IO;
using System.Linq;
using SystemWrapper.IO;

namespace Runner.Core.ProjectManagement
{
    public class FileDiscovery
    {
        private readonly DirectoryWrap _directory;

        public FileDiscovery(DirectoryWrap directory)
        {
            _directory = directory;
        }

        /// <summary>
        /// The Unity test sources (test_*.c) under the folder and its sub-folders, in name order.
        /// </summary>
        public string[] FindTestFiles(string folder)
        {
            return _directory.GetFiles(folder, "test_*.c", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }
    }
}
