/*
 * Builds every path the station uses from one root under the machine-wide application data folder,
 * combining parts through the injected file-system path API, so each property recomputes its value
 * on every read.
 */
using System;
using System.IO.Abstractions;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Infrastructure.Configuration.AppConfigFile
{
    [Dependency]
    public sealed class StationContextDataFilesProvider : IStationContextDataFilesProvider
    {
        private readonly IFileSystem _fileSystem;

        public StationContextDataFilesProvider(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// C:\ProgramData\Quaratro\VelvoLix
        /// </summary>
        public string StationContextFolder
        {
            get
            {
                return _fileSystem.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Quaratro",
                    "VelvoLix");
            }
        }

        public string ConfigurationFileName
        {
            get { return "app.cfg.json"; }
        }

        public string ConfigurationFilePath
        {
            get { return _fileSystem.Path.Combine(StationContextFolder, ConfigurationFileName); }
        }

        public string DatabaseFilePath
        {
            get { return _fileSystem.Path.Combine(StationContextFolder, "DiLocalDb.db"); }
        }

        public string DatabaseConnectionString
        {
            // For a context folder F this yields "Data Source=F\DiLocalDb.db;".
            get { return "Data Source=" + DatabaseFilePath + ";"; }
        }

        public bool ContextFilesExists
        {
            // Both the folder and the configuration file must exist; the database and other files
            // are not checked.
            get { return _fileSystem.Directory.Exists(StationContextFolder) && _fileSystem.File.Exists(ConfigurationFilePath); }
        }

        /// <summary>
        /// Combines the given name with the context folder; a rooted name makes Path.Combine return
        /// that name unchanged.
        /// </summary>
        public string GetStationContextFilePath(string fileName)
        {
            return _fileSystem.Path.Combine(StationContextFolder, fileName);
        }

        /// <summary>
        /// Always returns true; the out path is set first and the file's existence is not checked.
        /// </summary>
        public bool TryGetConfigurationCacheFilePath(out string configurationFileCachePath)
        {
            configurationFileCachePath = _fileSystem.Path.Combine(StationContextFolder, "cfg.data");
            return true;
        }

        public string GetRdlcFolderPath()
        {
            return _fileSystem.Path.Combine(StationContextFolder, "RdlcFiles");
        }
    }
}
