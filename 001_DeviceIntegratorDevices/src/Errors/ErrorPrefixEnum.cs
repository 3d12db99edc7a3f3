/*
 * Error source areas numbered 0 to 16 without gaps, one for each device or service kind.
 */
namespace DeviceIntegrator.Devices.Errors
{
    public enum ErrorPrefixEnum
    {
        /// <summary>
        /// The values are explicit, so appending a member keeps the existing numbers unchanged.
        /// </summary>
        TransactionTerminal = 0,
        CardReader = 1,
        SignatureReader = 2,
        DocumentScanner = 3,
        ThermalPrinter = 4,        
        LocalOperations = 5,
        CardPrinter = 6,
        ConfigurationProvider = 7,
        AccessServer = 8,
        BookingTicketPrinter = 9,
        FingerprintScanner = 10,
        CardSupplier = 11,
        Backlight = 12,
        LockerManager = 13,
        FiscalizationControl = 14,
        BarcodeReader = 15,
        SignalR = 16,
    }
}
