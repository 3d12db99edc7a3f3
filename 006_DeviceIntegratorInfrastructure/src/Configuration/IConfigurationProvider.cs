/*
 * Fetches device configurations asynchronously, reporting success alongside the list, and
 * downloads a named RDLC file to a target path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DeviceIntegrator.Infrastructure.Configuration
{
    public interface IConfigurationProvider
    {
        Task<(bool isSuccess, List<DeviceConfig> cloudConfigs)> TryFetchDevicesConfigsAsync();

        bool TryDownloadRdlcFile(string rdlcName, string targetFileFullPath);
    }
}
