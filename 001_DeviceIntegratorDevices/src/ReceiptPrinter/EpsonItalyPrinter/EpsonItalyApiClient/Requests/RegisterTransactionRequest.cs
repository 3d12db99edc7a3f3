/*
 * Describes the JSON body posted to /register: a Tra object wrapping one ESR receipt with its
 * positions, payments, taxes, customer, operator and footer. JsonProperty maps each property to
 * the host's short key. The client's serializer omits null properties, so an unset Customer or
 * Footer is left out rather than sent as null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient.Requests
{
    public class RegisterTransactionRequest
    {
        [JsonProperty("Tra")]
        public Transaction Transaction { get; set; }
    }

    public class Transaction
    {
        [JsonProperty("ESR")]
        public SimpleReceipt SimpleReceipt { get; set; }
    }

    public class SimpleReceipt
    {
        /// <summary>
        /// Nullable, so it is left out of the body when unset instead of being sent as
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("D")]
        public DateTime? DateTime { get; set; }
        [JsonProperty("TT")]
        public string TransactionTerminal { get; set; }
        [JsonProperty("TN")]
        public string TransactionNumber { get; set; }
        /// <summary>
        /// A string, unlike the decimal amounts elsewhere, so the caller decides its formatting
        /// before sending.
        /// </summary>
        [JsonProperty("T")]
        public string Total { get; set; }
        [JsonProperty("PosA")]
        public IList<Position> Positions { get; set; }
        [JsonProperty("PayA")]
        public IList<Payment> Payments { get; set; }
        [JsonProperty("TaxA")]
        public IList<Tax> Taxes { get; set; }
        [JsonProperty("Ctm")]
        public Customer Customer { get; set; }
        [JsonProperty("NFS")]
        public string NonFiscalTransactionType { get; set; }
        [JsonProperty("Opr")]
        public string OperatorId { get; set; }
        [JsonProperty("OprN")]
        public string OperatorName { get; set; }
        [JsonProperty("Foot")]
        public Footer Footer { get; set; }
    }

    public class Position
    {
        [JsonProperty("PTY")]
        public string PositionType { get; set; }
        [JsonProperty("Dsc")]
        public string Description { get; set; }
        /// <summary>
        /// A position can carry several tax group names, while each Tax entry carries exactly one.
        /// </summary>
        [JsonProperty("TaxG")]
        public IEnumerable<string> TaxGroup { get; set; }
        /// <summary>
        /// Non-nullable decimals are always written, so a value of 0 is sent as 0 rather than
        /// omitted.
        /// </summary>
        [JsonProperty("Amt")]
        public decimal PositionAmount { get; set; }
        [JsonProperty("Qty")]
        public decimal Quantity { get; set; }
        [JsonProperty("PN")]
        public string PositionNumber { get; set; }
    }

    public class Payment
    {
        [JsonProperty("Dsc")]
        public string Description { get; set; }
        [JsonProperty("Amt")]
        public decimal Amount { get; set; }
        /// <summary>
        /// Get-only with a fixed value, so every payment is written with "_": "Pay" and nothing can
        /// change it. When deserialized, the value stays "Pay".
        /// </summary>
        [JsonProperty("_")]
        public string Pay { get; } = "Pay";
    }

    public class Customer
    {
        [JsonProperty("Nam")]
        public string Name { get; set; }
        [JsonProperty("Nam2")]
        public string LastName { get; set; }
        [JsonProperty("Adr")]
        public string Address { get; set; }
        [JsonProperty("Adr2")]
        public string Address2 { get; set; }
        [JsonProperty("Zip")]
        public string PostalCode { get; set; }
        [JsonProperty("City")]
        public string City { get; set; }
        [JsonProperty("Ctry")]
        public string Country { get; set; }
        [JsonProperty("CN")]
        public string CustomerNumber { get; set; }
    }

    public class Tax
    {
        [JsonProperty("TaxG")]
        public string TaxGroup { get; set; }
        [JsonProperty("Prc")]
        public decimal TaxPercent { get; set; }
        [JsonProperty("Amt")]
        public decimal Amount { get; set; }
    }

    public class Footer
    {
        [JsonProperty("Txt")]
        public string Text { get; set; }
    }

}
