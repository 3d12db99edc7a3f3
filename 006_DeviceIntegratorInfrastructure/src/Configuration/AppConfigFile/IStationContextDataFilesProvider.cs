/*
 * Exposes the station context folder, the paths of its configuration and database files, the
 * database connection string and the RDLC folder. TryGetConfigurationCacheFilePath uses the
 * bool-and-out try pattern.
 */
namespace DeviceIntegrator.Infrastructure.Configuration.AppConfigFile
{
    public interface IStationContextDataFilesProvider
    {
        string StationContextFolder { get; }
        string ConfigurationFileName { get; }
        string ConfigurationFilePath { get; }
        string DatabaseFilePath { get; }
        string DatabaseConnectionString { get; }
        bool ContextFilesExists { get; }

        string GetStationContextFilePath(string fileName);

        bool TryGetConfigurationCacheFilePath(out string configurationFileCachePath);

        string GetRdlcFolderPath();
    }
}
