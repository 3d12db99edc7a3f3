/*
 * Registers a second card reader device type through its Device attribute, with its own identifier
 * and display name and the same settings interfaces. It adds no behaviour: the constructor hands
 * every dependency unchanged to the base class.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.CardReader.Gantner.Channels;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using Microsoft.AspNetCore.SignalR;

namespace DeviceIntegrator.Devices.CardReader.Gantner
{
    [Device(DeviceKind.CardReader, "Gantner6000FCardReader", "GAT Writer 6000F", typeof(ICardReaderSettings), typeof(IGantnerCardReaderSettings))]
    public class Gantner6000FCardReader : GantnerCardReader
    {
        public Gantner6000FCardReader(IGantnerCardReaderSettings gantnerCardReaderSettings, IHubContext hubContext, IGantnerChannelFactory channelFactory) : base(gantnerCardReaderSettings, hubContext, channelFactory)
        {
        }
    }
}
