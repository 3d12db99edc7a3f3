/*
 * A request aimed at one device, identified by its unique id.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests;

public interface IDirectConnectDeviceRequest : IDirectConnectRequest
{
    string UniqueDeviceId { get; }
}
