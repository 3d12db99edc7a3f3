/*
 * Runs the Worldpay daily settlement; it returns nothing.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.ActionsHanlders;

public interface IWorldpayDailySettlementHandler
{
    void Handle();
}
