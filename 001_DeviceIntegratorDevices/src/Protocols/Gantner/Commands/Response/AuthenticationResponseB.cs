namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response
{
    /// <summary>
    /// Defines the command response for the authentication request B.
    /// </summary>
    public class AuthenticationResponseB : CommandResponse
    {
        /// <summary>
        /// Initializes the <see cref="AuthenticationResponseB"/> class.
        /// </summary>
        public AuthenticationResponseB()
        {
            // CommunicationController recognises this response by comparing Caption with
            // nameof(AuthenticationResponseB).
            this.Caption = this.GetType().Name;
        }
    }
}
