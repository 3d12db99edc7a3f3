using System;
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

/// <summary>
/// The club's own data as printed on the receipt.
/// </summary>
[DataContract]
public class ClubData
{
    [DataMember]
    public string Name { get; set; }
    [DataMember]
    public string BuildingName { get; set; }
    [DataMember]
    public string Street { get; set; }
    [DataMember]
    public string PostalCode { get; set; }
    [DataMember]
    public string Email { get; set; }
    [DataMember]
    public string PhoneNo { get; set; }
    [DataMember]
    public string City { get; set; }
    [DataMember]
    public string State { get; set; }
    /// <summary>
    /// Nullable, so a club with no opening date set can still be sent.
    /// </summary>
    [DataMember]
    public DateTime? OpeningDate { get; set; }
}
