// Stand-in for SystemWrapper's DirectoryWrap: hands on to System.IO.Directory.
using System.IO;

namespace SystemWrapper.IO
{
    public class DirectoryWrap
    {
        public string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.GetFiles(path, searchPattern, searchOption);
        }
    }
}
