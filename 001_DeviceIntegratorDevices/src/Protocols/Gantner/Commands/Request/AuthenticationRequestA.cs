using System.Collections.Generic;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request
{
    /// <summary>
    /// Defines the command for the authentication request A.
    /// </summary>
    public class AuthenticationRequestA : CommandBase
    {
        /// <summary>
        /// Initializes the <see cref="AuthenticationRequestA"/> class.
        /// </summary>
        public AuthenticationRequestA()
        {
            // Caption is the class name, "AuthenticationRequestA".
            this.Caption = this.GetType().Name;
        }

        /// <summary>
        /// [JsonIgnore] keeps the Parameters dictionary out of the serialized request.
        /// </summary>
        [JsonIgnore]
        public override Dictionary<string, object> Parameters
        {
            get => base.Parameters;
            set => base.Parameters = value;
        }
    }
}
