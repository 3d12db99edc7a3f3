/*
 * Prints a booking ticket on the configured ticket printer for SignalR clients, turning a missing
 * printer, a failed print status or an I/O error into device exceptions with the
 * booking-ticket-printer prefix.
 */
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.TicketPrinter;
using DeviceIntegrator.Devices.TicketPrinter.Dto;
using DeviceIntegrator.Infrastructure.Devices;
using Microsoft.AspNetCore.SignalR;
using NLog;
using System.IO;
using System.Threading.Tasks;

namespace SignalRHost.Hubs
{
    public class TicketPrinterHub : Hub
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IDeviceFactory _deviceFactory;

        private readonly ITicketPrinterSettings _ticketPrinterSettings;

        public TicketPrinterHub(IDeviceFactory deviceFactory, ITicketPrinterSettings ticketPrinterSettings)
        {
            _deviceFactory = deviceFactory;
            _ticketPrinterSettings = ticketPrinterSettings;
        }

        public Task PrintTicket(TicketDto ticketDto)
        {
            return Task.Run(() =>
            {
                Logger.Trace("TicketPrinterHub.PrintTicket INVOKING");
                try
                {
                    // The printer is resolved from the selected setting on every call rather than
                    // held by the hub.
                    var ticketPrinter = _deviceFactory.Create<ITicketPrinter>(_ticketPrinterSettings.SelectedTicketPrinter);

                    // A null from the factory means the printer is not connected, and this is
                    // reported before any print is attempted.
                    if (ticketPrinter == null)
                    {
                        Logger.Error("Booking ticket printer is not connected.");
                        throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.BookingTicketPrinter, ErrorCodeEnum.DeviceNotConnected));
                    }

                    Logger.Debug("TicketPrinterHub.PrintTicket TICKET PRINTER START PRINT");
                    var result = ticketPrinter.PrintTicket(ticketDto);

                    // Only DeviceOffline and Error fail the call; DeviceOffline maps to
                    // DeviceNotAvailable and Error to the code built with "1". Any other status
                    // completes normally.
                    switch (result)
                    {
                        case PrintTicketStatus.DeviceOffline:
                            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.BookingTicketPrinter, ErrorCodeEnum.DeviceNotAvailable));
                        case PrintTicketStatus.Error:
                            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.BookingTicketPrinter, "1"));
                    }
                }
                catch (IOException ex)
                {
                    // Only IOException is caught and remapped to DeviceNotAvailable; other
                    // exceptions fault the returned task as they are.
                    Logger.Error(ex, "Failed to print ticket, the device might not be available");
                    throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.BookingTicketPrinter, ErrorCodeEnum.DeviceNotAvailable));
                }
                finally
                {
                    Logger.Trace("TicketPrinterHub.PrintTicket INVOKED");
                }
            });
        }
    }
}
