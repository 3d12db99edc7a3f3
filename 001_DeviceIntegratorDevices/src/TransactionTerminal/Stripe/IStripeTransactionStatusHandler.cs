/*
 * Records and queries a validity flag for each transaction ID, and cancels the status checker.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Stripe;

public interface IStripeTransactionStatusHandler
{
    void SetStatus(string transactionId, bool isValid);
    bool IsValid(string transactionId);
    void CancelStatusChecker();
}
