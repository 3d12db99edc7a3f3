/*
 * Lists the hardware device kinds with explicit numeric values in steps of 100, leaving 800 and
 * 1500 unused; LoggingManager turns a kind's name into a log file scope.
 */
namespace Quaratro.Common.Devices
{
    public enum DeviceKind
    {
        BarcodeComReader = 0,
        CardReader = 100,
        CashDrawer = 200,
        SignatureReader = 300,
        ReceiptPrinter = 400,
        DocumentScanner = 500,
        CardPrinter = 600,
        TransactionTerminal = 700,
        AccessServer = 900,
        TicketPrinter = 1000,
        BenefitCardReader = 1100,
        NonFiscalReceiptPrinter = 1200,
        CardSupplier = 1300,
        Backlight = 1400,
        LockerManager = 1600,
        FiscalizationControl = 1700,
        FingerprintReader = 1800,
    }
}
