/*
 * Runs a Stripe transaction from a TransactionDto and cancels a pending one.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Stripe;

public interface IStripeTransactionHandler
{
    StripeTransactionResult ExecuteTransaction(TransactionDto dto);

    bool CancelPendingTransaction();
}
