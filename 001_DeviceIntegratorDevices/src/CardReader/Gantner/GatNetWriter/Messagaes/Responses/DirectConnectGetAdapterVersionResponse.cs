/*
 * Adapter version response: a RequestStatus plus a ResultParameter holding one result string.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses
{
    public sealed class DirectConnectGetAdapterVersionResponse : DirectConnectParametrizedOutput<ResultParameter>, IResponse
    {
        public RequestStatus RequestStatus { get; set; }
    }
}
