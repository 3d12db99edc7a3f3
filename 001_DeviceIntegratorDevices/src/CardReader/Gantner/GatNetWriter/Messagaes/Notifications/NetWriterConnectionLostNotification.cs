/*
 * Connection lost notification with no data beyond the shared base fields.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Notifications
{
    public class NetWriterConnectionLostNotification : DirectConnectOutput
    {
    }
}
