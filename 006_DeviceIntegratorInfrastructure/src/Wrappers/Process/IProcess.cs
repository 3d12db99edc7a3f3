/*
 * Abstracts an operating-system process so callers can read its identity and exit state, wait for
 * it, kill it and subscribe to its exit through one interface.
 */
using System;

namespace DeviceIntegrator.Infrastructure.Wrappers.Process
{
    public interface IProcess : IDisposable
    {
        int BasePriority { get; }
        int ExitCode { get; }
        public DateTime ExitTime { get; }
        int HandleCount { get; }
        int Id { get; }
        string MachineName { get; }
        string ProcessName { get; }
        bool EnableRaisingEvents { get; set; }

        /// <summary>
        /// A method rather than a property, unlike the other state members.
        /// </summary>
        bool HasExited();

        void Close();

        bool WaitForExit(int milliseconds);

        event EventHandler Exited;

        void Kill();
    }
}
