/*
 * Fetches an update package into a file named after the new version, with a .zip extension, under
 * updateDirectory in the station context folder, and returns its local file URI or None. A zip
 * already at that path is reused without downloading. Otherwise the folder is created or emptied,
 * the package is downloaded to a timestamped .tmp file, and the completion handler moves it to the
 * final name. The web client works asynchronously while the calling thread waits on an
 * AutoResetEvent that each completion branch sets, and a lost internet connection cancels the
 * client. Download and move errors are logged and rethrown; a failed cleanup or a cancellation
 * yields None.
 */
using System;
using System.IO.Abstractions;
using System.Threading;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Network;
using DeviceIntegrator.Infrastructure.Wrappers;
using NLog;

namespace DeviceIntegrator.Infrastructure.Update.Handlers
{
    [Dependency]
    public sealed class DownloadPackageHandler : IDownloadPackageHandler
    {
        /// <summary>
        /// Divides byte counts so progress messages show kilobytes.
        /// </summary>
        private const int BYTES_DIVIDER = 1024;
        /// <summary>
        /// A progress message is written once the percentage has risen by more than this since the
        /// last message, or once more than TIME_STEP seconds have passed.
        /// </summary>
        private const int PERCENTAGE_STEP = 10;
        private const int TIME_STEP = 10;

        private static readonly TimeSpan REQUEST_TIMEOUT = TimeSpan.FromMinutes(1);
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IFileSystem _fileSystem;
        private readonly IWebClientFactory _webClientFactory;
        private readonly ITime _time;
        private readonly IStationContextDataFilesProvider _contextDataFilesProvider;
        private readonly IInternetConnectionMonitor _internetConnectionMonitor;

        /// <summary>
        /// Set by the completion handler to release the thread blocked in DownloadPackage. Being
        /// auto-reset, it returns to unset as soon as that wait ends.
        /// </summary>
        private readonly AutoResetEvent _autoResetEvent = new(false);

        public DownloadPackageHandler(
            IFileSystem fileSystem, 
            IWebClientFactory webClientFactory,
            ITime time, 
            IStationContextDataFilesProvider contextDataFilesProvider, 
            IInternetConnectionMonitor internetConnectionMonitor)
        {
            _fileSystem = fileSystem;
            _webClientFactory = webClientFactory;
            _time = time;
            _contextDataFilesProvider = contextDataFilesProvider;
            _internetConnectionMonitor = internetConnectionMonitor;
        }

        public IOptional<Uri> Handle(Uri? downloadUri, string updateDirectory, string newVersion)
        {
            using var loggingScope = LoggingManager.SetLogFileScope(LogFile.Updater, "DownloadPackage");

            var downloadFolder = _fileSystem.Path.Combine(_contextDataFilesProvider.StationContextFolder, updateDirectory);
            var packageZipFullPath = _fileSystem.Path.Combine(downloadFolder, $"{newVersion}.zip");
            // Within this class the final name is written only by moving a completed .tmp file, so
            // an existing zip is taken as a finished download.
            if (_fileSystem.File.Exists(packageZipFullPath))
            {
                Logger.Info("Update is already downloaded no need to download it");
                return Optional<Uri>.Some(new Uri(packageZipFullPath));
            }

            if (!_fileSystem.Directory.Exists(downloadFolder))
            {
                _fileSystem.Directory.CreateDirectory(downloadFolder);
            }
            else
            {
                // An existing folder is emptied completely, older versions and stale .tmp files
                // included. Only a failure to enumerate the folder aborts with None; single failed
                // deletions are just logged.
                if (!TryClearOldPackages(downloadFolder))
                {
                    return Optional<Uri>.None();
                }
            }

            // Errors thrown here leave Handle uncaught. A cancelled download returns normally
            // without producing the zip, which the check below turns into None.
            DownloadPackage(downloadUri, downloadFolder, newVersion, packageZipFullPath);

            Logger.Info("Finished package download from {0}", downloadUri);
            
            return _fileSystem.File.Exists(packageZipFullPath)
                ? Optional<Uri>.Some(new Uri(packageZipFullPath))
                : Optional<Uri>.None();
        }

