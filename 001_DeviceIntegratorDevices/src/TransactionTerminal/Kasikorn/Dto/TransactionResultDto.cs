/*
 * Adapts a decoded card-operation response to the shared result interface. A null response is
 * tolerated and yields status Unknown, no card info and a null payment number.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Dto;

public sealed class TransactionResultDto : ITransactionResult
{
    private readonly CardOperationDecomposedResponse _terminalResponse;
    private readonly IOptional<CreditCardInfo> _creditCardInfo;
    
    public TransactionResultDto(
        CardOperationDecomposedResponse terminalResponse, decimal collectedAmount = 0)
    {
        _terminalResponse = terminalResponse;
        // Only the issuer name is known here, so card info gets an empty last-digits string. It is
        // None when the name is blank or the response is null.
        _creditCardInfo = string.IsNullOrWhiteSpace(_terminalResponse?.CardIssuerName ?? string.Empty)
            ? new None<CreditCardInfo>()
            : new Some<CreditCardInfo>(new CreditCardInfo(_terminalResponse?.CardIssuerName, string.Empty));

        // The amount is not read from the response; callers pass it in, and it defaults to 0.
        CollectedAmount = collectedAmount;
    }

    public string RetrevialReferenceNumber => _terminalResponse?.RetrevialReferenceNumber;

    public decimal CollectedAmount { get; }

    public TransactionStatusOut TransactionStatusOut => 
        _terminalResponse?.ResponseCode.MapToTransactionStatus() ?? TransactionStatusOut.Unknown;

    public string GetPaymentNumber()
    {
        return RetrevialReferenceNumber;
    }

    public bool VerifyIsSuccess()
    {
        return TransactionStatusOut == TransactionStatusOut.Authorised;
    }

    public IOptional<CreditCardInfo> CreditCardInfo => _creditCardInfo;
    public TerminalReceipt TerminalReceipt { get; }

}
