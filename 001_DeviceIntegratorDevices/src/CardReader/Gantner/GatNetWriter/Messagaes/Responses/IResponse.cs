/*
 * Response shape whose only member is a settable RequestStatus.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses;

public interface IResponse
{
    RequestStatus RequestStatus { get; set; }
}
