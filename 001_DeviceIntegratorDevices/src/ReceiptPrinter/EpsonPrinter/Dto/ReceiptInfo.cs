/*
 * Represents a receipt document, exposed both as the "Receipt" report data source and as a data
 * contract. Its totals are not stored: they are computed from Items each time they are read. When
 * AdditionalTaxes has entries, items are grouped by their purchase keys, so lines that share a key
 * are counted once. Properties without DataMember are left out of serialization: ClubData,
 * VatSummary, AdditionalTaxes, ClubNumber, ReceiptQRCode and QrCodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using DeviceIntegrator.Devices.RdlcPrinting;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

[ReportDataSource(Name = "Receipt")]
[DataContract]
public class ReceiptInfo : IReceiptFiscalDocument
{
    [DataMember]
    [Obsolete("Do prezentacji danych klienta nale¿y korzystaæ z właściwości Client. Właściwośæ User zostaje dla zachowania zgodności wstecznej.")]
    public Company User { get; set; }

    [DataMember]
    public Client Client { get; set; }

    [DataMember]
    public Employee Employee { get; set; }

    [DataMember]
    public Company Company { get; set; }

    [DataMember]
    public Company UserCompany { get; set; }

    [DataMember]
    public string Number { get; set; }

    [DataMember]
    public AdditionalData AdditionalData { get; set; }

    public ClubData ClubData { get; set; }

    [DataMember]
    public CardPaymentData CardPaymentData { get; set; }

    /// <summary>
    /// DataContractSerializer does not run field initializers, so this list and AdditionalTaxes are
    /// null after deserialization. That is why the totals check AdditionalTaxes for null.
    /// </summary>
    public List<VatValueItem> VatSummary { get; set; } = new List<VatValueItem>();

    [DataMember]
    public DateTime Date { get; set; }

    public bool IsReport => false;

    public decimal Value => TotalBrutto;

    [DataMember]
    public decimal TotalCashPaid { get; set; }

    [DataMember]
    public decimal TotalCashRounding { get; set; }

    public List<AdditionalTax> AdditionalTaxes { get; set; } = new List<AdditionalTax>();

    [DataMember]
    public bool IsCopy { get; set; }

    [DataMember]
    public bool IsRefund { get; set; }

    [DataMember]
    public bool IsForCompany { get; set; }



    public decimal TotalBrutto
    {
        get
        {
            // Suppose two lines have Id 5, Quantity 2 and AmountBrutto 12.30, each with a
            // different additional tax. Both get the key "5_2_24.60", so 24.60 is counted once
            // rather than 49.20.
            if (AdditionalTaxes != null && AdditionalTaxes.Count > 0)
            {
                decimal value = 0;

                foreach (var item in Items.GroupBy(x => x.TotalBruttoPurchaseKey))
                {
                    value += item.First().TotalBrutto;
                }

                return value;
            }
            else
            {
                return Items.Sum(x => x.TotalBrutto);
            }
        }
    }

    public decimal TotalNetto
    {
        get
        {
            if (AdditionalTaxes != null && AdditionalTaxes.Count > 0)
            {
                decimal value = 0;

                // Each group adds the first line's gross total minus the sum of
                // AdditionalTaxCalculatedValue across the group. For example, 24.60 - (1.00 +
                // 0.50) = 23.10.
                foreach (var item in Items.GroupBy(x => x.TotalBruttoPurchaseKey))
                {
                    var item1 = item.First();
                    var totalAdditionalTaxCalculatedValue = item.Sum(x => x.AdditionalTaxCalculatedValue);
                    value += item1.TotalBrutto - totalAdditionalTaxCalculatedValue;
                }

                return value;
            }
            else
            {
                return Items.Sum(x => x.TotalNetto);
            }
        }
    }

    public decimal TotalVat
    {
        get
        {
            if (AdditionalTaxes != null && AdditionalTaxes.Count > 0)
            {
                decimal value = 0;

                // This grouping uses a key built from TotalVat rather than TotalBrutto, so VAT
                // deduplication can split or merge lines differently from the gross total.
                foreach (var item in Items.GroupBy(x => x.TotalVatPurchaseKey))
                {
                    value += item.First().TotalVat;
                }

                return value;
            }
            else
            {
                return Items.Sum(x => x.TotalVat);
            }
        }
    }

    public List<PaymentValue> Payment
    {
        get { return _Payment; }
        set { _Payment = value; }
    }

    /// <summary>
    /// The backing field carries the DataMember, named "Payment", so the serialized name matches
    /// the public property. The same pattern is used for Items.
    /// </summary>
    [DataMember(Name = "Payment")]
    private List<PaymentValue> _Payment = new List<PaymentValue>();

    public List<PurchaseItem> Items
    {
        get { return _Items; }
        set { _Items = value; }
    }

    [DataMember(Name = "Items")]
    private List<PurchaseItem> _Items = new List<PurchaseItem>();

    [DataMember]
    public string TaxAuthorityQrCodeBase64 { get; set; }

    [DataMember]
    public string PosStation { get; set; }

    public ReceiptInfo()
    {
        // Date starts at the creation time. Deserialized data or SetPrintDate can replace it.
        Date = DateTime.Now;
        IsCopy = false;
    }

    /// <summary>
    /// The Employee and Company accessors dereference without a null check, so they need those
    /// objects to be set. The Client accessors return null instead.
    /// </summary>
    public string EmployeeName => Employee.Name;

    public string EmployeeFirstName => Employee.FirstName;

    public string EmployeeLastName => Employee.LastName;

    public string EmployeeIdentifier => Employee.Identifier;

    public string CompanyName => Company.Name;

    public string CompanyDetails => Company.Details;

    public string ClubNumber { get; set; }

    public string ClientFirstName => this.Client?.FirstName;

    public string ClientLastName => this.Client?.LastName;

    public string ClientPersonalId => this.Client?.PersonalId;

    public byte[] ReceiptQRCode { get; set; }

    public List<QrCodeValue> QrCodes { get; set; } = new List<QrCodeValue>();

    public void SetPrintDate(DateTime date)
    {
        Date = date;
    }

    public void SetIsCopy(bool isCopy)
    {
        IsCopy = isCopy;
    }

    public void SetIsRefund(bool isRefund)
    {
        IsRefund = isRefund;
    }

}
