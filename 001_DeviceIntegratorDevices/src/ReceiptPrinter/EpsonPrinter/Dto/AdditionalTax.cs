/*
 * Holds one additional tax entry as a data contract. ReceiptInfo only checks whether its list of
 * these entries is non-empty, and uses that to switch how it computes totals.
 */
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

[DataContract]
public class AdditionalTax
{
  [DataMember]
  public string Name { get; set; }
  [DataMember]
  public bool IsPercentage { get; set; }
  [DataMember]
  public decimal Value { get; set; }
  [DataMember]
  public decimal CalculatedValue { get; set; }
  [DataMember]
  public decimal AmountNetto { get; set; }
  [DataMember]
  public decimal AmountBrutto { get; set; }
}
