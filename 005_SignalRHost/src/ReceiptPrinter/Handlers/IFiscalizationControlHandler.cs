/*
 * Registers fiscalization control requests and handles print failure requests; the printer
 * argument is optional and defaults to null.
 */
using DeviceIntegrator.Devices.ReceiptPrinter;

namespace SignalRHost.ReceiptPrinter.Handlers;

public interface IFiscalizationControlHandler
{
    FiscalizationControlResponse Register(FiscalizationControlRequest input);
    void Handle(ProcessPrintFailedRequest input, IReceiptPrinter printer = null);
}
