/*
 * Registers a card reader device type through its Device attribute, giving its identifier, display
 * name and both settings interfaces. It adds no behaviour: the constructor passes its settings,
 * hub context and channel factory unchanged to the base class.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.CardReader.Gantner.Channels;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using Microsoft.AspNetCore.SignalR;

namespace DeviceIntegrator.Devices.CardReader.Gantner
{
    [Device(DeviceKind.CardReader, "Gantner5250BCardReader", "GAT Writer 5250B", typeof(ICardReaderSettings), typeof(IGantnerCardReaderSettings))]
    public class Gantner5250BCardReader : GantnerCardReader
    {
        public Gantner5250BCardReader(IGantnerCardReaderSettings gantnerCardReaderSettings, IHubContext hubContext, IGantnerChannelFactory channelFactory) : base(gantnerCardReaderSettings, hubContext, channelFactory)
        {
        }
    }
}
