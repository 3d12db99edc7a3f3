/*
 * Builds a TransactionReadDataOutcome from an end-of-transaction reply. After the header come the
 * transaction type, the result code, the transaction number and a details token, which a parser
 * from the injected factory decodes.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Transaction;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses;

public sealed class EndTransactionResponse : ResponseBase<TransactionReadDataOutcome>
{
    /// <summary>
    /// Token positions after the two-token header: type 2, result code 3, number 4, details 5.
    /// </summary>
    private enum ResponseLayout {
        TransactionTypeId = 2,
        TransactionResultCode,
        TransactionNumber,
        TransactionDetails
    }
    
    private readonly Token[] _parsedTokens;
    private readonly ITransactionDetailsParserFactory _factory;

    public EndTransactionResponse(Token[] parsedTokens, ITransactionDetailsParserFactory factory) : base(parsedTokens)
    {
        _parsedTokens = parsedTokens;
        _factory = factory;
    }

    public override TransactionReadDataOutcome CreateOutcome()
    {
        // Error replies stop here, so the details token is neither parsed nor required.
        if (_responseCode != ResponseCode.Success)
        {
            return new TransactionReadDataOutcome(_function, _responseCode);
        }

        // A new parser is taken from the factory for each call.
        var details = _factory.Create().Parse(_parsedTokens[ResponseLayout.TransactionDetails.ToInt()].Value);
        // The success flag of TryGetLong is ignored, so a number that does not parse still yields
        // whatever value TryGetLong assigns to its out parameter.
        _parsedTokens[ResponseLayout.TransactionNumber.ToInt()].TryGetLong(out var transactionNumber);

        return new TransactionReadDataOutcome(
            _function, _responseCode,
            _parsedTokens[ResponseLayout.TransactionTypeId.ToInt()].GetEnum<TransactionTypeId>(),
            _parsedTokens[ResponseLayout.TransactionResultCode.ToInt()].GetEnum<TransactionResultCode>(),
            transactionNumber,
            details
        );
    }
}
