/*
 * Picks the ESC/POS Printer to use, given a configured printer name.
 */
using ESC_POS_USB_NET.Printer;

namespace DeviceIntegrator.Devices.TransactionTerminal.Printing.NewPrinting;

public interface IPrinterSelector
{
    Printer Current(string settingsPrinterName);
}
