/*
 * Aggregates printer statistics, document numbers, VAT groups and documents into a single data
 * contract. The constructor fills every member, so a new instance has no null members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

[DataContract]
public class ReceiptPrinterData
{
    public ReceiptPrinterData()
    {
        Total = new ReceiptStat();
        Day = new ReceiptStat();
        Shift = new ReceiptStat();
        LastDocument = new DocumentNumber();
        VatGroups = new List<VatGroup>();
        LastReceipt = new DocumentNumber();
        Documents = new List<IReceiptFiscalDocument>();
    }

    /// <summary>
    /// The Order values put Shift (2) ahead of Day (3) in serialized output, even though Day is
    /// declared first.
    /// </summary>
    [DataMember(Order = 1)]
    public ReceiptStat Total { get; set; }
    [DataMember(Order = 3)]
    public ReceiptStat Day { get; set; }
    [DataMember(Order = 2)]
    public ReceiptStat Shift { get; set; }
    [DataMember(Order = 4)]
    public DocumentNumber LastReceipt { get; set; }
    [DataMember(Order = 5)]
    public DocumentNumber LastDocument { get; set; }
    [DataMember(Order = 6)]
    public List<VatGroup> VatGroups { get; set; }
    [DataMember(Order = 7)]
    public List<IReceiptFiscalDocument> Documents { get; set; }
}
