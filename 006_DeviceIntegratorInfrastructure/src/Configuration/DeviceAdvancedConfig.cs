/*
 * Immutable description of one device: its kind, name, connection, activity and selection flags,
 * implementation type name and settings array. All values are set once through the constructor,
 * and the private setters leave no way to change them from outside.
 */
namespace DeviceIntegrator.Infrastructure.Configuration
{
    public class DeviceAdvancedConfig
    {
        public string DeviceKind { get; private set; }
        public string DeviceName { get; private set; }
        public bool IsConnected { get; private set; }
        public bool IsActive { get; private set; }
        public bool IsSelected { get; private set; }
        public string DeviceImplementationTypeName { get; private set; }
        public DeviceConfig[] Configuration { get; private set; }

        public DeviceAdvancedConfig(string deviceKind, string deviceName, bool isConnected, bool isActive, bool isSelected, string deviceImplementationTypeName, DeviceConfig[] configuration)
        {
            DeviceKind = deviceKind;
            DeviceName = deviceName;
            IsConnected = isConnected;
            IsActive = isActive;
            IsSelected = isSelected;
            DeviceImplementationTypeName = deviceImplementationTypeName;
            Configuration = configuration;
        }
    }
}
