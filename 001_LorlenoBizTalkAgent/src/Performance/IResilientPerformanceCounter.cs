/*
 * Contract for a counter at a fixed path, read through a success flag and closable.
 */
namespace Lorleno.BizTalk.Agent.Performance
{
    public interface IResilientPerformanceCounter
    {
        PerformanceCounterPath Path { get; }
        void Close();
        bool NextValue(out float value);
    }
}
