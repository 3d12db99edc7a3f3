/*
 * Keeps the log directory under the machine-wide application-data folder tidy in a background
 * loop. StartAsync waits two minutes off the caller's thread, then starts a long-running worker
 * that runs every 6.5 hours. Each pass deletes a stale NLog internal log, removes flat log files
 * beside the logs folder, deletes zip archives older than 45 days, and zips dated day folders at
 * least 3 days old, oldest first and at most 500 per pass. Folder and archive dates come from
 * their names through LogFolderInfo and ArchiveFileInfo. Application exit and DisposeAsync both
 * stop the worker through one shared token source.
 */
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceIntegrator.Infrastructure.Logs;

[Dependency(LifetimeScope = LifetimeScope.Singleton)]
public class LogsMaintenanceService
{
    /// <summary>
    /// Pause between passes. DisposeAsync also uses it as the longest wait for the worker to stop.
    /// </summary>
    private static readonly TimeSpan CheckInterval = TimeSpan.FromHours(6.5);
    /// <summary>
    /// Wait before any maintenance starts. Cancelling the application exit token during this wait
    /// ends startup with no worker created.
    /// </summary>
    private static readonly TimeSpan WaitTimeBeforeStartingBackgroundWorker = TimeSpan.FromMinutes(2);

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;
    /// <summary>
    /// Set once, after the startup wait. It stays null when startup is cancelled or the logs folder
    /// is missing, and DisposeAsync tolerates that.
    /// </summary>
    private Task? _backgroundWorkerTask;
    /// <summary>
    /// Cancelled by either application exit or DisposeAsync. The worker loop only watches this
    /// source's token.
    /// </summary>
    private CancellationTokenSource? _backgroundWorkerCancellationTokenSource;

    public LogsMaintenanceService(IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager)
    {
        _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
    }

    /// <summary>
    /// Returns the outer task of StartNew. That task completes as soon as the startup lambda
    /// reaches its first await, not when the wait or the worker ends. The exit token is read on the
    /// caller's thread before the hand-off.
    /// </summary>
    public Task StartAsync()
    {
        var applicationExitCancellationToken = _applicationExitCancellationTokenManager.GetCancellationToken();
        using var __ = LoggingManager.SetLogFileScope(LogFile.LogsMaintenance, "LogsMaintenanceService::Initializing");
        return Task.Factory.StartNew(async () => await StartBackgroundWorkerAsync(applicationExitCancellationToken));
    }

    /// <summary>
    /// Runs on a pool thread in this order: wait, create the worker's token source, check the logs
    /// folder, then launch the loop. A cancellation during the wait lands in the catch and returns
    /// quietly, provided IsTaskCancelledException recognises it.
    /// </summary>
    private async Task StartBackgroundWorkerAsync(CancellationToken applicationExitCancellationToken)
    {
        try
        {
            Logger.Info("Waiting {WaitTimeBeforeStartingBackgroundWorker} before starting background worker", WaitTimeBeforeStartingBackgroundWorker);

            await Task.Delay(WaitTimeBeforeStartingBackgroundWorker, applicationExitCancellationToken);
            _backgroundWorkerCancellationTokenSource = new();
            // Links application exit to the worker's source, so either exit or DisposeAsync stops
            // the loop through one token.
            applicationExitCancellationToken.Register(() => { _backgroundWorkerCancellationTokenSource.Cancel(); });
            var cancellationToken = _backgroundWorkerCancellationTokenSource.Token;

            // Resolving the path only fails when reading the special folder throws. A missing
            // directory is handled just below, and in neither case is a worker started.
            if (!TryGetLogsFolderFullPath(out var logsFolderFullPath))
            {
                Logger.Error("Unable to resolve the DI logs folder path");
                return;
            }

            if (!Directory.Exists(logsFolderFullPath))
            {
                Logger.Error("The DI logs folder doesn't exists ({LogsFolder}), check configured NLog.config file", logsFolderFullPath);
                return;
            }

            Logger.Info("Starting DI logs folder maintenance {LogsFolder}", logsFolderFullPath);
            // LongRunning keeps the loop off a shared pool thread; the stored task is unwrapped,
            // so it completes when the worker loop itself ends.
            _backgroundWorkerTask = Task.Factory.StartNew(async () => await LogsMaintenanceBackgroundWorkerAsync(logsFolderFullPath, cancellationToken),
                TaskCreationOptions.LongRunning).Unwrap();
        }
        catch (Exception ex)
        {
            if (ex.IsTaskCancelledException())
            {
                Logger.Debug("The logs maintenance background worker task exited.");
                return;
            }

            Logger.Error(ex, "Exception occurred on starting the logs mainanance background worker");
        }
    }

