/*
 * Parameterless device list request. Every instance gets a fresh Id and the caption
 * DC_GetDevicesRequest.
 */
using System;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests
{
    public sealed class DirectConnectGetDevicesRequest: IDirectConnectRequest
    {
        public Guid Id { get; }
        public string Caption { get; }

        public DirectConnectGetDevicesRequest()
        {
            Id = Guid.NewGuid();
            Caption = "DC_GetDevicesRequest";
        }
    }
}
