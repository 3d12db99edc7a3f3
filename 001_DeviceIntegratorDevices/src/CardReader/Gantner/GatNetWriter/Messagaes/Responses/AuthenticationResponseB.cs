/*
 * Response carrying a request status and a LoggedIn flag.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses
{
    public sealed class AuthenticationResponseB: DirectConnectOutput, IResponse
    {
        public RequestStatus RequestStatus { get; set; }
        public bool LoggedIn { get; set; }
    }
}
