/*
 * Exposes one completed ECR Transaction as an ITransactionResult. Amount, status and payment
 * number are read again from the transaction's string outputs on each access, while card info is
 * built once in the constructor.
 */
using System;
using ECRUtilATLLib;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.SmartlinkPro;

public sealed class ElavonSmartlinkProTransactionResult : ITransactionResult
{
    private readonly Transaction _outcome;
    private readonly IOptional<CreditCardInfo> _creditCardInfo;

    public ElavonSmartlinkProTransactionResult(Transaction outcome)
    {
        ContractValidation.IsNotNull(outcome, "Transaction outcome is missing");
        _outcome = outcome;
        // Card info is built eagerly, so an ArgumentException from CreateFromElavonTransaction for
        // a bad token expiry date escapes this constructor.
        _creditCardInfo = new Some<CreditCardInfo>(new CreditCardInfo(_outcome.CardSchemeNameOut, _outcome.PANOut)
        {
            TokenizationResult = _outcome.CreateFromElavonTransaction()
        });
    }
    
    public IOptional<CreditCardInfo> CreditCardInfo => _creditCardInfo;

    public TerminalReceipt TerminalReceipt { get; }

    /// <summary>
    /// TotalAmountOut holds minor units: "1250" becomes 12.50, and empty or non-integer text yields
    /// zero.
    /// </summary>
    public decimal CollectedAmount
        => int.TryParse(_outcome.TotalAmountOut, out var outcome)
            ? outcome * CASH_MUTLIPLIER : decimal.Zero;

    public TransactionStatusOut TransactionStatusOut
        => Enum.TryParse(_outcome.TransactionStatusOut, out TransactionStatusOut outcome)
            ? outcome : TransactionStatusOut.Unknown;

    /// <summary>
    /// For example, reference "123456" and invoice "78" give "123456/78".
    /// </summary>
    public string GetPaymentNumber() 
        => _outcome.RetrievalReferenceNumberOut + "/" + _outcome.InvoiceNumberOut;

    public bool VerifyIsSuccess() => TransactionStatusOut == TransactionStatusOut.Authorised;

    private const decimal CASH_MUTLIPLIER = .01m;
}
