using System.Collections.Generic;
using System.IO;
using DalrotroCore.TestFixtures;
using Runner.Core.ProjectManagement;
using SystemWrapper.IO;

namespace Runner.Core.PlatformRunners
{
    /// <summary>
    /// The platforms a test runs on, "ghost" and "simulator", with their commands from the project.
    /// </summary>
    public class RunnerStore
    {
        public const string Ghost = "ghost";
        public const string Simulator = "simulator";

        private readonly ProcessSpawner _spawner;
        private readonly FileWrap _file;
        private readonly Dictionary<string, string> _commands = new Dictionary<string, string>();
        private string _directory;
        private int _timeout;

        public RunnerStore(ProcessSpawner spawner, FileWrap file)
        {
            _spawner = spawner;
            _file = file;
        }

        public void Load(ProjectInfo project)
        {
            _commands[Ghost] = project.GhostCommand;
            _commands[Simulator] = project.SimulatorCommand;
            _directory = project.Directory;
            _timeout = project.Timeout;
        }

        public string GetCommand(string platform)
        {
            return _commands[platform];
        }

        /// <summary>
        /// Runs the platform's command for the test in the project's folder, adding its output to
        /// output. A program given by a path that does not exist is reported in the output instead.
        /// Returns false when the test timed out.
        /// </summary>
        public bool Run(string platform, TestFixture test, List<string> output)
        {
            string[] command = _commands[platform].Replace("{variant}", test.Variant).Replace("{platform}", test.Platform)
                .Replace("{target}", test.Target).Replace("{test}", test.Name).Split(' ', 2);
            string program = command[0];
            if (program.IndexOfAny(new[] { '/', '\\' }) >= 0)
            {
                program = Path.GetFullPath(program, _directory);
                if (!_file.Exists(program))
                {
                    output.Add(program + " not found.");
                    return true;
                }
            }
            return _spawner.Run(program, command.Length > 1 ? command[1] : string.Empty, _directory, _timeout * 1000, output);
        }
    }
}
