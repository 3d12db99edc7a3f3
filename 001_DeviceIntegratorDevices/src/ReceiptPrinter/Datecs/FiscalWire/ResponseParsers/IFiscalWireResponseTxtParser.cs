/*
 * Reads the text response at the given path into a printer serial number result.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.ResponseParsers;

public interface IFiscalWireResponseTxtParser
{
    Result<PrinterSerialNumber> Parse(string path);
}
