/*
 * Parameterless authentication request. Each instance gets a new random Id and the fixed caption
 * "AuthenticationRequestA".
 */
using System;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests
{
    public sealed class AuthenticationRequestA: IDirectConnectRequest
    {
        public Guid Id { get; }
        public string Caption { get; }

        public AuthenticationRequestA()
        {
            Id = Guid.NewGuid();
            Caption = "AuthenticationRequestA";
        }
    }
}
