/*
 * Turns a command sequence into a file and returns a string.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;

    public interface ICommandsFileBuilder
    {
        string CreateFile(IEnumerable<ICommand> commands);
    }
