/*
 * Applies Windows service settings for DeviceIntegratorService by running sc commands through
 * hidden cmd.exe processes: recovery actions and a delayed automatic start, each only when its
 * flag in the injected settings is on. ConfigureServiceAsync runs the two steps in order on a
 * background task. Each command is started with its standard output and error streamed into the
 * system process log, then waited on for up to 30 seconds. Failures at every level are logged
 * instead of being passed to the caller.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration;
using NLog;

namespace DeviceIntegrator
{
    public class ServiceConfigurator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Seconds of failure-free running before sc resets the failure count; one hour gives
        /// "3600", formatted without decimals because sc takes whole numbers.
        /// </summary>
        private static readonly string ErrorFreePeriod = TimeSpan.FromHours(1).TotalSeconds.ToString("0");
        /// <summary>
        /// Delay before each restart, in milliseconds: ten seconds gives "10000".
        /// </summary>
        private static readonly string ResetServiceAfter = TimeSpan.FromSeconds(10).TotalMilliseconds.ToString("0");
        /// <summary>
        /// Maximum wait for each cmd.exe process, in milliseconds (30 seconds).
        /// </summary>
        private const int CmdCommandTimeout = 30 * 1000;

        private readonly IDeviceIntegratorServiceConfigurationSettings _deviceIntegratorServiceConfigurationSettings;

        public ServiceConfigurator(IDeviceIntegratorServiceConfigurationSettings deviceIntegratorServiceConfigurationSettings)
        {
            _deviceIntegratorServiceConfigurationSettings = deviceIntegratorServiceConfigurationSettings;
        }

        public Task ConfigureServiceAsync()
        {
            // The steps still run one after another because each is awaited inside the lambda, and
            // the lambda's own catch keeps their exceptions out of the returned task.
            return Task.Factory.StartNew(async () =>
            {
                try
                {
                    if (_deviceIntegratorServiceConfigurationSettings.SetServiceRecovery)
                    {
                        Logger.Debug("Setting the service recovery options");

                        await SetRecoveryOptionsAsync();
                    }

                    if (_deviceIntegratorServiceConfigurationSettings.SetServiceStartupMode)
                    {
                        Logger.Debug("Setting the service startup as Automatic - Delayed");

                        await SetAutomaticDelayedStartAsync();
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Exception occurred on service configuration");
                }
            });
        }

        private static Task SetRecoveryOptionsAsync()
        {
            // With the constants this becomes sc failure "DeviceIntegratorService" reset= 3600
            // actions= restart/10000/restart/10000//, so the first two failures each restart the
            // service after ten seconds; sc requires the space after each "=".
            var command = $"sc failure \"DeviceIntegratorService\" reset= {ErrorFreePeriod} actions= restart/{ResetServiceAfter}/restart/{ResetServiceAfter}//";

            return ExecuteExeCmdProcessAsync(command);
        }

        private static Task SetAutomaticDelayedStartAsync()
        {
            var command = "sc config \"DeviceIntegratorService\" start= delayed-auto";

            return ExecuteExeCmdProcessAsync(command);
        }

        private static Task ExecuteExeCmdProcessAsync(string command)
        {
            return Task.Factory.StartNew(() =>
            {
                using (LoggingManager.SetLogFileScope(LogFile.SysProcess, "ServiceConfiguration:CMD"))
                {
                    try
                    {
                        using (var process = ExecuteCmdProcess(command))
                        {
                            // On timeout the error is logged and the method returns without the
                            // completion entry; the using block still disposes the Process object.
                            if (!process.WaitForExit(CmdCommandTimeout))
                            {
                                Logger.Error("Process executing cmd.exe command didn't exit successfully. Command: '{0}'.", command);

                                return;
                            }

                            Logger.Info("CMD.exe command finished. Command: '{0}'.", command);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Exception occurred on executing cmd.exe. Command: '{0}'.", command);
                    }
                }
            });
        }

        /// <summary>
        /// The output handlers are attached before Start, and BeginOutputReadLine and
        /// BeginErrorReadLine are called after it. Reading both redirected streams asynchronously
        /// keeps a full pipe from stalling the child while WaitForExit waits.
        /// </summary>
        private static Process ExecuteCmdProcess(string cmd)
        {
            var process = new Process
            {
                StartInfo =
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = @"cmd.exe",
                    Arguments = "/C " + cmd,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                },
                EnableRaisingEvents = false
            };

            Logger.ForDebugEvent()
                .Message("Executing: {0} {1}", process.StartInfo.FileName, process.StartInfo.Arguments)
                .SetLogFileScope(LogFile.SysProcess, "ServiceConfiguration:CMD")
                .Log();

            process.OutputDataReceived += OnProcessOutputDataReceived;
            process.ErrorDataReceived += OnProcessErrorDataReceived;

            process.Start();

            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            return process;
        }

        private static void OnProcessOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null Data marks the end of the stream and an empty line carries nothing, so both
            // are skipped.
            if (string.IsNullOrEmpty(e.Data))
            {
                return;
            }

            Logger.ForInfoEvent()
                .Message("[CMD] SC.exe outputted: " + e.Data)
                .SetLogFileScope(LogFile.SysProcess, "ServiceConfiguration:CMD")
                .Log();
        }

        private static void OnProcessErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Data))
            {
                return;
            }

            Logger.ForErrorEvent()
                .Message("[CMD] outputted: " + e.Data)
                .SetLogFileScope(LogFile.SysProcess, "ServiceConfiguration::CMD")
                .Log();
        }
    }
}
