/*
 * Logging contract with formatted exception and success entries plus a flush.
 */
namespace Lorleno.BizTalk.Agent
{
    public interface ILogger
    {
        void Flush();
        void LogException(string format, params object[] args);
        void LogSuccess(string format, params object[] args);
    }
}
