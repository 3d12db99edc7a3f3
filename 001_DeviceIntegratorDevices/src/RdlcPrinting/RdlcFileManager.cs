using System.IO.Abstractions;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.RdlcPrinting;

/// <summary>
/// Report templates live in the station's RdlcFiles folder; one not there yet is downloaded from
/// PosWeb first. When that fails the path is still returned, and callers report the missing file.
/// </summary>
[Dependency]
public class RdlcFileManager : IRdlcFileManager
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IStationContextDataFilesProvider _dataFilesProvider;
    private readonly IConfigurationProvider _configurationProvider;
    private readonly IFileSystem _fileSystem;

    public RdlcFileManager(IStationContextDataFilesProvider dataFilesProvider, IConfigurationProvider configurationProvider, IFileSystem fileSystem)
    {
        _dataFilesProvider = dataFilesProvider;
        _configurationProvider = configurationProvider;
        _fileSystem = fileSystem;
    }

    public string GetRdlcFileFullPath(string fileName)
    {
        var folder = _dataFilesProvider.GetRdlcFolderPath();
        var path = _fileSystem.Path.Combine(folder, fileName);
        if (!_fileSystem.File.Exists(path))
        {
            _fileSystem.Directory.CreateDirectory(folder);
            if (!_configurationProvider.TryDownloadRdlcFile(fileName, path))
            {
                Logger.Error("Report template {0} is neither in {1} nor could it be downloaded", fileName, folder);
            }
        }

        return path;
    }
}
