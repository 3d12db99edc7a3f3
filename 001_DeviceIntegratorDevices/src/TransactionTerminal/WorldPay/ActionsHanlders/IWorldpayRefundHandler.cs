/*
 * Performs a Worldpay refund from a RefundRequest and returns an ITransactionResult.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.ActionsHanlders;

public interface IWorldpayRefundHandler
{
    ITransactionResult Handle(RefundRequest refundRequest);
}
