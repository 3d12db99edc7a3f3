/*
 * Holds the ticket data passed to a ticket printer, including an optional logo and QR code.
 */
using System;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

namespace DeviceIntegrator.Devices.TicketPrinter.Dto
{
    public class TicketDto
    {
        public string ClubZone { get; set; }
        public int Number { get; set; }
        public string EventName { get; set; }
        /// <summary>
        /// Example: an EventName of "Yoga" makes this true, while null, empty or all-space values
        /// make it false.
        /// </summary>
        public bool IsBooking => !String.IsNullOrWhiteSpace(EventName);
        public DateTime StartDate { get; set; }
        public string User { get; set; }
        public string UserNumber { get; set; }
        public string Employee { get; set; }
        public byte[] Logo { get; set; }

        public QrCodeValue QrCode { get; set; }
    }
}
