/*
 * Produces a transaction reference string for Worldpay messages.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages;

public interface ITransactionReferenceGenerator
{
    string Generate();
}
