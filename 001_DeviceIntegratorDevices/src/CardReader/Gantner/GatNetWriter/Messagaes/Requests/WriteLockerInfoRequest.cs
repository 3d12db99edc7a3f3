/*
 * Request to write locker segments to the card at one device. Its payload type comes from the
 * Responses namespace. Segments read with ReadLockerInfoRequest can therefore be edited and sent
 * back as the same objects, as both in-card systems do.
 */
using System;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests
{
    public sealed class WriteLockerInfoRequest : IDirectConnectParameterRequest<LockerSegmentsParameter>
    {
        public Guid Id { get; }
        public string Caption { get; }
        public string UniqueDeviceId { get; }
        public LockerSegmentsParameter Parameters { get; }

        public WriteLockerInfoRequest(string uniqueDeviceId, LockerSegmentsParameter parameters)
        {
            Id = Guid.NewGuid();
            Caption = "NW_WriteLockerInfoRequest";
            UniqueDeviceId = uniqueDeviceId;
            Parameters = parameters;
        }
    }
}
