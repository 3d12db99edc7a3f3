/*
 * Names the log files a log event can be routed to; LoggingManager stores the member name, not its
 * implicit number, as the LogFile property, so members can be reordered without changing the
 * stored text.
 */
namespace Quaratro.Common.Logs
{
    public enum LogFile
    {
        CommunicationEndpoint,
        Cleanup,
        Updater,
        Application,
        LogsMaintenance,
        MagneticCardUtility,
        WacomUtility,
        NotificationHub,
        PosWeb,
        TransactionTerminal,
        HealthCheck,
        Devices,
        AccessServer,
        DocumentScanner,
        /// <summary>
        /// BarcodeComReader device logging maps to this name rather than to its own device kind
        /// name.
        /// </summary>
        BarcodeReader,
        AdditionalNonFiscalReceiptPrinter,
        Backlight,
        TicketPrinter,
        FingerprintReader,
        LockerManager,
        FiscalizationControl,
        CardSupplier,
        BenefitCardReader,
        FingerprintScanner,
        SignatureReader,
        TicketPrinting,
        CardPrinter,
        CardReader,
        ReceiptPrinter,
        DeadInstance,
        ConfigurationsProvider,
        DataProcessing,
        SqliteDatabase,
        TcpIpListener,
        Init,
        General,
        StatusChecking,
        SysProcess,
        Configuration,
        Connection,
        Log,
        PrinterQueue,
    }
}
