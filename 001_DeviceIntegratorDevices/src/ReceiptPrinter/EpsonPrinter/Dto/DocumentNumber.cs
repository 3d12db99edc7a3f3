/*
 * Holds two document counters and a date as serializable data members, with no logic of its own.
 */
using System;
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

[DataContract]
public class DocumentNumber
{
    [DataMember]
    public long TotalNumber { get; set; }
    [DataMember]
    public long Number { get; set; }
    [DataMember]
    public DateTime Date { get; set; }
}
