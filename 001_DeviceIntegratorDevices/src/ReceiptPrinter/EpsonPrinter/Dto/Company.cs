using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

/// <summary>
/// A company on the receipt: the seller, or the buyer when the receipt is for a company; the older User field also carries the client in this shape.
/// </summary>
[DataContract]
public class Company
{
    [DataMember]
    public string Name { get; set; }
    [DataMember]
    public string DepartmentName { get; set; }
    [DataMember]
    public string DepartmentAddress { get; set; }
    [DataMember]
    public string BillingAddress { get; set; }
    [DataMember]
    public string Nip { get; set; }
    [DataMember]
    public string Details { get; set; }
    [DataMember]
    public string PhoneNumber { get; set; }
    [DataMember]
    public string UserNumber { get; set; }
    [DataMember]
    public string Street { get; set; }
    [DataMember]
    public string City { get; set; }
    [DataMember]
    public string PostalCode { get; set; }
    [DataMember]
    public string State { get; set; }
    [DataMember]
    public string Phone { get; set; }
}
