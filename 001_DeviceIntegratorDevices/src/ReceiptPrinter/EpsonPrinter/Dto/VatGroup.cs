/*
 * Pairs a VAT rate and symbol with a TaxedMoney value. Both constructors allocate Value, so the
 * Netto, Brutto and Vat pass-through accessors work on a new instance.
 */
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

[DataContract]
public class VatGroup
{
    public VatGroup()
    {
        Value = new TaxedMoney();
    }

    public VatGroup(decimal vatRate, string symbol)
    {
        Value = new TaxedMoney();
        VatRate = vatRate;
        Symbol = symbol;
    }

    [DataMember]
    public decimal VatRate { get; set; }
    [DataMember]
    public string Symbol { get; set; }
    [DataMember]
    public TaxedMoney Value { get; set; }

    public decimal Netto => Value.Netto;

    public decimal Brutto => Value.Brutto;

    public decimal Vat => Value.Vat;
}
