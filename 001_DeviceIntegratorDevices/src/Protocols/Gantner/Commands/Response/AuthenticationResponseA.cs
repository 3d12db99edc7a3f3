/*
 * Carries the authentication string that CommunicationController reads through
 * IAuthenticationResponseA; its caption equals the class name.
 */
namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response
{
    public class AuthenticationResponseA : CommandResponse, IAuthenticationResponseA
    {
        public string AuthenticationString { get; set; }

        public AuthenticationResponseA()
        {
            this.Caption = this.GetType().Name;
        }
    }
}
