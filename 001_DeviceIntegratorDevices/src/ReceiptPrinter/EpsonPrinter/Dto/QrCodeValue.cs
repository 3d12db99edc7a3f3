/*
 * Holds a QR code as a Base64 string together with a product name.
 */
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

[DataContract]
public class QrCodeValue
{
  [DataMember]
  public string QrCodeBase64 { get; set; }
  [DataMember]
  public string ProductName { get; set; }
}