    /// <summary>
    /// Builds the fixed logs path from the common application-data folder. It does not check that
    /// the folder exists.
    /// </summary>
    private static bool TryGetLogsFolderFullPath(out string logsFolder)
    {
        try
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            logsFolder = Path.Combine(path, "Quaratro", "VelvoLix", "Logs", "DeviceIntegrator");
            return true;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"An error occurred during internet connection monitoring start.");
            logsFolder = null;
            return false;
        }
    }

    /// <summary>
    /// Each step catches and logs its own errors, so one failing step stops neither the other steps
    /// nor the loop. Cancellation is checked between steps and surfaces as an exception. The catch
    /// below sends it to its quiet exit branch when IsTaskCancelledException accepts it.
    /// </summary>
    private async Task LogsMaintenanceBackgroundWorkerAsync(string logsFolderFullPath, CancellationToken cancellationToken)
    {
        using var _ = LoggingManager.SetActionScope("LogsMaintenanceBackgroundWorker");
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                RemoveNLogInternalLogFile(LogsConfiguration.NLogInternalLogFileFullPath);
                cancellationToken.ThrowIfCancellationRequested();

                RemoveObsoleteLogFiles(logsFolderFullPath, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();

                RemoveOldLogArchiveFiles(logsFolderFullPath, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();

                // Archiving runs after the archive cleanup. A zip made now for a folder already
                // past 45 days therefore survives until the next pass.
                ArchiveOldLogFolders(logsFolderFullPath, cancellationToken);

                // Cancelling during this wait throws, and the loop is left through the catch.
                await Task.Delay(CheckInterval, cancellationToken);
            }
        }
        catch (Exception ex)
        {
            if (ex.IsTaskCancelledException())
            {
                Logger.Debug("The logs maintenance background worker task exited.");
                return;
            }

            Logger.Error(ex, "Unhandled error occurred when running the logs maintenance background worker task");
        }
    }

    /// <summary>
    /// Deletes NLog's internal log file once it has gone 14 days without a write. A null, blank or
    /// absent path does nothing.
    /// </summary>
    private static void RemoveNLogInternalLogFile(string nlogInternalLogFileFullPath)
    {
        using var _ = LoggingManager.SetActionScope(nameof(RemoveNLogInternalLogFile));
        try
        {
            if (string.IsNullOrWhiteSpace(nlogInternalLogFileFullPath) || !File.Exists(nlogInternalLogFileFullPath))
            {
                return;
            }

            var fileInfo = new FileInfo(nlogInternalLogFileFullPath);
            // Age is measured from the last write in UTC. A file last written 14 days ago or
            // earlier is deleted; one written 13 days ago stays.
            var fileAge = DateTime.UtcNow - fileInfo.LastWriteTimeUtc;
            if (fileAge >= LogsConfiguration.RemoveNLogInternalLogAfterDays)
            {
                FileDeleteSafeIfExists(nlogInternalLogFileFullPath);
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on removing old nlog-internal.log file: {NLogInternalLogFileFullPath}", nlogInternalLogFileFullPath);
        }
    }

    /// <summary>
    /// UTC calendar date. Folder and archive dates parsed from names have no time of day, so the
    /// differences below come out as whole days.
    /// </summary>
    private static DateTime Today => DateTime.UtcNow.Date;

    /// <summary>
    /// Zips the dated day folders directly inside the logs folder. Subfolders whose names are not
    /// exact yyyy-MM-dd dates are ignored and never archived.
    /// </summary>
    private static void ArchiveOldLogFolders(string logsFolderFullPath, CancellationToken cancellationToken)
    {
        using var _ = LoggingManager.SetActionScope(nameof(ArchiveOldLogFolders));
        try
        {
            // Names that fail to parse become null and are filtered out; TryParse logs each one at
            // debug level.
            var allLogFolders = Directory.GetDirectories(logsFolderFullPath)
                .Select(dirFullPath =>
                {
                    if (!LogFolderInfo.TryParse(dirFullPath, out var lfi))
                    {
                        return null;
                    }

                    var logFolderInfo = lfi!;
                    return logFolderInfo;
                })
                .Where(lfi => lfi is not null)
                .ToArray();
            Logger.Debug("Found {Count} log folder(s)", allLogFolders.Length);

            // Take the 3-day threshold: a folder dated three days before Today gives 3 days and is
            // archived, while one dated two days before stays. Oldest folders go first, at most
            // 500 per pass. With 600 eligible folders, the newest 100 wait for the next pass.
            var foldersToArchive = allLogFolders
                .Where(f => (Today - f.Date) >= LogsConfiguration.ArchiveLogsFolderAfterTime)
                .OrderBy(f => f.Date)
                .Take(LogsConfiguration.ZipBatchLimit)
                .ToArray();
            Logger.Debug("{Count} log folder(s) will be archived", foldersToArchive.Length);
            foreach (var folderToArchive in foldersToArchive)
            {
                // Cancellation is only checked between folders; a zip in progress always finishes
                // first.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                ArchiveOldLogFolder(folderToArchive);
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on archiving old log folders");
        }
    }

    /// <summary>
    /// Handles one folder and catches its own errors, so a bad folder does not stop the rest of the
    /// batch.
    /// </summary>
    private static void ArchiveOldLogFolder(LogFolderInfo logFolderInfo)
    {
        try
        {
            var archiveFileFullPath = logFolderInfo.CreateArchiveFilePath();
            // An existing zip with the target name is taken as this folder's finished archive, so
            // the folder is deleted without zipping again. ZipFile.CreateFromDirectory would also
            // throw on an existing destination file.
            if (File.Exists(archiveFileFullPath))
            {
                Logger.Info("Archive file {ArchiveFile} already exists, old logs folder will be removed {LogsFolder}", archiveFileFullPath, logFolderInfo.FullPath);
                DirectoryDeleteSafeIfExists(logFolderInfo.FullPath);
                return;
            }
            ArchiveOldLogFolder(logFolderInfo, archiveFileFullPath); //zip streamed, can take a while to zip large logs folder, then it is deleted
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on archiving old log folder {LogsFolder}", logFolderInfo.FullPath);
        }
    }

    /// <summary>
    /// The folder is deleted only after a successful zip. On failure it stays, and a later pass
    /// retries it.
    /// </summary>
    private static void ArchiveOldLogFolder(LogFolderInfo logFolderInfo, string archiveFileFullPath)
    {
        Logger.Debug("Logs folder {LogsFolder} will be zipped to {ArchiveFile}", logFolderInfo.FullPath, archiveFileFullPath);
        if (TryZipFolder(logFolderInfo.FullPath, archiveFileFullPath))
        {
            Logger.Info("Logs folder {LogsFolder} zipped successfully to {ArchiveFile}", logFolderInfo.FullPath, archiveFileFullPath);
            DirectoryDeleteSafeIfExists(logFolderInfo.FullPath);
        }
    }

    private static bool TryZipFolder(string folderFullPath, string zipFileFullPath)
    {
        try
        {
            // With includeBaseDirectory set to false, the folder's files sit at the root of the
            // zip instead of under a folder entry.
            ZipFile.CreateFromDirectory(folderFullPath, zipFileFullPath, CompressionLevel.Optimal, false);
            return true;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on zipping folder {FolderFullPath} to {ArchiveFileName}. Zip file (if any) will be removed", folderFullPath,
                zipFileFullPath);
            // Removing a partial zip matters: left in place, the next pass would take it as
            // finished and delete the unzipped folder.
            FileDeleteSafeIfExists(zipFileFullPath);
            return false;
        }
    }

    /// <summary>
    /// Deletes zips in the logs folder whose names parse as yyyy-MM-dd dates, such as those named
    /// by CreateArchiveFilePath. Other zip files are ignored.
    /// </summary>
    private static void RemoveOldLogArchiveFiles(string logsFolderFullPath, CancellationToken cancellationToken)
    {
        using var _ = LoggingManager.SetActionScope(nameof(RemoveOldLogArchiveFiles));
        try
        {
            // Only names ending in .zip are parsed; files whose names fail to parse are dropped.
            var allZippedLogs = Directory.GetFiles(logsFolderFullPath)
                .Where(f => f.EndsWith(".zip"))
                .Select(fileFullPath =>
                {
                    if (!ArchiveFileInfo.TryParse(fileFullPath, out var zfi))
                    {
                        return null;
                    }

                    var archiveFileInfo = zfi!;
                    return archiveFileInfo;
                })
                .Where(f => f is not null)
                .ToArray();
            Logger.Debug("Found {Count} archive files", allZippedLogs.Length);
            // Take the 45-day limit: an archive dated 45 days before Today is deleted, while one
            // dated 44 days before stays.
            var archivesToRemove = allZippedLogs.Where(zfi => (Today - zfi.Date) >= LogsConfiguration.RemoveArchivesAfterTime)
                .ToArray();
            foreach (var fileInfoToRemove in archivesToRemove) //in case of remove obsolete is called independently, operation will be not blocked if removed log not exists
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                FileDeleteSafeIfExists(fileInfoToRemove.FullPath);
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on removing old zip files");
        }
    }

    /// <summary>
    /// Deletes DeviceIntegrator.log and every DeviceIntegrator_*.log in the parent of the logs
    /// folder, whatever their age. Dated folders and zips inside the logs folder itself are left to
    /// the other steps.
    /// </summary>
    private static void RemoveObsoleteLogFiles(string logsFolderFullPath, CancellationToken cancellationToken)
    {
        using var _ = LoggingManager.SetActionScope(nameof(RemoveObsoleteLogFiles));
        try
        {
            // The parent of the logs folder, where the flat log files live.
            var logFilesLocation = Path.GetDirectoryName(Path.GetFullPath(logsFolderFullPath));

            var legacyLogFilePath = Path.Combine(logFilesLocation, "DeviceIntegrator.log");
            FileDeleteSafeIfExists(legacyLogFilePath);

            // For example, DeviceIntegrator_1.log matches, while DeviceIntegrator.txt and
            // Other_1.log do not. The prefix is tested on the file name and the suffix on the full
            // path.
            var allLogFiles = Directory.GetFiles(logFilesLocation)
                .Where(f => Path.GetFileName(f).StartsWith("DeviceIntegrator_") && f.EndsWith(".log"))
                .ToArray();
            foreach (var file in allLogFiles) //in case of remove obsolete is called independently, operation will be not blocked if removed log not exists
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                FileDeleteSafeIfExists(file);
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on removing obsolete log files");
        }
    }

    /// <summary>
    /// Cancels the worker and waits up to CheckInterval for it to end. A worker still running after
    /// that is logged as an error, and disposal continues anyway. Before startup has created the
    /// source and task, both are null, so there is nothing to cancel or await.
    /// </summary>
    public async Task DisposeAsync()
    {
        using var _ = LoggingManager.SetLogFileScope(LogFile.LogsMaintenance, "LogsMaintenanceService::Disabling");
        try
        {
            Logger.Debug("Disabling LogsMaintenanceService if running");
            _backgroundWorkerCancellationTokenSource?.Cancel();
            if (_backgroundWorkerTask is not null)
            {
                // WhenAny returns the winning task without rethrowing, so a faulted or cancelled
                // worker still counts as exited.
                if (await Task.WhenAny(_backgroundWorkerTask, Task.Delay(CheckInterval)) != _backgroundWorkerTask)
                {
                    Logger.Error("Failed to exit LogsMaintenanceService checker task.");
                }
            }

            _backgroundWorkerCancellationTokenSource?.Dispose();
            _backgroundWorkerTask?.Dispose();

            _backgroundWorkerTask = null;

            Logger.Info("Dispose finished");
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on disposing the logs maintenance service");
        }
    }

    /// <summary>
    /// Deletes a file if present and logs errors instead of throwing, so loops calling it move on
    /// to the next file.
    /// </summary>
    private static void FileDeleteSafeIfExists(string fileFullPath)
    {
        try
        {
            if (!File.Exists(fileFullPath))
            {
                return;
            }

            Logger.Debug("Removing file {FileFullPath}", fileFullPath);
            File.Delete(fileFullPath);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on removing file {FileFullPath}", fileFullPath);
        }
    }

    /// <summary>
    /// Deletes the folder and everything in it. If this fails after a successful zip, for example
    /// because a file is held open, the next pass finds the existing zip and tries the delete
    /// again.
    /// </summary>
    private static void DirectoryDeleteSafeIfExists(string directoryFullPath)
    {
        try
        {
            if (!Directory.Exists(directoryFullPath))
            {
                return;
            }

            Logger.Debug("Removing file {DirectoryFullPath}", directoryFullPath);
            Directory.Delete(directoryFullPath, true);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on removing directory {DirectoryFullPath}", directoryFullPath);
        }
    }
}

