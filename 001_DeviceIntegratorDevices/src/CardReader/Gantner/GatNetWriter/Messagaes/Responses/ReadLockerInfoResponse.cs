/*
 * Read response whose Parameters hold the card's locker segments. The callers check
 * RequestStatus.Successful before using them.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses
{
    public sealed class ReadLockerInfoResponse : DirectConnectParametrizedOutput<LockerSegmentsParameter>, IResponse
    {
        public RequestStatus RequestStatus { get; set; }
    }
}
