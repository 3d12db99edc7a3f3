using System;

namespace DeviceIntegrator.Infrastructure.Update
{
    public interface IUpdateExecutor
    {
        /// <summary>
        /// Check CanCheckForUpdate and CanDownloadAndUpdate before calling the matching operations.
        /// </summary>
        bool CanCheckForUpdate { get; }

        bool CanDownloadAndUpdate { get; }

        bool TryGetAvailableUpdate(out AvailableUpdate availableUpdate);

        Uri DownloadUpdatePackage(AvailableUpdate availableUpdate);

        void RunUpdateProcess(Uri newPackageUri, string updateDirectory);

        void DownloadAndUpdate(AvailableUpdate updateInfo);
    }
}
