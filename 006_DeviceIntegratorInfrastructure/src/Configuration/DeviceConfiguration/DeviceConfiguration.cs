/*
 * Plain holder for one device's name, display name, kind and setting entries, fixed at
 * construction; the list itself stays mutable and is the caller's own instance.
 */
using Quaratro.Common.Devices;
using System.Collections.Generic;

namespace DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration
{
    public class DeviceConfiguration
    {
        public string Name { get; }

        public DeviceKind Kind { get; }

        public string DisplayName { get; }

        public List<DeviceConfig> Configuration { get; }

        public DeviceConfiguration(string name, string displayName, DeviceKind kind, List<DeviceConfig> configuration)
        {
            Name = name;
            DisplayName = displayName;
            Kind = kind;
            Configuration = configuration;
        }
    }
}
