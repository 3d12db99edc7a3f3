/*
 * Turns a batch summary reply into a BatchOutcome. On Success the fields come from fixed token
 * positions after the two-token header. On any other response code only the function and code are
 * kept.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses;

public sealed class BatchSummaryReadResponse : ResponseBase<BatchOutcome>
{
    /// <summary>
    /// Positions start at 2 because tokens 0 and 1 hold the header read by the base class. The
    /// members run on by one, so CashierIdentifier is token 12, and a successful reply must carry
    /// at least 13 tokens.
    /// </summary>
    private enum ResponseLayout {
        Amount = 2,
        BatchTransactionCount,
        BatchStatus,
        AcquierIdentifier,
        BatchNumber,
        Date,
        Time,
        TerminalPrintingIndicator,
        TerminalIdentifier,
        ActivationSequenceNumber,
        CashierIdentifier
    }
    
    private readonly Token[] _parsedTokens;
    public BatchSummaryReadResponse(Token[] parsedTokens) : base(parsedTokens)
    {
        _parsedTokens = parsedTokens;
    }

    /// <summary>
    /// Date, Time and TerminalIdentifier are passed on as raw token strings.
    /// TerminalPrintingIndicator is read as an int and every other field as a long. The fields are
    /// read only on Success, so a short error reply does not index past the array.
    /// </summary>
    public override BatchOutcome CreateOutcome()
    {
        return _responseCode == ResponseCode.Success ? 
            new BatchOutcome(_function, _responseCode, 
                _parsedTokens[ResponseLayout.Amount.ToInt()].GetLong(), 
                _parsedTokens[ResponseLayout.BatchTransactionCount.ToInt()].GetLong(), 
                _parsedTokens[ResponseLayout.BatchStatus.ToInt()].GetLong(), 
                _parsedTokens[ResponseLayout.AcquierIdentifier.ToInt()].GetLong(),
                _parsedTokens[ResponseLayout.BatchNumber.ToInt()].GetLong(), 
                _parsedTokens[ResponseLayout.Date.ToInt()].Value, 
                _parsedTokens[ResponseLayout.Time.ToInt()].Value,
                _parsedTokens[ResponseLayout.TerminalPrintingIndicator.ToInt()].GetInt(),
                _parsedTokens[ResponseLayout.TerminalIdentifier.ToInt()].Value,
                _parsedTokens[ResponseLayout.ActivationSequenceNumber.ToInt()].GetLong(),
                _parsedTokens[ResponseLayout.CashierIdentifier.ToInt()].GetLong()
                ) : 
            new BatchOutcome(_function, _responseCode);
    }
}
