/*
 * Terminate-all response that carries only a RequestStatus.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses
{
    public sealed class TerminateAllDevicesResponse : DirectConnectOutput, IResponse
    {
        public RequestStatus RequestStatus { get; set; }
    }
}
