/*
 * A disposable device that prints a ticket DTO and reports the outcome as a PrintTicketStatus
 * value.
 */
using DeviceIntegrator.Devices.TicketPrinter.Dto;
using DeviceIntegrator.Infrastructure.Devices;
using System;

namespace DeviceIntegrator.Devices.TicketPrinter
{
    public interface ITicketPrinter : IDevice, IDisposable
    {
        PrintTicketStatus PrintTicket(TicketDto ticket);
    }

    /// <summary>
    /// Implicit values run from OK = 0 to DeviceOffline = 4.
    /// </summary>
    public enum PrintTicketStatus
    {
        OK,
        Error,
        PrinterNotSelected,
        SuccessOutOfTickets,
        DeviceOffline
    }
}
