using System;
using NLog.Common;

namespace DeviceIntegrator.Infrastructure.Logs;

/// <summary>
/// Central timing and naming rules for log maintenance; every age check compares a UTC date against
/// these spans.
/// </summary>
public static class LogsConfiguration
{
    /// <summary>
    /// Whatever path NLog's internal logger is set to; may be null or blank, and the removal step
    /// then skips it.
    /// </summary>
    public static string NLogInternalLogFileFullPath => InternalLogger.LogFile;

    /// <summary>
    /// Archives older than are removed
    /// </summary>
    public static readonly TimeSpan RemoveArchivesAfterTime = TimeSpan.FromDays(45);

    /// <summary>
    /// All of the old logs from folders older than 3 days will be archived.
    /// </summary>
    public static readonly TimeSpan ArchiveLogsFolderAfterTime = TimeSpan.FromDays(3);

    /// <summary>
    /// The date pattern used on folders naming
    /// </summary>
    public const string LogFolderNamePattern = "yyyy-MM-dd";

    /// <summary>
    /// The batch of zips that are particular run session will archive. other zips from previous run will
    /// be handled in the following session runs.
    /// the designed idea is not to block application too long on start up when there are no many logs to archive, and
    /// to gradually archive zip files, to be fast cleaning once first execution zipped many files already 
    /// </summary>
    public const int ZipBatchLimit = 500;

    /// <summary>
    /// NLog-internal.log file isn't rolled by NLog (it's not managed by nlog), this limit also set the frequency of removing the file
    /// </summary>
    public static readonly TimeSpan RemoveNLogInternalLogAfterDays = TimeSpan.FromDays(14);
}
