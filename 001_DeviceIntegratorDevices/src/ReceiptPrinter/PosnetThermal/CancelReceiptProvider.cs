/*
 * Cancels a receipt left open on a Posnet thermal printer before new work starts. It checks for a
 * printer error, reads the ENQ status, and only when a transaction is flagged writes the "0$e"
 * command, then checks for an error again.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal;

[Dependency]
public class CancelReceiptProvider : ICancelReceiptProvider
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IPosnetErrorHandlingProvider _posnetErrorHandlingProvider;

    public CancelReceiptProvider(IPosnetErrorHandlingProvider posnetErrorHandlingProvider)
    {
        _posnetErrorHandlingProvider = posnetErrorHandlingProvider;
    }
    
    public void CancelPreviousReceipt(ISerialPort serial)
    {
        Logger.Debug("Checking if any receipt should be cancelled.");
        _posnetErrorHandlingProvider.CheckError(serial);
        var statusEnq = ThermalCommandHelper.GetStatusEnq(serial);
        // Bit value 2 of the status flags a transaction in progress; e.g. status 6 (binary 110)
        // has it set, status 4 does not, so nothing is sent.
        var transactionInProgress = (statusEnq & 2) > 0;
        if (!transactionInProgress)
        {
            Logger.Debug("No receipt to cancel");
            return;
        }
        Logger.Debug("Cancelling previous receipt... ");
        ThermalCommandHelper.ReadExisting(serial);
        var bytes = ThermalCommandHelper.CreateCommand("0$e", true);
        serial.Write(bytes);
        Logger.Debug("Checking if recipt cannceled successfully...");
        _posnetErrorHandlingProvider.CheckError(serial);
        Logger.Debug("Receipt cancelled successfully.");
    }
}
