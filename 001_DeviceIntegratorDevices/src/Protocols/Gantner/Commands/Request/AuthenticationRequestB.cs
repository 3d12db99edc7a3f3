using System.Collections.Generic;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request
{
    /// <summary>
    /// Defines the command for the authentication request B.
    /// </summary>
    public class AuthenticationRequestB : CommandBase
    {
        /// <summary>
        /// Initializes the <see cref="AuthenticationRequestB"/> class.
        /// </summary>
        public AuthenticationRequestB()
        {
            // Caption is the class name, "AuthenticationRequestB".
            this.Caption = this.GetType().Name;
        }

        /// <summary>
        /// Gets or sets the authentication string.
        /// </summary>
        public string AuthenticationString { get; set; }

        /// <summary>
        /// Parameters is left out of the Newtonsoft JSON. AuthenticationString is the payload that
        /// remains.
        /// </summary>
        [JsonIgnore]
        public override Dictionary<string, object> Parameters
        {
            get => base.Parameters;
            set => base.Parameters = value;
        }
    }
}
