/*
 * Hands control to a downloaded package's own update script. Handle extracts the zip into a folder
 * named after it, under updateDirectory in the station context folder. It then deletes the update
 * actions JSON file and starts update.bat from that folder, with the entry point's directory as
 * its quoted argument. It returns as soon as the process is started, without waiting for the
 * script.
 */
using System;
using System.Diagnostics;
using System.IO.Abstractions;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers;
using DeviceIntegrator.Infrastructure.Wrappers.Process;
using NLog;

namespace DeviceIntegrator.Infrastructure.Update.Handlers
{
    [Dependency]
    public sealed class StartUpdateHandler : IStartUpdateHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        private readonly IStationContextDataFilesProvider _contextDataFilesProvider;
        private readonly IProcessManager _processManager;
        private readonly IFileSystem _fileSystem;
        private readonly IZip _zip;
        private readonly IEntryPointLocationProvider _entryPointLocationProvider;
        private readonly IUpdateActionJsonPathSettings _actionJsonPath;
        
        public StartUpdateHandler(
            IProcessManager processManager, 
            IFileSystem fileSystem,
            IZip zip,
            IEntryPointLocationProvider entryPointLocationProvider,
            IStationContextDataFilesProvider contextDataFilesProvider,
            IUpdateActionJsonPathSettings actionJsonPath)
        {
            _processManager = processManager;
            _fileSystem = fileSystem;
            _zip = zip;
            _entryPointLocationProvider = entryPointLocationProvider;
            _contextDataFilesProvider = contextDataFilesProvider;
            _actionJsonPath = actionJsonPath;
        }
        
        public void Handle(Uri input, string updateDirectory)
        {
            using var loggingScope = LoggingManager.SetLogFileScope(LogFile.Updater, "StartUpdate");

            var zipFile = input.ToString();
            Logger.Info("Unzipping package start {0}", zipFile);

            var filename = _fileSystem.Path.GetFileNameWithoutExtension(zipFile);
            var destinationPath = _fileSystem.Path.Combine(_contextDataFilesProvider.StationContextFolder, updateDirectory, filename);

            // CreateDirectory does nothing if the folder already exists, so a repeated call
            // extracts into the same folder.
            _fileSystem.Directory.CreateDirectory(destinationPath);
            Logger.Info("Package will be unzipped to {0}", destinationPath);

            _zip.ExtractZip(input.LocalPath, destinationPath);
            
            Logger.Info("Package Unzipped to {0}", destinationPath);

            var updateBatPath = _fileSystem.Path.Combine(destinationPath, "update.bat");
            // The script receives the directory that holds the entry point, not the entry point
            // file itself.
            var entryPoint = _fileSystem.Path.GetDirectoryName(_entryPointLocationProvider.Provide());

            Logger.Info("updateAction.json file will be deleted");

            // File.Delete does not fail when the file is already absent, but it does fail when the
            // file's directory is missing.
            _fileSystem.File.Delete(_actionJsonPath.UpdateActionsJsonFilePath);

            Logger.Debug("Starting update process ({0} with arg '{1}')", updateBatPath, entryPoint);

            Logger.Info("Update will start soon");

            // The shell is bypassed so standard output can be redirected. The working directory is
            // the extracted folder, so the script's relative paths resolve there.
            _processManager.Create(new ProcessStartInfo
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = destinationPath,
                FileName = updateBatPath,
                Arguments = "\"" + entryPoint + "\""
            });
        }
    }
}
