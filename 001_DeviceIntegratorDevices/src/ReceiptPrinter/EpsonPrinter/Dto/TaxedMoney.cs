/*
 * Holds net, gross and VAT amounts as public serialized fields. The + operator returns a new
 * instance that sums each component and leaves both operands unchanged. A null operand throws.
 */
using System.Runtime.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto
{
  [DataContract]
  public class TaxedMoney
  {
    [DataMember]
    public decimal Netto;

    [DataMember]
    public decimal Brutto;

    [DataMember]
    public decimal Vat;

    public TaxedMoney()
    {
    }

    public TaxedMoney(decimal n, decimal b, decimal v)
    {
      Netto = n;
      Brutto = b;
      Vat = v;
    }

    public static TaxedMoney operator +(TaxedMoney a, TaxedMoney b)
    {
      return new TaxedMoney(a.Netto + b.Netto, a.Brutto + b.Brutto, a.Vat + b.Vat);
    }
  }
}
