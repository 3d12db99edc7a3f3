/*
 * Holds read-only user, terminal and station data for the current transaction.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.TransactionData;

public interface ITransactionDataHandler
{
    public string UserNumber { get; }
    public long UserId { get; }
    public string TerminalSerialNumber { get; }
    public string DeviceModel { get; }
    public StationContext StationContext { get; }

    /// <summary>
    /// The two Set overloads fill that data from either a payment or a refund request.
    /// </summary>
    public void Set(TransactionDto transactionDto);
    public void Set(RefundRequest request);
}
