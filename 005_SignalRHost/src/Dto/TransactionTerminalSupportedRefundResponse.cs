/*
 * Tells a client which refund kinds the terminal supports, either from two explicit flags or
 * derived from a RefundType value.
 */
namespace SignalRHost.Dto;

using DeviceIntegrator.Devices.TransactionTerminal.Refunds;

public sealed class TransactionTerminalSupportedRefundResponse
{
    public TransactionTerminalSupportedRefundResponse(bool isTransactionRefundSupported, bool isAmountRefundSupported)
    {
        IsTransactionRefundSupported = isTransactionRefundSupported;
        IsAmountRefundSupported = isAmountRefundSupported;
    }

    public TransactionTerminalSupportedRefundResponse(RefundType supportedRefunds)
    {
        // The bitwise AND tests the Transaction bit alone, so a value with Transaction and other
        // bits set still counts as supporting transaction refunds.
        IsTransactionRefundSupported = (supportedRefunds & RefundType.Transaction) == RefundType.Transaction;
        IsAmountRefundSupported = (supportedRefunds | RefundType.Amount) == RefundType.Amount;
    }

    public bool IsTransactionRefundSupported { get; }

    public bool IsAmountRefundSupported { get; }
}
