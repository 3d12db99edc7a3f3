/*
 * Holds the immutable outcome of one terminal operation, built by GeideaTransactionResultProvider.
 * It carries the amount, the mapped status, a payment reference and optional card data, plus a
 * multi-line text form for logging.
 */
using System.Text;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Result;

public class GeideaTransactionResult : ITransactionResult
{
    private readonly string _paymentNumber;

    public GeideaTransactionResult(decimal collectedAmount, TransactionStatusOut transactionStatus,
        string paymentNumber, IOptional<CreditCardInfo> creditCardInfo)
    {
        _paymentNumber = paymentNumber;
        CollectedAmount = collectedAmount;
        TransactionStatusOut = transactionStatus;
        CreditCardInfo = creditCardInfo;
    }
    
    public decimal CollectedAmount { get; }
    public TransactionStatusOut TransactionStatusOut { get; }

    public string GetPaymentNumber()
    {
        return _paymentNumber;
    }

    /// <summary>
    /// Only Authorised counts as success; every other status, Cancelled included, is treated as
    /// failure.
    /// </summary>
    public bool VerifyIsSuccess()
    {
        return TransactionStatusOut == TransactionStatusOut.Authorised;
    }

    public IOptional<CreditCardInfo> CreditCardInfo { get; }
    public TerminalReceipt TerminalReceipt { get; }

    public override string ToString()
    {
        var sb = new StringBuilder();

        sb.AppendLine("GEIDEA transaction result:");
        sb.AppendLine($"{nameof(CollectedAmount)}: {CollectedAmount}");
        sb.AppendLine($"{nameof(TransactionStatusOut)}: {TransactionStatusOut}");
        // The payment number is null on failed results built by the provider, and then it prints
        // as empty.
        sb.AppendLine($"{nameof(GetPaymentNumber)}: {_paymentNumber}");
        // CreditCardInfo must not be null because HasValue is read directly. The provider always
        // passes None or Some.
        sb.AppendLine($"{nameof(CreditCardInfo)}: {(CreditCardInfo.HasValue ? CreditCardInfo.Value.ToString() : "NONE")}");
        
        return sb.ToString();
    }
}
