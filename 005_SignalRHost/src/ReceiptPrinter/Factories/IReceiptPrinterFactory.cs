/*
 * Builds receipt printers: the non-fiscal one is wrapped in IOptional, while the fiscal one is
 * returned directly.
 */
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace SignalRHost.ReceiptPrinter.Factories;

public interface IReceiptPrinterFactory
{
    IOptional<IReceiptPrinter> CreateNonFiscalPrinter();

    IReceiptPrinter CreateFiscalPrinter();
}
