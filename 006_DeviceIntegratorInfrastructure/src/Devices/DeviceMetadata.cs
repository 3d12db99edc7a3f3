/*
 * Holds a device's display name and type name, as read from its DeviceAttribute by the metadata
 * provider.
 */
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Infrastructure.Devices
{
    public class DeviceMetadata
    {
        public string DisplayName { get;}

        public string TypeName { get; }

        public DeviceMetadata(string displayName, string typeName)
        {
            DisplayName = displayName;
            TypeName = typeName;
        }
    }
}
