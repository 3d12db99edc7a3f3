/*
 * Stores a running money total and the entry count for one payment bucket used by ReceiptStat.
 */
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

[DataContract]
public class ReceiptPaymentData
{
    [DataMember]
    public decimal Value { get; set; }
    [DataMember]
    public long Count { get; set; }
}
