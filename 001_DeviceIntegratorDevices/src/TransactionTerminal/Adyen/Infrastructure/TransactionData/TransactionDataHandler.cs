/*
 * Holds the terminal and user details that outgoing messages are given. Serial number, device
 * model and station context are read once in the constructor. User number and id are set for each
 * transaction through the Set overloads.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.TransactionData;

[Dependency]
public class TransactionDataHandler : ITransactionDataHandler
{
    public TransactionDataHandler(IAdyenSettings settings, IStationContextProvider stationContextProvider)
    {
        TerminalSerialNumber = settings.SerialNumber;
        DeviceModel = settings.DeviceModel;
        StationContext = stationContextProvider.Get();
    }

    public void Set(TransactionDto transactionDto)
    {
        // This overload leaves UserId at whatever an earlier refund set.
        UserNumber = transactionDto.UserNumber.Value;
    }

    public void Set(RefundRequest request)
    {
        UserNumber = request.UserNumber;
        UserId = request.UserId;
    }

    public string UserNumber { get; private set;}
    public long UserId { get; private set; }
    public string TerminalSerialNumber { get; }
    public string DeviceModel { get; }
    public StationContext StationContext { get; }
}
