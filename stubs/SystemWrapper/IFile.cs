// Stand-in for SystemInterface's IFile: the file calls the test runner makes.
namespace SystemInterface.IO
{
    public interface IFile
    {
        bool Exists(string path);
        string[] ReadAllLines(string path);
        void WriteAllLines(string path, string[] contents);
    }
}
