/*
 * Request naming one device by unique id, with a fresh Id and the caption
 * DC_QuickRemoveDeviceRequest. Unlike most request classes here, it is not sealed.
 */
using System;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests
{
    public class QuickRemoveDeviceRequest : IDirectConnectDeviceRequest
    {
        public Guid Id { get; }
        public string Caption { get; }
        public string UniqueDeviceId { get; }

        public QuickRemoveDeviceRequest(string uniqueDeviceId)
        {
            Id = Guid.NewGuid();
            Caption = "DC_QuickRemoveDeviceRequest";
            UniqueDeviceId = uniqueDeviceId;
        }
    }
}
