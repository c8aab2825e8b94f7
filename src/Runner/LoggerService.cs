using System;

namespace Runner
{
    /// <summary>
    /// Writes to the trace listeners (the debugger's output by default). A message without
    /// arguments is written as it is, so script output with braces needs no escaping.
    /// </summary>
    public class LoggerService : ILoggerService
    {
        public void Trace(string message, params object[] args) => write("TRACE", message, args);
        public void Debug(string message, params object[] args) => write("DEBUG", message, args);
        public void Info(string message, params object[] args) => write("INFO", message, args);
        public void Warn(string message, params object[] args) => write("WARN", message, args);
        public void Error(string message, params object[] args) => write("ERROR", message, args);
        public void Fatal(string message, params object[] args) => write("FATAL", message, args);

        private static void write(string level, string message, object[] args)
        {
            System.Diagnostics.Trace.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level} {(args.Length == 0 ? message : string.Format(message, args))}");
        }
    }
}
