/*
 * Carries everything a receipt print request needs: the receipt lines and payments, till and
 * cashier details, seller and buyer company data, club data, and extra key-value and QR data. The
 * types only hold values and nothing here validates them. Every reference and nullable property
 * may arrive null, except QrCodes, which starts as an empty list.
 */
using System;
using System.Collections.Generic;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;
using DeviceIntegrator.Infrastructure;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public class ClubData
    {
        public string Name { get; set; }
        public string BuildingName { get; set; }
        public string Street { get; set; }
        public string PostalCode { get; set; }
        public string Email { get; set; }
        public string PhoneNo { get; set; }
        public string City { get; set; }
        public string State { get; set; }

        /// <summary>
        /// Nullable, so an unknown opening date stays null rather than becoming DateTime.MinValue.
        /// </summary>
        public DateTime? OpeningDate { get; set; }
    }

    public class CompanyInfo
    {
        public long? Id { get; set; }
        public string BillingAddress { get; set; }
        public string DepartmentAddress { get; set; }
        public string DepartmentName { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public string Nip { get; set; }
    }

    public class PrintReceiptDto
    {
        public IList<ThermalReceiptLine> Lines { get; set; }
        public IList<ThermalPaymentMethodInfo> PaymentMethods { get; set; }

        public string TillName { get; set; }
        public string Cashier { get; set; }

        public string CashierFirstName { get; set; }
        public string CashierLastName { get; set; }

        public string CashierIdentifier { get; set; }

        public long? CashierId { get; set; }

        public string CashierInn { get; set; }

        public string CashierPosition { get; set; }

        public string SystemNumber { get; set; }

        public string TransactionId { get; set; }

        /// <summary>
        /// Not nullable, so when it is never set it holds OpenNew, the enum's first member with
        /// value 0.
        /// </summary>
        public SerialConnectionMode ConnectionMode { get; set; }

        /// <summary>
        /// Kept next to UserFullName, UserFirstName and UserLastName; any code that reads or writes
        /// it gets a compiler warning.
        /// </summary>
        [Obsolete("Wprowadzamy nowe właściwości UserFullName, UserFirstName i UserLastName. Dla zachowania zgodności wstecznej.")]
        public string UserName { get; set; }

        public string UserFullName { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserPersonalId { get; set; }

        /// <summary>
        /// Nullable, so a total that was not supplied stays distinguishable from a paid total of 0.
        /// </summary>
        public decimal? TotalCashPaid { get; set; }
        public decimal? TotalCashRounding { get; set; }

        public CompanyInfo CompanyInfo { get; set; }
        public CompanyInfo UserCompanyInfo { get; set; }

        public List<KeyValueStruct> AdditionalData { get; set; }

        public ThermalReceiptAdditionalData AdditionalData2 { get; set; }
        /// <summary>
        /// Unlike Lines, PaymentMethods and AdditionalData, this starts as an empty list, so Add
        /// works without a null check unless a setter assigns null.
        /// </summary>
        public List<QrCodeValue> QrCodes { get; set; } = new List<QrCodeValue>();
        public ClubData ClubData { get; set; }

        public enum SerialConnectionMode
        {
            OpenNew,
            UseExisting,
            NotAvailable
        }
    }
}
