/*
 * Authentication request carrying a caller-supplied authentication string. Like the other
 * requests, each instance gets a new random Id and a fixed caption.
 */
using System;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests
{
    public sealed class AuthenticationRequestB: IDirectConnectRequest
    {
        public Guid Id { get; }
        public string Caption { get; }
        public string AuthenticationString { get; }

        public AuthenticationRequestB(string authenticationString)
        {
            Id = Guid.NewGuid();
            Caption = "AuthenticationRequestB";
            AuthenticationString = authenticationString;
        }
    }
}
