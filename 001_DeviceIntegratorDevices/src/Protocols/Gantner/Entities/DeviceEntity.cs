/*
 * Holds a managed device's type, network location, port and id. ToString renders these as "type,
 * (location - port)".
 */
using DeviceIntegrator.Devices.Protocols.Gantner.Enums;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Entities
{
    public class DeviceEntity
    {
        public ManagedDeviceType DeviceType { get; set; }
        public string RemoteLocation { get; set; }
        public int Port { get; set; }
        public string DeviceId { get; set; }

        public override string ToString()
        {
            return string.Format("{0}, ({1} - {2})", DeviceType.ToString(), RemoteLocation, Port);
        }
    }
}
