/*
 * One device entry in the device list response. Unlike the request-side
 * DeviceInformationParameter, its properties are settable and the port is named Port.
 * OwnerClientName is typed as a Guid.
 */
using System;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses
{
    public sealed class DeviceInfoParameter
    {
        public string DeviceType { get; set; }
        public string RemoteLocation { get; set; }
        public int Port { get; set; }
        public string DeviceId { get; set; }
        public Guid OwnerClientName { get; set; }
        public string State { get; set; }
        public string CustomStateDescription { get; set; }
        public bool SendNotificationsToAllAdapters { get; set; }
    }
}
