/*
 * Exposes an end-of-transaction outcome through the shared result interface. It maps the response
 * code and the terminal's result code to an authorisation status, and offers card details only
 * when the parsed details carry a cardset name.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Straal;

public sealed class StraalTransactionResult : ITransactionResult
{
    private readonly TransactionReadDataOutcome _outcome;
    private readonly IOptional<CreditCardInfo> _creditCardInfo;

    public decimal CollectedAmount => _outcome.Details.TransactionAmount;
    public IOptional<CreditCardInfo> CreditCardInfo => _creditCardInfo;
    public TerminalReceipt TerminalReceipt { get; }

    /// <summary>
    /// Success with TransactionAccepted gives Authorised. Success with any other result code gives
    /// NotAuthorised, GenericError gives NotProcessed, SecurityBreach gives NotAuthorised, and
    /// every other code gives Unknown.
    /// </summary>
    public TransactionStatusOut TransactionStatusOut => _outcome.ReturnCode switch
    {
        ResponseCode.Success when _outcome.TransactionResultCode == TransactionResultCode.TransactionAccepted
            => TransactionStatusOut.Authorised,
        ResponseCode.Success => TransactionStatusOut.NotAuthorised,
        ResponseCode.GenericError => TransactionStatusOut.NotProcessed,
        ResponseCode.SecurityBreach => TransactionStatusOut.NotAuthorised,
        _ => TransactionStatusOut.Unknown
    };

    public StraalTransactionResult(TransactionReadDataOutcome outcome)
    {
        _outcome = outcome;

        // Null, empty or whitespace-only names give None. Otherwise the name fills the first card
        // field and the second is left empty.
        _creditCardInfo = string.IsNullOrWhiteSpace(_outcome.Details.CardsetName)
            ? new None<CreditCardInfo>()
            : new Some<CreditCardInfo>(new CreditCardInfo(_outcome.Details.CardsetName, string.Empty));
    }

    public string GetPaymentNumber()
    {
        return _outcome.TransactionNumber.ToString();
    }

    /// <summary>
    /// Matches the Authorised case of TransactionStatusOut: both checks must hold.
    /// </summary>
    public bool VerifyIsSuccess()
    {
        return _outcome.ReturnCode == ResponseCode.Success &&
               _outcome.TransactionResultCode == TransactionResultCode.TransactionAccepted;
    }
}
