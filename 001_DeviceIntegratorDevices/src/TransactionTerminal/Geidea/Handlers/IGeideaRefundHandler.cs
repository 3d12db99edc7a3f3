/*
 * Runs a refund request over the given implementation type and returns the common transaction
 * result.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers
{
    public interface IGeideaRefundHandler
    {
        ITransactionResult Handle(RefundRequest refundDto, GeideaImplementationType implementationType);
    }
}
