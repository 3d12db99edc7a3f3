/*
 * Lists the protocol variants for CHD printers; the settings default to CHDLatvia.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Chd
{
    public enum CHDProtocol
    {
        CHDLatvia,
        FPrintBulgaria
    }
}
