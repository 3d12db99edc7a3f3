/*
 * Exposes a transaction response through the terminal-neutral result interface, with a null
 * response meaning a failed call.
 */
using DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Enum;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom
{
    public class CmDotComTransactionResult : ITransactionResult
    {
        private readonly CmDotComTransactionResponse _response;

        /// <summary>
        /// With a null response every member falls back: zero collected, not authorised, empty
        /// payment number, no card info, and a receipt whose text is null.
        /// </summary>
        public CmDotComTransactionResult(CmDotComTransactionResponse response)
        {
            _response = response;
        }

        public decimal CollectedAmount => _response?.Amount.Value ?? decimal.Zero;

        /// <summary>
        /// Only an Approved result authorises; a null response or a null result both yield
        /// NotAuthorised.
        /// </summary>
        public TransactionStatusOut TransactionStatusOut => _response?.Result == CmDotComTransactionResultEnum.Approved ? TransactionStatusOut.Authorised : TransactionStatusOut.NotAuthorised;

        public string GetPaymentNumber()
        {
            return _response?.TransactionId ?? string.Empty;
        }

        public bool VerifyIsSuccess()
        {
            return TransactionStatusOut == TransactionStatusOut.Authorised;
        }

        public IOptional<CreditCardInfo> CreditCardInfo
        {
            get
            {
                // Card info exists only when a brand was reported, and the brand is the only card
                // detail passed on.
                if (!string.IsNullOrEmpty(_response?.Brand))
                {
                    IOptional<CreditCardInfo> result = new Some<CreditCardInfo>(new CreditCardInfo(_response?.Brand, string.Empty));
                    return result;
                }

                return Optional<CreditCardInfo>.None();
            }
        }
        
        /// <summary>
        /// A new receipt object is built on every read.
        /// </summary>
        public TerminalReceipt TerminalReceipt => new TerminalReceipt
        {
            ReceiptAsString = _response?.Receipt
        };
    }
}
