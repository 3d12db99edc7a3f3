namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn;

using DeviceIntegrator.Devices.TransactionTerminal.Refunds;

/// <summary>
/// Sales come through ITransactionExecutor; the Kasikorn terminal also settles and refunds.
/// </summary>
public interface IKasikornTransactionExecutor : ITransactionExecutor, ISelfSettlement
{
    RefundType SupportedRefunds { get; }

    ITransactionResult Refund(RefundRequest request);
}
