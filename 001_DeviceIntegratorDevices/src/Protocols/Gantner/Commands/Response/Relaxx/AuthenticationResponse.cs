using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response.Relaxx
{
    /// <summary>
    /// Defines the command response for the authentication request A received from the server.
    /// </summary>
    public class AuthenticationResponseAEx : CommandResponse, IAuthenticationResponseA
    {
        /// <summary>
        /// Gets or sets the request information.
        /// </summary>
        [JsonProperty("Result")]
        public override Entities.ResultInformationEntity RequestStatus
        {
            // The status is read from the JSON property "Result" instead of "RequestStatus".
            get => base.RequestStatus;
            set => base.RequestStatus = value;
        }

        public string AuthenticationString { get; set; }

        public AuthenticationResponseAEx()
        {
            // Caption takes the name of AuthenticationResponseA, not this class, so
            // CommunicationController's caption check handles both types in the same branch.
            this.Caption = typeof(AuthenticationResponseA).Name;
        }
    }

    /// <summary>
    /// Defines the command response for the authentication request B received from the server.
    /// </summary>
    public class AuthenticationResponseBEx : CommandResponse
    {
        /// <summary>
        /// Gets or sets the request information.
        /// </summary>
        [JsonProperty("Result")]
        public override Entities.ResultInformationEntity RequestStatus
        {
            get => base.RequestStatus;
            set => base.RequestStatus = value;
        }

        public AuthenticationResponseBEx()
        {
            // Caption takes the name of AuthenticationResponseB, so the B branch in
            // CommunicationController matches this type as well.
            this.Caption = typeof(AuthenticationResponseB).Name;
        }
    }
}
