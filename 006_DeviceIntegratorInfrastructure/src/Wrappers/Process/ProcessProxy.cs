/*
 * Adapts a System.Diagnostics.Process to IProcess by forwarding every member to the wrapped
 * instance, and disposes that instance in Dispose. It keeps no state beyond that reference, so
 * each read reflects the live process.
 */
using System;
using System.Diagnostics;

namespace DeviceIntegrator.Infrastructure.Wrappers.Process
{
    public sealed class ProcessProxy : IProcess, IDisposable
    {
        private readonly System.Diagnostics.Process _process;


        /// <summary>
        /// Handlers attach directly to the wrapped process's event, which fires only while
        /// EnableRaisingEvents is true.
        /// </summary>
        public event EventHandler Exited
        {
            add => _process.Exited += value;
            remove => _process.Exited -= value;
        }

        public ProcessProxy(System.Diagnostics.Process process)
        {
            _process = process;
        }

        public int BasePriority => _process.BasePriority;
        public int ExitCode => _process.ExitCode;
        public DateTime ExitTime => _process.ExitTime;
        public int HandleCount => _process.HandleCount;
        public int Id => _process.Id;
        public string MachineName => _process.MachineName;
        public string ProcessName => _process.ProcessName;

        public bool EnableRaisingEvents
        {
            get => _process.EnableRaisingEvents;
            set => _process.EnableRaisingEvents = value;
        }

        /// <summary>
        /// Reads the process's HasExited property on every call, so the answer can change between
        /// calls.
        /// </summary>
        public bool HasExited()
        {
            return _process.HasExited;
        }

        public void Close()
        {
            _process.Close();
        }

        public bool WaitForExit(int milliseconds)
        {
            return _process.WaitForExit(milliseconds);
        }

        public void Kill()
        {
            _process.Kill();
        }

        public void Dispose()
        {
            _process.Dispose();
        }
    }
}
