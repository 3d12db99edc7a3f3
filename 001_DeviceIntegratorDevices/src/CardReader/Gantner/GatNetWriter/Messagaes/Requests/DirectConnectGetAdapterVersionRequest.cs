/*
 * Parameterless adapter version request. Each instance gets a new random Id and the fixed caption
 * DC_GetAdapterVersionRequest.
 */
using System;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests
{
    public sealed class DirectConnectGetAdapterVersionRequest : IDirectConnectRequest
    {
        public Guid Id { get; }

        public string Caption { get; }

        public DirectConnectGetAdapterVersionRequest()
        {
            Id = Guid.NewGuid();
            Caption = "DC_GetAdapterVersionRequest";
        }
    }
}
