/*
 * Declares a logger with six severity levels, Trace through Fatal, each taking a message and a
 * params array of objects.
 */
namespace Runner
{
    public interface ILoggerService
    {
        void Trace(string message, params object[] args);
        void Debug(string message, params object[] args);
        void Info(string message, params object[] args);
        void Warn(string message, params object[] args);
        void Error(string message, params object[] args);
        void Fatal(string message, params object[] args);
    }
}
