/*
 * Card printer that prints nothing: Initialize returns true and PrintCard returns OK for any
 * input.
 */
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using Quaratro.Common.Devices;

namespace DeviceIntegrator.Devices.Zebra
{
    [Device(DeviceKind.CardPrinter, "VirtualZebraPrinter", "Virtual Zebra", typeof(ICardPrinterSettings))]
    [VirtualDevice]
    public class VirtualZebraPrinter : ICardPrinter
    {
        public PrintCardStatus PrintCard(CardClub club, CardUser user)
        {
            return PrintCardStatus.OK;
        }

        public bool Initialize()
        {
            return true;
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Ignores its arguments and returns PrintCard's OK status.
        /// </summary>
        public object DoAction(params object[] args)
        {
            return PrintCard(null, null);
        }
    }
}
