using System;

namespace Runner.Core
{
    /// <summary>
    /// An error whose message is meant for the user.
    /// </summary>
    public class RunnerCoreException : Exception
    {
        public RunnerCoreException(string message) : base(message)
        {
        }
    }
}
