/*
 * Request to read the locker segments of the card at one device. Both in-card systems send it
 * through their read handler and receive a ReadLockerInfoResponse.
 */
using System;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests
{
    public sealed class ReadLockerInfoRequest : IDirectConnectDeviceRequest
    {
        public Guid Id { get; }
        public string Caption { get; }
        public string UniqueDeviceId { get; }

        public ReadLockerInfoRequest(string uniqueDeviceId)
        {
            Id = Guid.NewGuid();
            Caption = "NW_ReadLockerInfoRequest";
            UniqueDeviceId = uniqueDeviceId;
        }
    }
}
