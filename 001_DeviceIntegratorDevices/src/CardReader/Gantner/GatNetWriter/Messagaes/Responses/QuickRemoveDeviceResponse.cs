/*
 * Quick remove response that carries only a RequestStatus.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses
{
    public sealed class QuickRemoveDeviceResponse : DirectConnectOutput, IResponse
    {
        public RequestStatus RequestStatus { get; set; }
    }
}
