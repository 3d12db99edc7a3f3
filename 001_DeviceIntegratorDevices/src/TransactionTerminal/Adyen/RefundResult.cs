/*
 * Turns a reversal reply into a transaction result: success follows the Result text, and the
 * payment number is the terminal transaction id.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Common;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Refund.Referenced;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen
{
    public class RefundResult : ITransactionResult
    {
        private readonly ReferencedRefundResponse _response;

        public RefundResult(ReferencedRefundResponse response)
        {
            _response = response;
        }
        
        /// <summary>
        /// A reversal collects nothing, so this is always zero.
        /// </summary>
        public decimal CollectedAmount => 0;

        public TransactionStatusOut TransactionStatusOut => _response?.Response?.Result == ResultEnum.Success.ToString()
            ? TransactionStatusOut.Authorised
            : TransactionStatusOut.NotAuthorised;

        /// <summary>
        /// Returns null when any link in the chain is missing, whereas TransactionResult returns an
        /// empty string.
        /// </summary>
        public string GetPaymentNumber() => _response?.PoiData?.PoiTransactionId?.TransactionId;

        public bool VerifyIsSuccess() => TransactionStatusOut == TransactionStatusOut.Authorised;

        /// <summary>
        /// Reversal replies carry no card data, so this is always empty.
        /// </summary>
        public IOptional<CreditCardInfo> CreditCardInfo => Optional<CreditCardInfo>.None();
        
        public TerminalReceipt TerminalReceipt { get; }
    }
}