/// <summary>
/// A dated zip archive found in the logs folder; its date comes from the file name without the
/// extension.
/// </summary>
public class ArchiveFileInfo : BaseInfo
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public static bool TryParse(string fileFullPath, out ArchiveFileInfo? archiveFileInfo)
    {
        if (!TryGetDateFromFilePath(fileFullPath, out var folderNameDate))
        {
            Logger.Debug("Failed to parse zip file {ArchiveFileFullPath} to date with pattern {LogFolderNamePattern}", fileFullPath,
                LogsConfiguration.LogFolderNamePattern);
            archiveFileInfo = null;
            return false;
        }

        archiveFileInfo = new ArchiveFileInfo
        {
            Date = folderNameDate,
            FullPath = fileFullPath
        };
        return true;
    }

    /// <summary>
    /// TryParseExact with DateTimeStyles.None and the invariant culture accepts only the exact
    /// pattern. A name of the form yyyy-MM-dd.zip parses; the same name with an extra suffix before
    /// .zip fails.
    /// </summary>
    private static bool TryGetDateFromFilePath(string fileFullPath, out DateTime directoryNameDate)
    {
        return DateTime.TryParseExact(Path.GetFileNameWithoutExtension(fileFullPath), LogsConfiguration.LogFolderNamePattern,
            System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out directoryNameDate);
    }
}

