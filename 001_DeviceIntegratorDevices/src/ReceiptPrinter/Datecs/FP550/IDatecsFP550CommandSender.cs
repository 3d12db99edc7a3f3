/*
 * Sends a whole command sequence and returns an integer result.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FP550;

public interface IDatecsFP550CommandSender
{
    int SendCommand(IEnumerable<DatecsFP550Command> datecsCommand);
}
