/*
 * Input for a printed report: lines, till, shift, cashier and user names, amount, company info and
 * flags for deposit or follow-up documents.
 */
using System;
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public class ReportDto
    {
        public IList<ThermalLine> Lines { get; set; }
        public string TillName { get; set; }
        public string Cashier { get; set; }
        public string CashierFirstName { get; set; }
        public string CashierLastName { get; set; }
        /// <summary>
        /// Joins the two parts with one space, so when both are null the result is a single space.
        /// </summary>
        public string CashierFullName => $"{this.CashierFirstName} {this.CashierLastName}";
        public string ShiftName { get; set; }
        public string UserNumber { get; set; }
        /// <summary>
        /// Kept for backward compatibility now that the user name is split into UserFullName,
        /// UserFirstName and UserLastName.
        /// </summary>
        [Obsolete("Wprowadzamy nowe właściwości UserFullName, UserFirstName i UserLastName. Dla zachowania zgodności wstecznej.")]
        public string UserName { get; set; }
        public string UserFullName { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public DateTime Date { get; set; }
        public string[] AdditionalLines { get; set; }
        public decimal Amount { get; set; }
        public string TransactionId { get; set; }
        public CompanyInfo CompanyInfo { get; set; }
        public bool IsDeposit { get; set; }
        public bool IsAdditionalDocumentAfterSale { get; set; }
        public string CashierInn { get; set; }
        public string CashierIdentifier { get; set; }
        public string CashierPosition { get; set; }
        /// <summary>
        /// Only code in the same assembly can set this flag.
        /// </summary>
        public bool SkipOpenShift { get; internal set; }
    }
}
