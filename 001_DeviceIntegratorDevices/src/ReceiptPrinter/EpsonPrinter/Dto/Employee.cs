using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

/// <summary>
/// The cashier who issued the document.
/// </summary>
[DataContract]
public class Employee
{
    [DataMember]
    public string Login { get; set; }
    /// <summary>
    /// Sits beside FirstName and LastName, and nothing here derives one from the others.
    /// </summary>
    [DataMember]
    public string Name { get; set; }
    [DataMember]
    public string FirstName { get; set; }
    [DataMember]
    public string LastName { get; set; }
    [DataMember]
    public string Identifier { get; set; }
}
