using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

/// <summary>
/// VAT totals for one VAT symbol, with the brutto and netto sums of its items.
/// </summary>
[DataContract]
public class VatValueItem
{
    /// <summary>
    /// Łączna wartość (suma cen brutto z pozycji)
    /// </summary>
    [DataMember]
    public decimal TotalValue { get; set; }
    /// <summary>
    /// Łączna wartość netto
    /// </summary>
    [DataMember]
    public decimal TotalNetValue { get; set; }
    /// <summary>
    /// Symbol VAT
    /// </summary>
    [DataMember]
    public string VatSymbol { get; set; }
    /// <summary>
    /// Wartość VAT
    /// </summary>
    [DataMember]
    public decimal Vat { get; set; }
}
