/*
 * Totals report from the terminal: a result, a reconciliation id and one TransactionTotals entry
 * per group, each split into PaymentTotals per transaction type with a count and an amount.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Common;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.EventNotification;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.GetTotals
{
    public class GetTotalsResponse : IAdyenResponse, IAdyenNotification
    {
        public Response Response { get; set; }
        public string PoiReconciliationId { get; set; }
        public TransactionTotals[] TransactionTotals { get; set; }
    }

    /// <summary>
    /// Attributes map the JSON names that end in ID onto properties that end in Id; the attribute
    /// on SaleId repeats the property's own name.
    /// </summary>
    public class TransactionTotals
    {
        [JsonProperty("SaleId")]
        public string SaleId { get; set; }
        public string PaymentInstrumentType { get; set; }
        public string PaymentCurrency { get; set; }
        public PaymentTotals[] PaymentTotals { get; set; }
        [JsonProperty("OperatorID")]
        public string OperatorId { get; set; }
        public string CardBrand { get; set; }
        [JsonProperty("TotalsGroupID")]
        public string TotalsGroupId { get; set; }
        public string ShiftNumber { get; set; }
    }

    public class PaymentTotals
    {
        public string TransactionType { get; set; }
        /// <summary>
        /// Count and amount are typed, so a non-numeric value in the JSON makes the whole reply
        /// fail to deserialize.
        /// </summary>
        public int TransactionCount { get; set; }
        public decimal TransactionAmount { get; set; }
    }
}
