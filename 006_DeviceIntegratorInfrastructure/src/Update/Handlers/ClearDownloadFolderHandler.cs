/*
 * Empties the update download folder under the station context folder, except for files that
 * belong to the new version. Every subdirectory is deleted recursively, and each file whose full
 * path does not contain the new version string is deleted. A missing folder is a no-op. A failed
 * deletion is logged and the loop moves on, and any other error is logged rather than thrown to
 * the caller.
 */
using System;
using System.IO.Abstractions;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Infrastructure.Update.Handlers
{
    [Dependency]
    public sealed class ClearDownloadFolderHandler : IClearDownloadFolderHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IFileSystem _fileSystem;
        private readonly IStationContextDataFilesProvider _contextDataFilesProvider;

        public ClearDownloadFolderHandler(
            IFileSystem fileSystem, 
            IStationContextDataFilesProvider contextDataFilesProvider)
        {
            _fileSystem = fileSystem;
            _contextDataFilesProvider = contextDataFilesProvider;
        }
        
        public void Handle(string updateDirectory, string newVersion)
        {
            using var loggingScope = LoggingManager.SetLogFileScope(LogFile.Updater, "ClearDownloadFolder");

            try
            {
                // Path.Combine returns updateDirectory unchanged when it is an absolute path, so
                // that directory is the one cleaned.
                var folderPath = _fileSystem.Path.Combine(_contextDataFilesProvider.StationContextFolder, updateDirectory);
                if (!_fileSystem.Directory.Exists(folderPath))
                {
                    return;
                }

                Logger.Info("Start cleaning: {0}", folderPath);
                // Subdirectories are removed regardless of version, including one already unzipped
                // for the new version.
                foreach (var directory in _fileSystem.Directory.EnumerateDirectories(folderPath))
                {
                    try
                    {
                        _fileSystem.Directory.Delete(directory, recursive: true);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed to remove old update directory ({0})", directory);
                    }
                }

                foreach (var file in _fileSystem.Directory.EnumerateFiles(folderPath))
                {
                    // The match is a case-sensitive substring test on the whole path. With
                    // newVersion 2.4.1, both 2.4.1.zip and 2.4.10.zip are kept, and if the folder
                    // path itself contains 2.4.1 no file is deleted.
                    if (!file.Contains(newVersion))
                    {
                        try
                        {
                            _fileSystem.File.Delete(file);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "Failed to remove old update file ({0})", file);
                        }
                    }
                }

                Logger.Info("End cleaning: {0}", folderPath);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An Error occurred when cleaning the update dirrectory {0}", updateDirectory);
            }
        }
    }
}
