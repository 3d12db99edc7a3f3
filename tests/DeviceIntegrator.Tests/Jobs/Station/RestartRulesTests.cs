using System.Collections.Generic;
using System.Diagnostics;
using DeviceIntegrator.Infrastructure.ApplicationManager;
using DeviceIntegrator.Infrastructure.Wrappers.Process;
using SignalRHost.Configuration.Handlers;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Station
{
    public sealed class RestartRulesTests
    {
        private sealed class RecordingProcessManager : IProcessManager
        {
            public List<string> Started { get; } = new();
            public IProcess Create(string path, string separator = " ", params string[] args) => null;
            /// <summary>
            /// Only this overload records a start; the restart handlers are expected to start their
            /// process through it.
            /// </summary>
            public IProcess Create(ProcessStartInfo info) { Started.Add(info.FileName + " " + info.Arguments); return null; }
            public bool IsProcessRunning(string processName) => false;
        }

        [Theory]
        [InlineData(ApplicationHostType.Service, "cmd.exe /C net stop DeviceIntegratorService & net start DeviceIntegratorService")]
        [InlineData(ApplicationHostType.Console, null)]
        public void RestartApplication_RestartsTheServiceByItsName_AndNothingInTheConsole(ApplicationHostType hostType, string expected)
        {
            var host = new DiApplicationHost(hostType);
            var processes = new RecordingProcessManager();
            // Both handlers are given for each host type; only the service one may start a
            // process.
            new RestartApplicationHandler(new IRestartHandler[] { new ServiceRestartHandler(host, processes), new ConsoleRestartHandler(host) }).Handle();

            // In console mode nothing is started at all.
            Assert.Equal(expected == null ? new string[0] : new[] { expected }, processes.Started);
        }
    }
}
