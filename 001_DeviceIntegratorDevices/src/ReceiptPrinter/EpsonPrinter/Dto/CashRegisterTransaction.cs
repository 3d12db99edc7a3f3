/*
 * Describes a cash register transaction as a fiscal document that always reports itself as a
 * report. The numbered constructor stamps the local current time and pads the number with zeros.
 */
using System;
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

[DataContract]
public class CashRegisterTransaction : IReceiptFiscalDocument
{
    public CashRegisterTransaction(long number, decimal value)
    {
        Date = DateTime.Now;
        // For example, 42 becomes "00042". Numbers longer than five digits are kept in full.
        Number = string.Format("{0:D5}", number);
        Value = value;
    }

    public CashRegisterTransaction()
    {
    }

    [DataMember]
    public string Number { get; private set; }
    [DataMember]
    public DateTime Date { get; private set; }
    [DataMember]
    public decimal Value { get; internal set; }
    public bool IsReport => true;

    [DataMember]
    public string EmployeeName { get; private set; }

    [DataMember]
    public string CompanyName { get; private set; }

    [DataMember]
    public string CompanyDetails { get; private set; }
}
