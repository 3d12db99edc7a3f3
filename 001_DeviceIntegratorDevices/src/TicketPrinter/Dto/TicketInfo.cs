/*
 * A flat, serializable ticket record bound to the report under the data source name "TicketData".
 * It adds barcode and QR images as bytes.
 */
using DeviceIntegrator.Devices.RdlcPrinting;
using System;
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.TicketPrinter.Dto
{
    /// <summary>
    /// This name matches the key EpsonTicketPrinter uses when it adds the report data source.
    /// </summary>
    [ReportDataSource(Name = "TicketData")]
    [DataContract]
    public class TicketInfo
    {
        [DataMember]
        public string ClubZone { get; set; }
        [DataMember]
        public string EventName { get; set; }
        [DataMember]
        public byte[] Logo { get; set; }
        [DataMember]
        public int Number { get; set; }
        [DataMember]
        public DateTime StartDate { get; set; }
        [DataMember]
        public string User { get; set; }
        [DataMember]
        public string UserNumber { get; set; }
        [DataMember]
        public string Employee { get; set; }
        /// <summary>
        /// Empty rather than null when barcode generation fails.
        /// </summary>
        [DataMember]
        public byte[] UserNumberBarcode { get; set; }
        [DataMember]
        public byte[] QRCode { get; set; }
    }
}
