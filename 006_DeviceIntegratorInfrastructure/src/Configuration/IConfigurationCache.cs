/*
 * Returns the cached list of device configurations.
 */
using System.Collections.Generic;

namespace DeviceIntegrator.Infrastructure.Configuration
{
    public interface IConfigurationCache
    {
        IList<DeviceConfig> GetDevicesConfigs();
    }
}
