/*
 * Packages the result of one local-mode transaction for event handlers. The constructor copies
 * each argument into a matching get-only property, so the object cannot be changed after it is
 * built. Nothing is parsed, checked or converted here: text such as the timestamp stays a string,
 * and amounts stay the integers given. The raw result text is kept in LocalModeResultData beside
 * the split-out fields, so a handler can read either form.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.EventArgs
{
    public sealed class LocalModeArgs:System.EventArgs
    {
        /// <summary>
        /// Arguments are matched by position and most of them are strings, so two swapped string
        /// arguments still compile and land in the wrong properties; named arguments at the call
        /// site guard against that. Null strings are stored as null, and no argument is validated.
        /// </summary>
        public LocalModeArgs(
            string localModeResultData,
            LocalModeResult result,
            AccumulatorUpdate accumulatorUpdate,
            int issuerId,
            string truncatedPan,
            string timestamp,
            VerificationMethod verificationMethod,
            string sessionNumber,
            string stanAuth,
            string sequenceNumber,
            int totalAmount,
            int rejectionSource,
            string rejectionReason,
            int tipAmount,
            int surchargeAmount,
            string terminalId,
            string acquirerMerchantId,
            string cardIssuerName,
            string responseCode,
            string tcc,
            string aid,
            string tvr,
            string tsi,
            string atc,
            string aed,
            string iac,
            string organisationNumber,
            string bankAgent,
            string encryptedPan,
            string accountType,
            string optionalData,
            string xzCounter)
        {
            LocalModeResultData = localModeResultData;
            Result = result;
            AccumulatorUpdate = accumulatorUpdate;
            IssuerId = issuerId;
            TruncatedPan = truncatedPan;
            Timestamp = timestamp;
            VerificationMethod = verificationMethod;
            SessionNumber = sessionNumber;
            StanAuth = stanAuth;
            SequenceNumber = sequenceNumber;
            TotalAmount = totalAmount;
            RejectionSource = rejectionSource;
            RejectionReason = rejectionReason;
            TipAmount = tipAmount;
            SurchargeAmount = surchargeAmount;
            TerminalID = terminalId;
            AcquirerMerchantID = acquirerMerchantId;
            CardIssuerName = cardIssuerName;
            ResponseCode = responseCode;
            TCC = tcc;
            AID = aid;
            TVR = tvr;
            TSI = tsi;
            ATC = atc;
            AED = aed;
            IAC = iac;
            OrganisationNumber = organisationNumber;
            BankAgent = bankAgent;
            EncryptedPAN = encryptedPan;
            AccountType = accountType;
            OptionalData = optionalData;
            XZCounter = xzCounter;
        }

        /// <summary>
        /// Holds the unsplit result text alongside the individual fields below; the constructor
        /// does not check that the two agree.
        /// </summary>
        public string LocalModeResultData { get; }
        public LocalModeResult Result { get; }

        public AccumulatorUpdate AccumulatorUpdate { get; }
        public int IssuerId { get; }
        public string TruncatedPan { get; }
        /// <summary>
        /// Kept as the string passed in; any date parsing is left to whoever reads it.
        /// </summary>
        public string Timestamp { get; }
        public VerificationMethod VerificationMethod { get; }
        public string SessionNumber { get; }
        public string StanAuth { get;}
        public string SequenceNumber { get; }
        /// <summary>
        /// TotalAmount, TipAmount and SurchargeAmount are separate integers; no sum or relation
        /// between them is computed or enforced here, and no unit scaling is applied.
        /// </summary>
        public int TotalAmount { get; }
        public int RejectionSource { get; }
        public string RejectionReason { get; }
        public int TipAmount { get; }
        public int SurchargeAmount { get; }
        public string TerminalID { get; }
        public string AcquirerMerchantID { get; }
        public string CardIssuerName { get;}
        public string ResponseCode { get; }
        public string TCC { get; }
        public string AID { get; }
        public string TVR { get; }
        public string TSI { get; }
        public string ATC { get; }
        public string AED { get; }
        public string IAC { get; }
        public string OrganisationNumber { get; }
        public string BankAgent { get; }
        public string EncryptedPAN { get; }
        public string AccountType { get; }
        public string OptionalData { get;}
        public string XZCounter { get;}
    }
}
