/*
 * Client for the terminal API: purchase, refund and two checks each return one MadaapiResponse and
 * take no transport argument, because the resolver picks the wrapper per implementation type.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi
{
    public interface IMadaapiClientWrapper
    {
        MadaapiResponse ExecutePurchase(TransactionDto transactionDto);
        MadaapiResponse ExecuteRefund(RefundRequest transactionDto);
        MadaapiResponse CheckConnection();
        MadaapiResponse CheckStatus();
    }
}
