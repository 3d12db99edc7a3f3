/*
 * Holds the driver's folder and file names and reads the result file name from the driver's ini
 * file. The constructor falls back to "command" and "chd_fdrv.ini" for blank values. Initialize
 * must run afterwards to set the three Result properties, which stay null if the ini file or its
 * ResultFileName key is missing.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Chd;

public class ChdPrinterSettings
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Public mutable field naming a subfolder of ExecPath; the cleaner archives into it.
    /// </summary>
    public string ArchiveFile = "Archive";
    private readonly IFileSystem _fileSystem;
    private string commandFileName;

    /// <summary>
    /// The other two names get defaults, so in practice this depends only on ExecPath being
    /// non-empty.
    /// </summary>
    public bool IsPrinterAvailable => !string.IsNullOrEmpty(ExecPath) && !string.IsNullOrEmpty(ConfigFileName) && !string.IsNullOrEmpty(CommandFileName);
    public string ExecPath { get; private set; }

    public string ConfigFileName { get; private set; }

    public string CommandFileName
    {
        // Repeats the constructor's fallback so that a blank value is never returned.
        get => string.IsNullOrWhiteSpace(commandFileName) ? "command" : commandFileName;
        private set { commandFileName = value; }
    }

    public string ResultFileName { get; private set; }
    public string ResultFilePattern { get; private set; }
    public string ResultFileExtension { get; private set; }

    public ChdPrinterSettings(string execPath, string configFileName, string commandFileName, IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
        ExecPath = execPath;
        CommandFileName = commandFileName;
        ConfigFileName = configFileName;

        if (string.IsNullOrWhiteSpace(CommandFileName))
            CommandFileName = "command";
        if (string.IsNullOrWhiteSpace(ConfigFileName))
            ConfigFileName = "chd_fdrv.ini";

        Logger.Info($"ExecPath: {ExecPath}, CommandFileName: {CommandFileName}, ConfigFileName {ConfigFileName}");
    }

    public void Initialize()
    {
        if (!_fileSystem.File.Exists(_fileSystem.Path.Combine(ExecPath, ConfigFileName)))
            return;

        // The Exists check goes through IFileSystem, but StreamReader opens the real path
        // directly.
        using (var sr = new StreamReader(_fileSystem.Path.Combine(ExecPath, ConfigFileName)))
        {
            // Splitting on the separate \r and \n characters drops blank lines.
            var lines = sr.ReadToEnd().Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            foreach (var lin in lines)
            {
                // Only the text between the first and second '=' is used as the value. A later
                // ResultFileName line overrides an earlier one, and ini section headers are
                // ignored.
                var line = lin.Split('=');
                if (line.Length > 1 && line[0].TrimStart().TrimEnd() == "ResultFileName")
                {
                    ResultFileName = line[1].TrimStart().TrimEnd();
                    // "result.tmp" gives pattern "result" and extension "tmp". A value without a
                    // dot gives an empty extension.
                    ResultFilePattern = ResultFileName.Split('.')[0];
                    // "a.b.c" gives pattern "a" and extension "b".
                    ResultFileExtension = ResultFileName.Split('.').Length > 1 ? ResultFileName.Split('.')[1] : string.Empty;
                }
            }
        }
    }
}
