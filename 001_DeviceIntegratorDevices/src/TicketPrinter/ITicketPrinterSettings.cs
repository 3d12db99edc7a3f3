/*
 * Declares two ticket printer settings: a text key with an empty default that is not marked
 * manual, and a manual SystemPrinter-typed key with a named default printer; each carries a
 * RenameDeviceKey name.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using System;

namespace DeviceIntegrator.Devices.TicketPrinter
{
    [Settings("TicketPrinter.", default, DeviceKind.TicketPrinter)]
    public interface ITicketPrinterSettings
    {
        [DeviceKey("", DeviceConfig.ConfigValueType.Text, IsManualSetting = false, DisplayName = "Ticket printer")]
        [RenameDeviceKey("ITicketPrinter")]
        public string SelectedTicketPrinter { get; }

        /// <summary>
        /// Its RenameDeviceKey name is exactly the same string as its display name.
        /// </summary>
        [DeviceKey("Microsoft XPS Document Writer", DeviceConfig.ConfigValueType.SystemPrinter, IsManualSetting = true, DisplayName = "Ticket printer name")]
        [RenameDeviceKey("Ticket printer name")]
        public string TicketPrinterName { get; }
    }
}
