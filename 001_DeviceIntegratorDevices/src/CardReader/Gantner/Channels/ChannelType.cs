/*
 * Selects Local or DirectConnect transport for a Gantner channel.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.Channels;

public enum ChannelType
{
    Local, DirectConnect
}
