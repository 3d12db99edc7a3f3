/*
 * Describes one receipt line as a data contract. Per-unit gross and net amounts are multiplied by
 * Quantity to give line totals. The key properties let ReceiptInfo treat lines that share an
 * identity, quantity and total as one.
 */
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto
{
  [DataContract]
  public class PurchaseItem
  {
    [DataMember]
    public long? Id { get; set; }

    [DataMember]
    public string Name { get; set; }

    [DataMember]
    public decimal Quantity { get; set; }

    [DataMember]
    public decimal AmountBrutto { get; set; }
    
    [DataMember]
    public decimal AmountNetto { get; set; }
    
    public decimal TotalBrutto => AmountBrutto * Quantity;
    
    public decimal TotalNetto => AmountNetto * Quantity;
    
    public decimal TotalVat => AmoutVat * Quantity;

    [DataMember]
    public decimal VatRate { get; set; }

    [DataMember]
    public string VatSymbol { get; set; }

    /// <summary>
    /// This is the per-unit difference between gross and net. For example, 12.30 - 10.00 = 2.30, so
    /// TotalVat at Quantity 2 is 4.60.
    /// </summary>
    public decimal AmoutVat => AmountBrutto - AmountNetto;

    [DataMember]
    public string AdditionalTaxName { get; set; }
    
    [DataMember]
    public bool AdditionalTaxIsPercentage { get; set; }

    [DataMember]
    public decimal AdditionalTaxValue { get; set; }
    
    [DataMember]
    public decimal AdditionalTaxCalculatedValue { get; set; }
    
    [DataMember]
    public int ItemNumber { get; set; }

    /// <summary>
    /// The key uses Id when it is present and Name otherwise. For example, Id 5, Quantity 2 and
    /// TotalBrutto 24.60 give "5_2_24.60", with decimals formatted in the current culture.
    /// IgnoreDataMember keeps the key out of serialized data.
    /// </summary>
    [IgnoreDataMember]
    public string TotalBruttoPurchaseKey => $"{(Id.HasValue ? Id.Value.ToString() : Name)}_{Quantity}_{TotalBrutto}";

    [IgnoreDataMember]
    public string TotalNettoPurchaseKey => $"{(Id.HasValue ? Id.Value.ToString() : Name)}_{Quantity}_{TotalBrutto}";
    
    [IgnoreDataMember]
    public string TotalVatPurchaseKey => $"{(Id.HasValue ? Id.Value.ToString() : Name)}_{Quantity}_{TotalVat}";
  }
}
