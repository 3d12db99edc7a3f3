using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    /// <summary>
    /// Result of a transaction that produced no terminal outcome (e.g. a timeout): never
    /// successful, collects zero, carries no card info; the message says why.
    /// </summary>
    public sealed class ErrorTransactionResult : ITransactionResult
    {
        private readonly string _message;

        public ErrorTransactionResult(string message)
        {
            _message = message;
        }

        public decimal CollectedAmount => decimal.Zero;

        public TransactionStatusOut TransactionStatusOut => TransactionStatusOut.Unknown;

        public string GetPaymentNumber() => string.Empty;

        public bool VerifyIsSuccess() => false;

        public IOptional<CreditCardInfo> CreditCardInfo => new None<CreditCardInfo>();

        public TerminalReceipt TerminalReceipt { get; }

        public override string ToString() => _message;
    }
}
