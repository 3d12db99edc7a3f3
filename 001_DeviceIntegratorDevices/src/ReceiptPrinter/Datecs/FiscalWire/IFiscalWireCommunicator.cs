/*
 * Sends either one FiscalWire command or a batch, and each call returns a print status inside
 * Result.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;

public interface IFiscalWireCommunicator
{
    Result<FiscalWirePrintStatus> SendCommand(ICommand command);

    Result<FiscalWirePrintStatus> SendCommandsBatch(IEnumerable<ICommand> commands);
}
