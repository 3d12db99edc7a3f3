/*
 * Represents a state report numbered with the next document number, zero-padded to five digits,
 * and dated at construction. Value is set by the caller. CompanyName and CompanyDetails have
 * private setters that nothing here assigns.
 */
using System;
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto
{
  [DataContract]
    public class StateReport : IReceiptFiscalDocument
  {
    public StateReport()
    {
      this.Date = DateTime.Now;
    }

    public StateReport(long nextDocumentNumber, string employeeName)
    {
      Number = string.Format("{0:D5}", nextDocumentNumber);
      this.Date = DateTime.Now;
      EmployeeName = employeeName;
    }
    [DataMember]
    public string Number { get; set; }
    [DataMember]
    public DateTime Date { get; set; }
    [DataMember]
    public decimal Value { get; set; }
    public bool IsReport => true;

    [DataMember]
    public string EmployeeName { get; private set; }

    [DataMember]
    public string CompanyName { get; private set; }

    [DataMember]
    public string CompanyDetails { get; private set; }
  }
}
