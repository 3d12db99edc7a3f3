/*
 * Provides a receipt-printer device that hands fiscal work to a provider and direct commands to an
 * API client, while a connection monitor runs alongside. Initialize must run first: it starts
 * monitoring, caches the printer's reported id and pushes the company sales header; Dispose stops
 * the monitor. Receipt printing passes the cached id on, so each print log records which device
 * handled it. Shift reports and user confirmations get an error result and never reach the
 * printer.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.Connection;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.Properties;
using Quaratro.Common.Devices;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter
{
    [Device(DeviceKind.ReceiptPrinter, "EpsonItalyPrinter", "EPSON Italy Printer", new[]
    {
        typeof(IReceiptPrinterSettings),
        typeof(IEpsonItalyPrinterSettings)
    })]
    public class EpsonItalyPrinter : IEpsonItalyPrinter
    {
        private readonly IEpsonItalyConnectionMonitor _connectionMonitor;
        private readonly IEpsonItalyPrinterProvider _printerProvider;
        private readonly IEpsonItalyApiClient _apiClient;
        private string? _deviceIdentity;
        
        public EpsonItalyPrinter(IEpsonItalyConnectionMonitor connectionMonitor, IEpsonItalyPrinterProvider printerProvider, IEpsonItalyApiClient apiClient)
        {
            _connectionMonitor = connectionMonitor;
            _printerProvider = printerProvider;
            _apiClient = apiClient;
        }

        public void Dispose()
        {
            _connectionMonitor.StopMonitoring();
        }

        public bool Initialize()
        {
            _connectionMonitor.StartMonitoring();
            // The identity is read once here; if GetPrinterState yields null at startup, every
            // later receipt is logged with a null device identity until Initialize runs again.
            _deviceIdentity = GetDeviceIdentity();
            // The result of Initialize reflects only the header configuration; starting the
            // monitor and reading the identity don't affect it.
            return _printerProvider.ConfigurePrinterSalesHeader();
        }

        // Has no setter and no initializer, so it stays false.
        public bool CanPrintCopy { get; }
        
        public bool OpenCashDrawer()
        {
            return _apiClient.OpenCashDrawer();
        }

        public ReportResultDto PrintCashDeposit(ReportDto report)
        {
            // true selects a deposit; PrintCashIo negates the amount for withdrawals.
            return _printerProvider.PrintCashIo(report, true);
        }

        public ReportResultDto PrintCashWithdraw(ReportDto report)
        {
            return _printerProvider.PrintCashIo(report, false);
        }

        public ReportResultDto PrintCashState(ReportDto report)
        {
            return _printerProvider.PrintCashState(report);
        }

        public ReportResultDto PrintDayReport(ReportDto report)
        {
            // The day report is sent as the provider's Z closing report.
            return _printerProvider.CloseDay(report);
        }

        public ReceiptResultDto PrintReceipt(PrintReceiptDto printReceipt)
        {
            return _printerProvider.PrintReceipt(printReceipt, _deviceIdentity);
        }

        public ReportResultDto PrintShiftReport(ReportDto report)
        {
            return new ReportResultDto { ErrorOccurred = true, PrinterStatus = new() { ErrorMessage = "Print shift report not supported" } };
        }

        public ReportResultDto PrintUserConfirmation(ReportDto report)
        {
            return new ReportResultDto { ErrorOccurred = true, PrinterStatus = new() { ErrorMessage = "Print user confirmation not supported" } };
        }

        public RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto dto)
        {
            // No repair is attempted; the response only echoes the transaction id.
            return new RepairReceiptResponseDto { TransactionId = dto.TransactionId };
        }

        public bool GetIsFiscalized() => true;
        public string GetDeviceIdentity() => _apiClient.GetPrinterState()?.Id;
        // Prefers the status message and falls back to the error code; receipts built by the
        // provider leave PrinterStatusDto unset, so they return the API's ErrorCode.
        public string CreateErrorCodeFromReceiptResult(ReceiptResultDto result)
        {
            if (result.PrinterStatusDto == null)
            {
                return result.ErrorCode;
            }

            return result.PrinterStatusDto.ErrorMessage;
        }
    }
}
