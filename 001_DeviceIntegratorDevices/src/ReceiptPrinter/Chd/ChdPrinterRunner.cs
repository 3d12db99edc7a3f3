/*
 * Restarts the external printer driver. It kills every running process named chd_fdrv, then starts
 * run.bat from ExecPath with no window and writes each line of its standard output to the debug
 * log. Any exception is logged and swallowed, so callers get no sign of failure.
 */
using System;
using System.Diagnostics;
using System.IO.Abstractions;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Chd;

public class ChdPrinterRunner
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly ChdPrinterSettings _chdPrinterSettings;
    private readonly IFileSystem _fileSystem;

    public ChdPrinterRunner(ChdPrinterSettings chdPrinterSettings, IFileSystem fileSystem)
    {
        Logger.Debug("CHdPrinter: runner initialization");
        _chdPrinterSettings = chdPrinterSettings;
        _fileSystem = fileSystem;
    }

    public void ReinitializeChdPrinterProcess()
    {
        try
        {
            // zamknij wszystkie procesy o nazwie "chd_fdrv"
            foreach (var process in Process.GetProcessesByName("chd_fdrv"))
            {
                Logger.Info($"Zamykanie procesu: {process.Id}");
                // Kill does not wait for the process to exit, so the new process can start while
                // an old one is still shutting down.
                process.Kill();
                Logger.Info($"Proces {process.Id}zamknięty");
            }

            // uruchom proces
            var info = _fileSystem.Path.Combine(_chdPrinterSettings.ExecPath, "run.bat");
            Logger.Info($"Nowy proces: {info}");

            var psi = new ProcessStartInfo(info);
            psi.CreateNoWindow = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            // Redirecting standard output requires UseShellExecute false; the output is read
            // asynchronously and logged at debug level.
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;

            Logger.Info("Start nowego procesu drukarki");
            var newProcess = Process.Start(psi);
            if (newProcess != null)
            {
                Logger.Info($"Nowy proces został uruchomiony: {newProcess.Id}");
                // The handler is attached before BeginOutputReadLine so that no line is missed.
                // Null Data marks the end of the stream.
                newProcess.OutputDataReceived += (_, args) =>
                {
                    if (args.Data != null)
                    {
                        Logger.Debug(args.Data);
                    }
                };
                newProcess.BeginOutputReadLine();
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, e.Message);
        }
    }
}
