/*
 * A FiscalWire command that renders itself to text through Build.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;

public interface ICommand
{
    string Build();
}
