/*
 * Reads a FiscalWire response file into a ReceiptPrintedResult wrapped in Result.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.ResponseParsers;

public interface IFiscalWireResponseNrbParser
{
    Result<ReceiptPrintedResult> Parse(string file);
}
