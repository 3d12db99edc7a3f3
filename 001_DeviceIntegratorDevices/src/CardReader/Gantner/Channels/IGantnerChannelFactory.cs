/*
 * Creates Gantner channels for a reader and a channel type. GetGATChannelInstance takes a nullable
 * silent mode, while CreateGATChannelInstance requires one.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.Channels;

public interface IGantnerChannelFactory
{
    IGantnerChannel GetGATChannelInstance(
        IGantnerCardReader gatCardReader, 
        ChannelType channelType, 
        bool? silentMode);

    IGantnerChannel CreateGATChannelInstance(
        IGantnerCardReader gatCardReader, 
        ChannelType channelType, 
        bool silentMode);
}
