/*
 * Turns sale, settle and refund commands into raw byte frames, one method per command kind.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Command;

namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames
{
    public interface IFrameBuilder
    {
        byte[] BuildSaleFrame(SaleCommand command);
        byte[] BuildSettleFrame(SettleCommand command);
        byte[] BuildRefundFrame(RefundCommand command);
    }
}
