using System;
using System.IO;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;

namespace DeviceIntegrator.Tests.Infrastructure
{
    /// <summary>
    /// Station files under a fresh temporary folder instead of the machine-wide one.
    /// </summary>
    internal sealed class TempStationFolder : IStationContextDataFilesProvider, IDisposable
    {
        /// <summary>
        /// A fresh GUID folder per instance keeps parallel tests from sharing station files.
        /// Dispose deletes that GUID folder, one level above this path.
        /// </summary>
        public string StationContextFolder { get; } = Path.Combine(Path.GetTempPath(), "di-tests-" + Guid.NewGuid().ToString("N"), "VelvoLix");
        public string ConfigurationFileName => "app.cfg.json";
        public string ConfigurationFilePath => Path.Combine(StationContextFolder, ConfigurationFileName);
        public string DatabaseFilePath => Path.Combine(StationContextFolder, "DiLocalDb.db");
        /// <summary>
        /// With pooling off, no pooled connection keeps the database file open when Dispose deletes
        /// the folder.
        /// </summary>
        public string DatabaseConnectionString => "Data Source=" + DatabaseFilePath + ";Pooling=False;";
        public bool ContextFilesExists => File.Exists(ConfigurationFilePath);
        public string GetStationContextFilePath(string fileName) => Path.Combine(StationContextFolder, fileName);

        /// <summary>
        /// Always succeeds, with the cache file in the same temporary folder.
        /// </summary>
        public bool TryGetConfigurationCacheFilePath(out string configurationFileCachePath)
        {
            configurationFileCachePath = GetStationContextFilePath("cfg.data");
            return true;
        }

        public string GetRdlcFolderPath() => GetStationContextFilePath("RdlcFiles");

        public void Dispose()
        {
            // Deleting the parent removes everything under it. Nothing happens if nothing was
            // created.
            var root = Path.GetDirectoryName(StationContextFolder);
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }
    }
}
