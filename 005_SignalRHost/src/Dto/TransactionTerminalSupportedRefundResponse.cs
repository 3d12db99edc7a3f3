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
        IsTransactionRefundSupported = (supportedRefunds | RefundType.TransactionRequired) == RefundType.TransactionRequired;
        IsAmountRefundSupported = (supportedRefunds | RefundType.AmountRequired) == RefundType.AmountRequired;
    }

    public bool IsTransactionRefundSupported { get; }

    public bool IsAmountRefundSupported { get; }
}
