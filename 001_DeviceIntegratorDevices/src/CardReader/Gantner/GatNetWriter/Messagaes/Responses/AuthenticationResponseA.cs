/*
 * Response carrying a request status and an authentication string.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses
{
    public sealed class AuthenticationResponseA: DirectConnectOutput, IResponse
    {
        public RequestStatus RequestStatus { get; set; }
        public string AuthenticationString { get; set; }
    }
}
