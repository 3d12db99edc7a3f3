/*
 * Adapts a Moneris Core purchase reply to the common transaction result. Amount, status, payment
 * number and card details are read from the stored response each time they are asked for. Status
 * codes map to TransactionStatusOut member names, and any unlisted code gives Unknown.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisCore.Responses;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisCore
{
    public class MonerisTransactionResult : ITransactionResult
    {
        private readonly MonerisPurchaseResponse _monerisResponse;
        
        public MonerisTransactionResult(MonerisPurchaseResponse monerisResponse)
        {
            _monerisResponse = monerisResponse;
        }

        /// <summary>
        /// ApprovedAmount is a long, so the null test is true only when Data or Payment is missing.
        /// Otherwise cents become units, so 1234 gives 12.34.
        /// </summary>
        public decimal CollectedAmount => _monerisResponse.Data?.Payment?.ApprovedAmount == null ? 0 : Convert.ToDecimal(_monerisResponse.Data.Payment.ApprovedAmount * 0.01);
        /// <summary>
        /// Parses the member name chosen below, so "450" gives NotAuthorised. A null status matches
        /// no constant and falls through to Unknown.
        /// </summary>
        public TransactionStatusOut TransactionStatusOut => Enum.Parse<TransactionStatusOut>(ConvertToTransactionStatus(_monerisResponse.StatusCode));
        public string GetPaymentNumber() => _monerisResponse.TransactionId;
        /// <summary>
        /// Needs both code 207 and Completed true, so an approved reply that is not completed
        /// counts as a failure.
        /// </summary>
        public bool VerifyIsSuccess() => _monerisResponse.StatusCode.Equals("207") /* Approved */ && _monerisResponse.Completed;
        
        public IOptional<CreditCardInfo> CreditCardInfo
        {
            get
            {
                if (_monerisResponse.Data?.Payment?.Card == null)
                {
                    return new None<CreditCardInfo>();
                }

                // Only the reported last digits are shown, so "4242" gives "**** **** **** 4242".
                var cardNumber = "**** **** **** " + _monerisResponse.Data.Payment.Card.LastDigits;

                return new Some<CreditCardInfo>(new CreditCardInfo(_monerisResponse.Data.Payment.Card.CardType, cardNumber));
            }
        }

        public TerminalReceipt TerminalReceipt { get; }
        
        private string ConvertToTransactionStatus(string statusCode)
        {
            return statusCode switch
            {
                "207" /* Approved */ => nameof(TransactionStatusOut.Authorised),
                "450" /* Declined */ => nameof(TransactionStatusOut.NotAuthorised),
                "451" /* Cancelled */ => nameof(TransactionStatusOut.Cancelled),
                "452" /* TimeoutReached */ => nameof(TransactionStatusOut.TimeoutReached),
                "453" /* Uncomplete */ => nameof(TransactionStatusOut.Uncomplete),
                "454" /* UnableToProcess */ => nameof(TransactionStatusOut.UnableToProcess),
                "463" /* InvalidPassword */ => nameof(TransactionStatusOut.InvalidPassword),
                _ => nameof(TransactionStatusOut.Unknown)
            };
        }
    }
}
