/*
 * Holds the process names for the FiscalWire executable: the standard name and a win10 variant.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.Connection;

public static class FiscalWireProcessNames
{
    public const string FISCAL_WIRE_PROCESS_NAME = "fiscalwire";
    public const string FISCAL_WIRE_WIN10_PROCESS_NAME = "fiscalwire_win10";
}
