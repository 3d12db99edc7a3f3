
/*
 * Holds the transaction outcome of a terminal response as read-only values: entry method,
 * timestamp, authorisation and acquirer codes, amounts, currency, DCC and FX details, references
 * and host text. Nothing here parses or validates them. Amounts, rates and the timestamp stay
 * strings, and flags and exponents are Int16, exactly as passed in.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.TransactionInformations
{
    using System;
    using Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
    using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
    using Attribute = DeviceIntegrator.Infrastructure.DependencyInjection.Attributes.DependencyAttribute;

    public sealed class TransactionInformation
    {
        /// <summary>
        /// EntryMethod is the only field typed as a protocol enum; every other field is a String or
        /// an Int16.
        /// </summary>
        public EntryMethod  EntryMethod { get; private set; }
        /// <summary>
        /// Inside this class the simple name DateTime resolves to this string property, so any code
        /// added here that needs the System.DateTime type must qualify it.
        /// </summary>
        public String       DateTime { get; private set; }
        public String       AuthorisationCode { get; private set; }
        public String       AcquirerResponseCode { get; private set; }

        public String       TransactionCurrencyCode { get; private set; }
        public Int16        TransactionCurrencyExp { get; private set; }
        public String       TotalAmount { get; private set; }
        public String       AdditionalAmount { get; private set; }

        /// <summary>
        /// These flags are Int16 rather than bool, so any short value passes through unchanged; no
        /// mapping to true or false happens here.
        /// </summary>
        public Int16        IsTaxFreeRequired { get; private set; }
        public Int16        IsExchangeRateUpdateRequired { get; private set; }
        public String       DonationAmount { get; private set; }
        public String       InvoiceNumber { get; private set; }

        public String       RetrievalReferenceNum { get; private set; }
        public String	    EMVTransactionType { get; private set; }
        public Int16	    IsDCCTransaction { get; private set; }
        public String       DCCAmount { get; private set; }

        public String       BatchNumber { get; private set; }
        public String       AcquirerName { get; private set; }
        public String       ConversionRate { get; private set; }
        public Int16        FXExponentApplied { get; private set; }

        public String	    Commission { get; private set; }
        public String	    FXMarkup { get; private set; }
        public String	    TableIdentifier { get; private set; }
        public String	    AvailableBalance { get; private set; }

        public String	    PreAuthRefNum { get; private set; }
        public String	    HostText { get; private set; }
        public String	    CommercialCodeData { get; private set; }
        public String	    AVSResponse { get; private set; }
        public String	    PartialAuthAmount { get; private set; }

        /// <summary>
        /// Because this constructor is private, outside code can only create an instance through
        /// the 29-argument constructor below.
        /// </summary>
        private TransactionInformation() { }

        /// <summary>
        /// Takes every property positionally. Many neighbouring parameters share a type, such as
        /// totalAmount and additionalAmount, so a swapped argument still compiles and lands in the
        /// wrong property. Every property is assigned exactly once here and has a private setter,
        /// so outside code can't change the values after construction.
        /// </summary>
        public TransactionInformation(EntryMethod entryMethod, String dateTime, String authorisationCode, String acquirerResponseCode, String transactionCurrencyCode,
                                      Int16 transactionCurrencyExp, String totalAmount, String additionalAmount, Int16 isTaxFreeRequired, Int16 isExchangeRateUpdateRequired,
                                      String donationAmount, String invoiceNumber, String retrievalReferenceNum, String emvTransactionType, Int16 isDccTransaction, String dccAmount,
        String batchNumber, String acquirerName, String conversionRate, Int16 fxExponentApplied, String commission, String fxMarkup, String tableIdentifier,
        String availableBalance, String preAuthRefNum, String hostText, String commercialCodeData, String avsResponse, String partialAuthAmount)
        {
            this.EntryMethod = entryMethod;
            this.DateTime = dateTime;
            this.AuthorisationCode = authorisationCode;
            this.AcquirerResponseCode = acquirerResponseCode;
            this.TransactionCurrencyCode = transactionCurrencyCode;
            this.TransactionCurrencyExp = transactionCurrencyExp;
            this.TotalAmount = totalAmount;
            this.AdditionalAmount = additionalAmount;
            this.IsTaxFreeRequired = isTaxFreeRequired;
            this.IsExchangeRateUpdateRequired = isExchangeRateUpdateRequired;
            this.DonationAmount = donationAmount;
            this.InvoiceNumber = invoiceNumber;
            this.RetrievalReferenceNum = retrievalReferenceNum;
            this.EMVTransactionType = emvTransactionType;
            this.IsDCCTransaction = isDccTransaction;
            this.DCCAmount = dccAmount;

            // The assignments follow the grouping of the property declarations. Adding a field
            // means adding a property, a constructor parameter and an assignment here, all kept in
            // the same relative order.
            this.BatchNumber = batchNumber;
            this.AcquirerName = acquirerName;
            this.ConversionRate = conversionRate;
            this.FXExponentApplied = fxExponentApplied;

            this.Commission = commission;
            this.FXMarkup = fxMarkup;
            this.TableIdentifier = tableIdentifier;
            this.AvailableBalance = availableBalance;

            this.PreAuthRefNum = preAuthRefNum;
            this.HostText = hostText;
            this.CommercialCodeData = commercialCodeData;
            this.AVSResponse = avsResponse;
            this.PartialAuthAmount = partialAuthAmount;
        }
    }
}
