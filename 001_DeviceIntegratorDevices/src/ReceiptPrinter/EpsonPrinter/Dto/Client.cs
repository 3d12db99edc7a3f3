using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

/// <summary>
/// The client (club member) the receipt is issued to.
/// </summary>
[DataContract]
public class Client
{
    [DataMember]
    public string Number { get; set; }
    [DataMember]
    public string FullName { get; set; }
    [DataMember]
    public string FirstName { get; set; }
    [DataMember]
    public string LastName { get; set; }
    [DataMember]
    public string PersonalId { get; set; }
}
