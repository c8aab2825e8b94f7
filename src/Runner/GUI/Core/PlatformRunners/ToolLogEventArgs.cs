using System;

namespace Runner.Core.PlatformRunners
{
    public class ToolLogEventArgs : EventArgs
    {
        /// <summary>
        /// The platform the line is about, as TestSuiteRunner passes it.
        /// </summary>
        public string ToolName { get; private set; }
        public string Data { get; private set; }

        public ToolLogEventArgs(string toolName, string data)
        {
            ToolName = toolName;
            Data = data;
        }
    }
}
