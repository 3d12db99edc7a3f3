/*
 * Serialises the update steps behind one lock and tracks their progress in a state value. The
 * state goes Idle to Downloading to Downloaded to UpdateStarted, and falls back to Idle whenever a
 * download or start fails. The checker reads the state through the Can- and Is- properties to
 * decide whether to act. DownloadUpdatePackage clears the target folder, fetches the package and
 * returns its location, which RunUpdateProcess then hands to the start handler.
 */
using System;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Update.Handlers;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;

namespace DeviceIntegrator.Infrastructure.Update
{
    [Dependency(LifetimeScope = LifetimeScope.Singleton)]
    public class UpdateExecutor : IUpdateExecutor
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shared by the lookup, download and start methods, so only one of them runs at a time;
        /// the state properties read the field without taking it.
        /// </summary>
        private readonly object _lock = new object();
        private readonly IAvailableUpdateProvider _availableUpdateProvider;
        private readonly IClearDownloadFolderHandler _clearDownloadFolderHandler;
        private readonly IDownloadPackageHandler _downloadPackageHandler;
        private readonly IStartUpdateHandler _startUpdateHandler;
        private ExecutorState _executorState;

        public UpdateExecutor(
            IAvailableUpdateProvider availableUpdateProvider, 
            IClearDownloadFolderHandler clearDownloadFolderHandler, 
            IDownloadPackageHandler downloadPackageHandler, 
            IStartUpdateHandler startUpdateHandler)
        {
            _executorState = ExecutorState.Idle;
            _availableUpdateProvider = availableUpdateProvider;
            _clearDownloadFolderHandler = clearDownloadFolderHandler;
            _downloadPackageHandler = downloadPackageHandler;
            _startUpdateHandler = startUpdateHandler;
        }

        public bool UpdateIsAvailable => _executorState == ExecutorState.Downloaded;
        public bool CanCheckForUpdate => _executorState == ExecutorState.Idle;
        /// <summary>
        /// Downloaded also counts as ready, so a package that was downloaded but never started can
        /// be fetched again and replaced on the next pass.
        /// </summary>
        public bool CanDownloadAndUpdate => _executorState == ExecutorState.Idle || _executorState == ExecutorState.Downloaded;

        public bool TryGetAvailableUpdate(out AvailableUpdate availableUpdate)
        {
            lock (_lock)
            {
                return _availableUpdateProvider.TryGetAvailableUpdate(out availableUpdate);
            }
        }

        public Uri DownloadUpdatePackage(AvailableUpdate availableUpdate)
        {
            lock (_lock)
            {
                // Set before any work, so CanDownloadAndUpdate is false while the download runs.
                _executorState = ExecutorState.Downloading;
                
                try
                {
                    // The folder is cleared before the new package is fetched, using the update's
                    // directory and version.
                    _clearDownloadFolderHandler.Handle(availableUpdate.UpdateDirectory, availableUpdate.Version);
                    
                    IOptional<Uri> downloadPackageUriOutcome = _downloadPackageHandler.Handle(
                        availableUpdate.DownloadUri,
                        availableUpdate.UpdateDirectory,
                        availableUpdate.Version);

                    // An empty download result must not reach the Downloaded state; any exception
                    // from this block resets the state to Idle and is rethrown to the caller.
                    ContractValidation.Validate(
                        () => downloadPackageUriOutcome.HasValue,
                        "Some error occurred during download. Update download will be retried");

                    _executorState = ExecutorState.Downloaded;

                    return downloadPackageUriOutcome.Value;
                }
                catch (Exception e)
                {
                    _executorState = ExecutorState.Idle;
                    Logger.Error(e, "An exception occurred during update process");
                    throw;
                }
            }
        }

        public void RunUpdateProcess(Uri newPackageUri, string updateDirectory)
        {
            lock (_lock)
            {
                try
                {
                    // Set before the handler runs; if the handler throws, the state goes back to
                    // Idle so a later pass can try again.
                    _executorState = ExecutorState.UpdateStarted;
                    _startUpdateHandler.Handle(newPackageUri, updateDirectory);
                }
                catch (Exception e)
                {
                    _executorState = ExecutorState.Idle;
                    Logger.Error(e, "An exception occurred during update process");
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs the two locked steps one after another; the lock is released between them.
        /// </summary>
        public void DownloadAndUpdate(AvailableUpdate updateInfo)
        {
            var downloadPackageUri =
                            DownloadUpdatePackage(
                                updateInfo);

            RunUpdateProcess(downloadPackageUri, updateInfo.UpdateDirectory);
        }
    }
}
