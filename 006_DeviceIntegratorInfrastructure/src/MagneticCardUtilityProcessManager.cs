using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Quaratro.Common;
using Quaratro.Common.Logs;
using NLog;

namespace DeviceIntegrator.Infrastructure;

/// <summary>
/// Keeps at most one DiMagneticCardUtility process alive: starts it once, then checks every 20
/// seconds and restarts it if it has exited, until cancelled or disposed.
/// </summary>
public class MagneticCardUtilityProcessManager : IMagneticCardUtilityProcessManager, IAsyncDisposable
{
    private const string ProcessName = "DiMagneticCardUtility.exe";
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(20);
    private readonly bool _bypassUac;
    private readonly object _processManagementLock = new();
    private int _exceptionCounter;
    private CancellationTokenSource _monitorCancellationTokenSource;
    private Task _processCheckTask;

    public MagneticCardUtilityProcessManager(bool bypassUac)
    {
        _bypassUac = bypassUac;
    }

    /// <summary>
    /// Returns the first matching process, or null when none runs; any extra instances beyond the
    /// first are killed and disposed here, so the caller owns only the returned one.
    /// </summary>
    private static Process GetProcess()
    {
        // GetProcessesByName takes the name without ".exe", so the extension is stripped from
        // ProcessName.
        Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ProcessName));

        if (processes.Length == 0)
        {
            return null;
        }

        if (processes.Length > 1)
        {
            Logger.Warn("There are {0} running {1} processes. Killing excessive ones.", processes.Length, ProcessName);
            for (int i = 1; i < processes.Length; i++)
            {
                using Process exceededProcess = processes[i];
                TryKillProcess(exceededProcess);
            }
        }

        return processes[0];
    }

    /// <summary>
    /// Returns once the first start attempt and the scheduling of the check loop are done; failures
    /// are logged, never thrown to the caller.
    /// </summary>
    public Task StartAsync(CancellationToken applicationExitCancellationToken)
    {
        using var logContext = LoggingManager.SetLogFileScope(LogFile.MagneticCardUtility, "MagneticCardUtilityProcessManager::Starting");

        return Task.Factory.StartNew(() => StartInternal(applicationExitCancellationToken));
    }

    private void StartInternal(CancellationToken applicationExitCancellationToken)
    {
        try
        {
            // Created before anything else so DisposeAsync can cancel it even if startup returns
            // early.
            _monitorCancellationTokenSource = new CancellationTokenSource();

            // to stop the task when the application is closed.
            applicationExitCancellationToken.Register(() => _monitorCancellationTokenSource.Cancel());

            CancellationToken cancellationToken = _monitorCancellationTokenSource.Token;

            if (!TryGetProcessStartInfo(out ProcessStartInfo processStartInfo))
            {
                return;
            }

            Logger.Info("Starting new {0} process in working directory {1}", processStartInfo.FileName, processStartInfo.WorkingDirectory);

            // The first start happens here rather than waiting a full CheckInterval in the loop.
            StartProcess(processStartInfo, cancellationToken);

            // The async lambda makes StartNew return a Task<Task>; _processCheckTask is the outer
            // task, which completes at the first await, not when the loop ends.
            _processCheckTask = Task.Factory.StartNew(async () => await ProcessIsRunningCheckAsync(processStartInfo, cancellationToken), TaskCreationOptions.LongRunning);
        }
        catch (Exception e)
        {
            Logger.Error(e, "Exception occurred on starting the MagneticCardUtility process.");
        }
    }

    /// <summary>
    /// Expects the utility in a "DiMagneticCardUtility" folder next to the entry assembly; returns
    /// false with a null start info when the executable is missing.
    /// </summary>
    private static bool TryGetProcessStartInfo(out ProcessStartInfo processStartInfo)
    {

        string assemblyPath = Assembly.GetEntryAssembly()!.Location;
        string workingDirectory = Path.Combine(Path.GetDirectoryName(assemblyPath)!, "DiMagneticCardUtility");

        processStartInfo = new ProcessStartInfo
        {
            WorkingDirectory = workingDirectory,
            FileName = Path.Combine(workingDirectory, ProcessName),
            WindowStyle = ProcessWindowStyle.Minimized
        };

        string possibleLocation = Path.Combine(processStartInfo.WorkingDirectory, processStartInfo.FileName);
        if (!File.Exists(possibleLocation))
        {
            Logger.Error("It isn't possible to run {0}, because the file {1} doesn't exist.", processStartInfo.FileName, possibleLocation);
            processStartInfo = null;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Order matters: cancel the loop first so it cannot restart the utility, wait up to one
    /// CheckInterval for it, then kill the process.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        using var logContext = LoggingManager.SetLogFileScope(LogFile.MagneticCardUtility, "MagneticCardUtilityProcessManager::Disabling");

        try
        {
            Logger.Debug("Disabling MagneticCardUtilityProcessManager if running");
            _monitorCancellationTokenSource?.Cancel();

            // Allow some time for the cancellation signal to propagate.
            if (_processCheckTask != null)
            {
                Task exitedTask = await Task.WhenAny(_processCheckTask, Task.Delay(CheckInterval));
                if (exitedTask != _processCheckTask)
                {
                    Logger.Error("Failed to exit MagneticCardUtilityProcessManager checker task.");
                }
            }

            TryStopProcess();

            _monitorCancellationTokenSource?.Dispose();
            _processCheckTask?.Dispose();
            _processCheckTask = null;

            Logger.Info("Dispose finished");
        }
        catch (Exception e)
        {
            Logger.Error(e, "Exception occurred on disposing the MagneticCardUtility process manager.");
        }
    }

    /// <summary>
    /// Loops until cancelled; a cancellation during the delay ends it quietly, any other exception
    /// ends the loop for good after logging.
    /// </summary>
    private async Task ProcessIsRunningCheckAsync(ProcessStartInfo processStartInfo, CancellationToken cancellationToken)
    {
        using var logContext = LoggingManager.SetActionScope("HealthChecking");

        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                using Process process = GetProcess();

                if (!IsProcessRunning(process))
                {
                    StartProcess(processStartInfo, cancellationToken);
                }

                await Task.Delay(CheckInterval, cancellationToken);
            }
        }
        catch (Exception e)
        {
            if (e.IsTaskCancelledException())
            {
                Logger.Debug("The process check task exited.");
                return;
            }

            Logger.Error(e, "Unhandled error occurred when running the MagneticCardUtility process check task");
        }
    }

    /// <summary>
    /// Locked so the check loop and TryStopProcess never start and kill at the same time; the
    /// running and cancellation checks are repeated inside the lock for that reason.
    /// </summary>
    private void StartProcess(ProcessStartInfo processStartInfo, CancellationToken cancellationToken)
    {
        lock (_processManagementLock)
        {
            using Process process = GetProcess();

            if (IsProcessRunning(process))
            {
                Logger.Trace("The {0} process is running", processStartInfo.FileName);
                return;
            }

            // Checked after the running test so a cancellation arriving during shutdown does not
            // bring the utility back.
            if (cancellationToken.IsCancellationRequested)
            {
                // Incoming cancellation signal. It doesn't make sense to start the process at this point.
                return;
            }

            Logger.Debug("The {0} process is not running, trying to start...", processStartInfo.FileName);

            try
            {
                if (_bypassUac)
                {
                    // Allows to run the hardware emulator without administrator privileges.
                    Logger.Debug("Starting magnetic card utility process with UAC by pass");
                    using Process bypassProcess = ApplicationLoader.StartProcessAndBypassUac(processStartInfo);
                    Logger.Info("Magnetic card utility started with UAC by pass with PID {0}", bypassProcess.Id);
                }
                else
                {
                    using var startProcess = new Process { StartInfo = processStartInfo };
                    startProcess.Start();
                    Logger.Info("Magnetic card utility started with PID {0}", startProcess.Id);
                }
            }
            catch (Exception e)
            {
                // Only the first three failures of each 200-attempt cycle are logged, so a
                // permanently failing start does not flood the log every 20 seconds.
                if (_exceptionCounter < 3)
                {
                    Logger.Error(e, "Failed to start process {0}", processStartInfo.FileName);
                }

                _exceptionCounter++;
                if (_exceptionCounter == 200)
                {
                    _exceptionCounter = 0;
                }
            }
        }
    }

    private void TryStopProcess()
    {
        lock (_processManagementLock)
        {
            using Process process = GetProcess();

            if (!IsProcessRunning(process))
            {
                Logger.Debug("The {0} process is already stopped.", ProcessName);
                return;
            }

            if (!TryKillProcess(process))
            {
                Logger.Debug("Failed to kill the {0} process.", ProcessName);
                return;
            }

            Logger.Debug("Waiting for {0} process to exit.", ProcessName);
            // Waits at most 10 seconds; the result is not checked, so a process still exiting is
            // left as is.
            process.WaitForExit((int)TimeSpan.FromSeconds(10).TotalMilliseconds);
        }
    }

    private static bool IsProcessRunning(Process process)
    {
        return process != null && !process.HasExited;
    }

    /// <summary>
    /// Never throws: access denial, an already exited process and any other error all yield false.
    /// </summary>
    private static bool TryKillProcess(Process process)
    {
        try
        {
            process.Kill();
            Logger.Info("Killed {0} process with PID {1}", process.ProcessName, process.Id);
            return true;
        }
        catch (System.ComponentModel.Win32Exception e)
        {
            Logger.Warn(e, "Exception occurred on stopping process {0} with PID {1}", process.ProcessName, process.Id);
            return false;
        }
        catch (InvalidOperationException e)
        {
            Logger.Warn(e, "Exception occurred on stopping process {0} with PID {1}", process.ProcessName, process.Id);
            return false;
        }
        catch (Exception e)
        {
            Logger.Error(e, "Exception occurred on stopping process {0} with PID {1}", process.ProcessName, process.Id);
            return false;
        }
    }
}
