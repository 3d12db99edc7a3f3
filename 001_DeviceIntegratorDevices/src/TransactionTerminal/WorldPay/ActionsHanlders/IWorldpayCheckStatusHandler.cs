/*
 * Runs a Worldpay status check and returns a bool result.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.ActionsHanlders;

public interface IWorldpayCheckStatusHandler
{
    bool Handle();
}