        private void DownloadPackage(Uri? downloadUri, string downloadFolder, string newVersion, string packageZipFullPath)
        {
            Action? clientCancelActionDelegate = null;
            var now = _time.NowUtc();
            // The UTC timestamp gives each attempt its own temporary name, in the form
            // 3.2.0_yyyyMMdd-HHmmss.tmp, so a retry never writes into an earlier partial file.
            var timestamp = now.ToString("yyyyMMdd-HHmmss");
            var tempPackageZipFullPath = _fileSystem.Path.Combine(downloadFolder, $"{newVersion}_{timestamp}.tmp");

            Logger.Info("Download package from {0} start to {1}", downloadUri, tempPackageZipFullPath);

            try
            {
                // Written by the completion handler and read only after the wait returns.
                IOptional<Exception> downloadError = Optional<Exception>.None();
                using var client = _webClientFactory.Create();

                var progress = 0;
                var progressTimestamp = _time.Now();

                client.SetTimeout(REQUEST_TIMEOUT);

                // Declared before the try so the finally block can unsubscribe it.
                clientCancelActionDelegate = () =>
                {
                    client?.CancelAsync();
                };
                _internetConnectionMonitor.InternetConnectionLost += clientCancelActionDelegate;

                client.DownloadProgressChanged += (sender, args) =>
                {
                    // Example: the last message was at 20%. At 28% after 4 seconds nothing is
                    // written. At 31%, or at 28% after 11 seconds, a message is written and the
                    // baseline moves to the current values.
                    var downloadPercentage = args.ProgressPercentage - progress;
                    var downloadTimeout = _time.Now() - progressTimestamp;
                    if (downloadPercentage <= PERCENTAGE_STEP && downloadTimeout <= TimeSpan.FromSeconds(TIME_STEP))
                    {
                        return;
                    }

                    Logger.Debug($"Downloading update package... {args.BytesReceived / BYTES_DIVIDER} " +
                                      $"/ {args.TotalBytesToReceive / BYTES_DIVIDER} KB ({args.ProgressPercentage}% complete)");
                    progress = args.ProgressPercentage;
                    progressTimestamp = _time.Now();
                };

                client.DownloadFileCompleted += (sender, args) =>
                {
                    // Cancellation sets no error and skips the move, so the .tmp file stays and
                    // Handle returns None.
                    if (args.Cancelled)
                    {
                        Logger.Debug("Download canceled");
                        _autoResetEvent.Set();
                        return;
                    }

                    if (args.Error != null)
                    {
                        downloadError = Optional<Exception>.Some(args.Error);
                        _autoResetEvent.Set();
                        return;
                    }

                    Logger.Debug("Download completed");
                    Logger.Info("Moving downloaded package from {0} to {1}", tempPackageZipFullPath, packageZipFullPath);
                    try
                    {
                        // File.Move does not overwrite, so an existing file at the final path
                        // makes this throw. The exception is captured and rethrown on the waiting
                        // thread.
                        _fileSystem.File.Move(tempPackageZipFullPath, packageZipFullPath);
                    }
                    catch (Exception ex)
                    {
                        downloadError = Optional<Exception>.Some(ex);
                    }
                    // Each branch of this handler sets the event, so the waiting thread is
                    // released once the client reports completion.
                    _autoResetEvent.Set();
                };

                client.DownloadFileAsync(downloadUri, tempPackageZipFullPath);
                _autoResetEvent.WaitOne();

                if (downloadError.HasValue)
                {
                    // Rethrowing surfaces a handler-side failure on the caller's thread, where the
                    // catch logs it and rethrows again.
                    throw downloadError.Value;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred during update package download.");
                throw;
            }
            finally
            {
                // Unsubscribing stops a later connection loss from calling CancelAsync on a client
                // that has already been disposed.
                if (clientCancelActionDelegate != null)
                {
                    _internetConnectionMonitor.InternetConnectionLost -= clientCancelActionDelegate;
                }
            }
        }

        private bool TryClearOldPackages(string downloadFolder)
        {
            using var loggingScope = LoggingManager.SetActionScope("Cleanup");

            Logger.Info("Start cleaning: {0}", downloadFolder);

            try
            {
                // CreateDirectory returns the existing directory's info without changing it,
                // giving a DirectoryInfo to enumerate.
                var updateFolder = _fileSystem.Directory.CreateDirectory(downloadFolder);

                var directories = updateFolder.EnumerateDirectories();
                foreach (var directory in directories)
                {
                    try
                    {
                        directory.Delete(recursive: true);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Could not delete directory {0}.", directory.Name);
                    }
                }

                var files = updateFolder.EnumerateFiles();
                foreach (var file in files)
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Could not delete file {0}.", file.Name);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to remove folder {0}", downloadFolder);
            }

            return false;
        }
    }
}
