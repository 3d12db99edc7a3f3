/*
 * Performs a Worldpay transaction from a TransactionDto and returns an ITransactionResult.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.ActionsHanlders;

public interface IWorldpayTransactionHandler
{
    ITransactionResult Handle(TransactionDto transactionDto);
}
