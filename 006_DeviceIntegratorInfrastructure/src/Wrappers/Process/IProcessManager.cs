using System.Diagnostics;

namespace DeviceIntegrator.Infrastructure.Wrappers.Process
{
    public interface IProcessManager
    {
        /// <summary>
        /// separator goes with args and is a space unless given. The ProcessStartInfo overload
        /// takes the full start settings.
        /// </summary>
        IProcess Create(string path, string separator = " ", params string[] args);

        IProcess Create(ProcessStartInfo info);

        bool IsProcessRunning(string processName);
    }
}
