/*
 * Adapts a parsed TransactionStatusOutcome to ITransactionResult. It exposes the outcome's status,
 * derives card info, payment number and collected amount from the outcome's sections, and reports
 * success only for Authorised.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewTerminal;

public sealed class ElavonTransactionOkResult : ITransactionResult
{
    private const decimal CASH_MUTLIPLIER = 0.01m;

    private readonly TransactionStatusOutcome _outcome;
    private readonly IOptional<CreditCardInfo> _creditCardInfo;

    public ElavonTransactionOkResult(TransactionStatusOutcome outcome)
    {
        ContractValidation.IsNotNull(outcome, "Transaction outcome is missing");
        _outcome = outcome;
        // Card info exists only when the scheme name is non-blank. A null CardInformation counts
        // as blank.
        _creditCardInfo = !string.IsNullOrWhiteSpace(_outcome.CardInformation?.CardSchemeName ?? string.Empty)
            ? new Some<CreditCardInfo>(new CreditCardInfo(_outcome.CardInformation?.CardSchemeName, string.Empty))
            : new None<CreditCardInfo>();
    }

    public IOptional<CreditCardInfo> CreditCardInfo => _creditCardInfo;

    public TerminalReceipt TerminalReceipt { get; }

    public decimal CollectedAmount
    {
        get
        {
            // Text that is empty, non-numeric or outside int range yields zero. For example,
            // "1250" yields 1250 * 0.01 = 12.50.
            if (!int.TryParse(_outcome.TransactionInformation.TotalAmount, out int intAmount))
            {
                return decimal.Zero;
            }

            return intAmount * CASH_MUTLIPLIER;
        }
    }

    public TransactionStatusOut TransactionStatusOut => _outcome.TransactionStatus;

    /// <summary>
    /// Formats the retrieval reference number, a slash and the invoice number, for example
    /// "123/45".
    /// </summary>
    public string GetPaymentNumber() =>
        $"{_outcome.TransactionInformation.RetrievalReferenceNum}/{_outcome.TransactionInformation.InvoiceNumber}";

    public bool VerifyIsSuccess() => _outcome.TransactionStatus == TransactionStatusOut.Authorised;
}
