/*
 * Card detected notification whose Parameters hold CardDataParameters.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Notifications
{
    public class NetWriterCardDetectedNotification : DirectConnectParametrizedOutput<CardDataParameters>
    {
    }
}
