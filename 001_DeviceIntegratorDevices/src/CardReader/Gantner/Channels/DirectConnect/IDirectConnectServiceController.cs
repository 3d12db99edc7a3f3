/*
 * Contract for restarting the DirectConnect service, reporting success as a bool.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.Channels.DirectConnect;

public interface IDirectConnectServiceController
{
    bool TryRestart();
}
