/*
 * Refund-capable terminal that declares its supported refund kinds, performs refunds and raises
 * status-change events.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Refunds;

public interface IRefundable
{
    event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;
    RefundType SupportedRefunds { get; }
    ITransactionResult Refund(RefundRequest request);
}
