/*
 * Adapts a parsed VX520 result to ITransactionResult. The amount comes from the terminal's
 * response. Only result code OK maps to Authorised and success, and every other code, listed or
 * not, maps to NotProcessed. CreditCardInfo is always None, the payment number is always empty,
 * and TerminalReceipt is never set.
 */
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520
{
    public class TransactionResult : ITransactionResult
    {
        private readonly VX520TransactionResult _result;

        public TransactionResult(VX520TransactionResult result)
        {
            _result = result;
        }

        /// <summary>
        /// This is the amount parsed from the terminal's response frame, not the amount that was
        /// requested.
        /// </summary>
        public decimal CollectedAmount => _result.Amount;

        public TransactionStatusOut TransactionStatusOut
        {
            get
            {
                // The listed failure codes fall through to default and only document them; for
                // example, TerminalBusy and an unlisted value both give NotProcessed.
                switch (_result.TransactionResult)
                {
                    case VX520TransactionResultCode.OK:
                        return Devices.TransactionTerminal.TransactionStatusOut.Authorised;
                    case VX520TransactionResultCode.NotOk:
                    case VX520TransactionResultCode.CurrencyWrong:
                    case VX520TransactionResultCode.ProductInfoWrong:
                    case VX520TransactionResultCode.PriceRateCheckFailed:
                    case VX520TransactionResultCode.TotalAmountNotEqualToSumSubtotals:
                    case VX520TransactionResultCode.SyntaxErrorTransactionFailed:
                    case VX520TransactionResultCode.AmountNotAllowed:
                    case VX520TransactionResultCode.AmountTooHigh:
                    case VX520TransactionResultCode.InvalidMessageVersionNumber:
                    case VX520TransactionResultCode.TerminalBusy:
                    default:
                        return Devices.TransactionTerminal.TransactionStatusOut.NotProcessed;
                }
            }
        }

        public IOptional<CreditCardInfo> CreditCardInfo => Optional<CreditCardInfo>.None();
        public TerminalReceipt TerminalReceipt { get; }

        public string GetPaymentNumber()
        {
            return string.Empty;
        }

        public bool VerifyIsSuccess()
        {
            // This agrees with TransactionStatusOut: it is true exactly when the status is
            // Authorised.
            return _result.TransactionResult == VX520TransactionResultCode.OK;
        }
    }
}
