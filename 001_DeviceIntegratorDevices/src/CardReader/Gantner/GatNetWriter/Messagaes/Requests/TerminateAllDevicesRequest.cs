/*
 * Parameterless request that names no device, with a fresh Id and the caption
 * DC_TerminateAllDevicesRequest.
 */
using System;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests
{
    public sealed class TerminateAllDevicesRequest : IDirectConnectRequest
    {
        public Guid Id { get; }
        public string Caption { get; }

        public TerminateAllDevicesRequest()
        {
            Id = Guid.NewGuid();
            Caption = "DC_TerminateAllDevicesRequest";
        }
    }
}
