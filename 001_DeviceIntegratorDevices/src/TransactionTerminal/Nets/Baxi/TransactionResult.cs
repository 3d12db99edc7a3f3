/*
 * Interprets the terminal's local-mode result as a transaction outcome. The constructor decides
 * once whether card details exist. The status, amount and payment number are read from the stored
 * args each time they are accessed.
 */
#nullable enable

using System;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.EventArgs;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi
{
    public sealed class TransactionResult : ITransactionResult
    {
        private readonly LocalModeArgs _status;

        /// <summary>
        /// The terminal reports the total in minor units, so 1250 is 12.50.
        /// </summary>
        public decimal CollectedAmount => _status.TotalAmount * .01m;

        public IOptional<CreditCardInfo> CreditCardInfo => _creditCardInfo;
        private readonly IOptional<CreditCardInfo> _creditCardInfo;
        
        public TerminalReceipt? TerminalReceipt { get; }

        /// <summary>
        /// Both OK results count as authorised, so an administrative success also passes
        /// VerifyIsSuccess. Reading this for any LocalModeResult not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public TransactionStatusOut TransactionStatusOut =>
            _status.Result switch
            {
                LocalModeResult.FinancialTransactionOK or LocalModeResult.AdministrativeTransactionOK =>
                    TransactionStatusOut.Authorised,
                LocalModeResult.TransactionRejected => TransactionStatusOut.NotAuthorised,
                LocalModeResult.TransactionIsLoyaltyTransaction => TransactionStatusOut.AmountLimitExceeded,
                LocalModeResult.Unknown => TransactionStatusOut.Unknown,
                _ => throw new ArgumentOutOfRangeException()
            };

        public TransactionResult(LocalModeArgs status)
        {
            _status = status;
            // Card info is Some when either the issuer name or the truncated PAN has a
            // non-whitespace value; for example, an issuer name with a blank PAN still yields
            // Some, with that blank PAN inside.
            _creditCardInfo = !string.IsNullOrWhiteSpace(_status.CardIssuerName) || !string.IsNullOrWhiteSpace(_status.TruncatedPan)
                ? new Some<CreditCardInfo>(new CreditCardInfo(_status.CardIssuerName,_status.TruncatedPan))
                : new None<CreditCardInfo>();
        }
        /// <summary>
        /// The terminal's sequence number serves as the payment number.
        /// </summary>
        public string GetPaymentNumber() => _status.SequenceNumber;
        public bool VerifyIsSuccess() => TransactionStatusOut == TransactionStatusOut.Authorised;
    }
}