/// <summary>
/// A dated day folder of logs; its date comes from the folder's own name.
/// </summary>
public class LogFolderInfo : BaseInfo
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public static bool TryParse(string dirFullPath, out LogFolderInfo? logFolderInfo)
    {
        if (!TryGetDateFromFolderPath(dirFullPath, out var folderNameDate))
        {
            Logger.Debug("Failed to parse folder name {LogFolderName} to date with pattern {LogFolderNamePattern}", dirFullPath,
                LogsConfiguration.LogFolderNamePattern);
            logFolderInfo = null;
            return false;
        }

        logFolderInfo = new LogFolderInfo
        {
            Date = folderNameDate,
            FullPath = dirFullPath
        };
        return true;
    }

    /// <summary>
    /// Places the zip beside the folder, named after it plus .zip, so ArchiveFileInfo reads back
    /// the same date from the archive name.
    /// </summary>
    public string CreateArchiveFilePath()
    {
        return FullPath + ".zip";
    }

    /// <summary>
    /// Path.GetFileName takes the last path segment, which is the folder's name for the paths
    /// returned by Directory.GetDirectories.
    /// </summary>
    private static bool TryGetDateFromFolderPath(string dirFullPath, out DateTime directoryNameDate)
    {
        return DateTime.TryParseExact(Path.GetFileName(dirFullPath), LogsConfiguration.LogFolderNamePattern,
            System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out directoryNameDate);
    }
}

/// <summary>
/// Shared shape for parsed folders and archives: Date comes from the name and has no time of day,
/// and FullPath is the path as found on disk.
/// </summary>
public abstract class BaseInfo
{
    public DateTime Date { get; set; }
    public string FullPath { get; set; } = null!;
    /// <summary>
    /// Formatting an instance, in a log message for example, shows its path.
    /// </summary>
    public override string ToString() => FullPath;
}
