/*
 * A device request that also carries a typed, covariant parameter payload.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests;

public interface IDirectConnectParameterRequest<out TParameters> : IDirectConnectDeviceRequest
{
    TParameters Parameters { get; }
}
