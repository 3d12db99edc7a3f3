/*
 * Adyen refunds in two forms, both taking the same RefundRequest and returning an
 * ITransactionResult.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.Services.RefundService;

public interface IRefundService
{
    ITransactionResult DoReferencedRefund(RefundRequest request);
    ITransactionResult DoUnreferencedRefund(RefundRequest request);
}
