/*
 * Abstract base for ticket printers: it keeps the injected settings in a protected field for
 * subclasses and leaves printing, initialization and disposal to each concrete printer.
 */
using DeviceIntegrator.Devices.TicketPrinter.Dto;
using DeviceIntegrator.Infrastructure.Devices;
using NLog;
using LogManager = NLog.LogManager;

namespace DeviceIntegrator.Devices.TicketPrinter
{
    public abstract class TicketPrinter(ITicketPrinterSettings ticketPrinterSettings)
        : ITicketPrinter
    {
        protected readonly ITicketPrinterSettings _ticketPrinterSettings = ticketPrinterSettings;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public abstract PrintTicketStatus PrintTicket(TicketDto ticket);
        public abstract bool Initialize();
        public abstract void Dispose();
    }
}
