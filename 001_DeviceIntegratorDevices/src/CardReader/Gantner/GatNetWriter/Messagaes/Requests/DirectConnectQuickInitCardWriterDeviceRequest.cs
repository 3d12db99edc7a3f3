/*
 * Quick init request for a card writer device, addressed by unique device id. It carries a
 * DeviceInformationParameter with the device type, remote location and TCP port. Both classes are
 * immutable, with all values fixed in the constructors. Each request gets a fresh Id and the
 * caption DC_QuickInitCardWriterDeviceRequest.
 */
using System;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests
{
    public sealed class DirectConnectQuickInitCardWriterDeviceRequest : IDirectConnectParameterRequest<DeviceInformationParameter>
    {
        public Guid Id { get; }
        public string Caption { get; }
        public string UniqueDeviceId { get; }
        public DeviceInformationParameter Parameters { get; }

        public DirectConnectQuickInitCardWriterDeviceRequest(string uniqueDeviceId, DeviceInformationParameter parameters)
        {
            Id = Guid.NewGuid();
            Caption = "DC_QuickInitCardWriterDeviceRequest";
            UniqueDeviceId = uniqueDeviceId;
            Parameters = parameters;
        }
    }

    public sealed class DeviceInformationParameter
    {
        public string DeviceType { get; }
        public string RemoteLocation { get; }
        public int TcpPort { get; }

        public DeviceInformationParameter(string deviceType, string remoteLocation, int tcpPort)
        {
            DeviceType = deviceType;
            RemoteLocation = remoteLocation;
            TcpPort = tcpPort;
        }
    }
}
