/*
 * Wraps the list of per-device configurations as one object; the stored list is the caller's own
 * instance.
 */
using System.Collections.Generic;

namespace DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration
{
    public sealed class DeviceConfigurations
    {
        public List<DeviceConfiguration> DevicesConfigurations { get; }

        public DeviceConfigurations(List<DeviceConfiguration> devicesConfigurations)
        {
            DevicesConfigurations = devicesConfigurations;
        }
    }
}
