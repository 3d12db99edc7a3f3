using System;
using System.IO;
using System.Reflection;
using System.Threading;
using DeviceIntegrator.Infrastructure.Logs;
using Xunit;

namespace DeviceIntegrator.Tests.Infrastructure
{
    public class LogsMaintenanceTests
    {
        /// <summary>
        /// The step of a maintenance pass that removes the flat log files beside the logs folder (the pass
        /// itself starts two minutes after the program).
        /// </summary>
        [Fact]
        public void MaintenancePass_RemovesTheObsoleteFlatLogFiles_BesideTheLogsFolder()
        {
            var parent = Path.Combine(Path.GetTempPath(), "logs-" + Guid.NewGuid().ToString("N"));
            var logsFolder = Directory.CreateDirectory(Path.Combine(parent, "DeviceIntegrator")).FullName;
            try
            {
                foreach (var name in new[] { "DeviceIntegrator.log", "DeviceIntegrator_2026-01-01.log", "Other.log" })
                    File.WriteAllText(Path.Combine(parent, name), "log");

                typeof(LogsMaintenanceService).GetMethod("RemoveObsoleteLogFiles", BindingFlags.NonPublic | BindingFlags.Static)!
                    .Invoke(null, new object[] { logsFolder, CancellationToken.None });

                Assert.Equal(new[] { Path.Combine(parent, "Other.log") }, Directory.GetFiles(parent));
            }
            finally
            {
                Directory.Delete(parent, true);
            }
        }
    }
}
