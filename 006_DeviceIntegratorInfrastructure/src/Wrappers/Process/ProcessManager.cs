/*
 * Starts and looks up processes through System.Diagnostics.Process and returns each one wrapped in
 * a ProcessProxy, so callers only see IProcess. Lookups by name or machine are turned into lists
 * at call time, so they hold a snapshot rather than a live query. KillAllWithName and
 * IsProcessRunning build on GetProcessesByName and see that snapshot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Infrastructure.Wrappers.Process
{
    [Dependency]
    public sealed class ProcessManager : IProcessManager
    {
        /// <summary>
        /// Arguments are joined with the separator into one command-line string: args "a" and "b"
        /// with the default separator give "a b", and no args give an empty argument string.
        /// </summary>
        public IProcess Create(string path, string separator = " ", params string[] args)
        {
            return new ProcessProxy(System.Diagnostics.Process.Start(path, string.Join(separator, args)));
        }

        public IProcess Create(ProcessStartInfo info)
        {
            return new ProcessProxy(System.Diagnostics.Process.Start(info));
        }

        public IProcess GetProcessById(int processId)
        {
            return new ProcessProxy(System.Diagnostics.Process.GetProcessById(processId));
        }

        public IEnumerable<IProcess> GetProcessesByName(string processName)
        {
            return System.Diagnostics.Process.GetProcessesByName(processName).Select(x => new ProcessProxy(x)).ToList();
        }

        public IEnumerable<IProcess> GetProcessesByName(string processName, string machineName)
        {
            return System.Diagnostics.Process.GetProcessesByName(processName, machineName).Select(x => new ProcessProxy(x)).ToList();
        }

        public IEnumerable<IProcess> GetAllProcesses()
        {
            return System.Diagnostics.Process.GetProcesses().Select(x => new ProcessProxy(x)).ToList();
        }

        public IEnumerable<IProcess> GetAllProcessesFromMachine(string machineName)
        {
            return System.Diagnostics.Process.GetProcesses(machineName).Select(x => new ProcessProxy(x)).ToList();
        }

        /// <summary>
        /// Stops at the first process whose Kill throws and returns false without trying the
        /// remaining matches. It returns true when every match was killed or when none matched.
        /// </summary>
        public bool KillAllWithName(string processName)
        {
            var processes = GetProcessesByName(processName);

            foreach (var process in processes)
            {
                try
                {
                    process.Kill();
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when at least one process with that name exists at the moment of the call.
        /// </summary>
        public bool IsProcessRunning(string processName)
        {
            return GetProcessesByName(processName).Any();
        }
    }
}
