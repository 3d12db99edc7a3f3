/*
 * Drives a Windows-installed receipt printer by handing every receipt, refund, report and
 * cash-drawer call to an IEpsonPrinterProvider. Before each of these calls, if the provider has no
 * printer name yet, ChosePrinter looks for one among the installed printers and stores it on the
 * provider, so it is kept for later calls. Receipt printing also copies the receipt prefix and
 * copy count from the settings onto the provider. Fiscalization, copy support, initialization and
 * repair return fixed answers, and Dispose does nothing.
 */
using System.Linq;
using DeviceIntegrator.Devices.RdlcPrinting;
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter
{
    [Device(DeviceKind.ReceiptPrinter, "EpsonPrinter", "Windows Printer", typeof(IReceiptPrinterSettings), typeof(IEpsonPrinterSettings), typeof(IWindowsPrinterPortugalSettings), typeof(ISaleServiceSettings))]
    public class EpsonPrinter : IEpsonPrinter, IPrintableRefund
    {
        private readonly IEpsonPrinterSettings _epsonPrinterSettings;
        private readonly ISystemPrinterProvider _systemPrinterProvider;
        /// <summary>
        /// The provider holds the state shared between calls: the resolved printer name, and the
        /// receipt prefix and copy count that are written onto it before each receipt.
        /// </summary>
        private readonly IEpsonPrinterProvider _receiptPrinterProvider;

        public EpsonPrinter(IEpsonPrinterProvider receiptPrinterProvider, IEpsonPrinterSettings epsonPrinterSettings, ISystemPrinterProvider systemPrinterProvider)
        {
            _epsonPrinterSettings = epsonPrinterSettings;
            _systemPrinterProvider = systemPrinterProvider;
            _receiptPrinterProvider = receiptPrinterProvider;
        }

        public bool CanPrintCopy => true;

        /// <summary>
        /// Returns true whatever the printer's state.
        /// </summary>
        public bool GetIsFiscalized()
        {
            return true;
        }

        /// <summary>
        /// Unlike the printing methods, this does not resolve the printer name first.
        /// </summary>
        public string GetDeviceIdentity()
        {
            return _receiptPrinterProvider.GetDeviceIdentity(0);
        }

        /// <summary>
        /// Resolves the printer name lazily on first use.
        /// </summary>
        public bool OpenCashDrawer()
        {
            if (string.IsNullOrWhiteSpace(_receiptPrinterProvider.ReceiptPrinterName))
            {
                _receiptPrinterProvider.ReceiptPrinterName = ChosePrinter();
            }

            return _receiptPrinterProvider.OpenCashDrawer(0);
        }

        public ReportResultDto PrintCashDeposit(ReportDto report)
        {
            if (string.IsNullOrWhiteSpace(_receiptPrinterProvider.ReceiptPrinterName))
            {
                _receiptPrinterProvider.ReceiptPrinterName = ChosePrinter();
            }

            return _receiptPrinterProvider.PrintCashDeposit(0, report);
        }

        public ReportResultDto PrintShiftReport(ReportDto report)
        {
            if (string.IsNullOrWhiteSpace(_receiptPrinterProvider.ReceiptPrinterName))
            {
                _receiptPrinterProvider.ReceiptPrinterName = ChosePrinter();
            }

            return _receiptPrinterProvider.PrintShiftReport(0, report);
        }

        public ReportResultDto PrintDayReport(ReportDto report)
        {
            if (string.IsNullOrWhiteSpace(_receiptPrinterProvider.ReceiptPrinterName))
            {
                _receiptPrinterProvider.ReceiptPrinterName = ChosePrinter();
            }

            return _receiptPrinterProvider.PrintDayReport(0, report);
        }

        public ReportResultDto PrintCashState(ReportDto report)
        {
            if (string.IsNullOrWhiteSpace(_receiptPrinterProvider.ReceiptPrinterName))
            {
                _receiptPrinterProvider.ReceiptPrinterName = ChosePrinter();
            }

            return _receiptPrinterProvider.PrintCashState(0, report);
        }

        public ReportResultDto PrintCashWithdraw(ReportDto report)
        {
            if (string.IsNullOrWhiteSpace(_receiptPrinterProvider.ReceiptPrinterName))
            {
                _receiptPrinterProvider.ReceiptPrinterName = ChosePrinter();
            }

            return _receiptPrinterProvider.PrintCashWithdraw(0, report);
        }

        public ReceiptResultDto PrintReceipt(PrintReceiptDto printReceipt)
        {
            if (string.IsNullOrWhiteSpace(_receiptPrinterProvider.ReceiptPrinterName))
            {
                _receiptPrinterProvider.ReceiptPrinterName = ChosePrinter();
            }

            // A copy must name the receipt it copies; an original passes this check whatever
            // receiptNumber holds.
            var isCopy = printReceipt.IsCopy(out string receiptNumber);
            ContractValidation.Validate(() => !isCopy || !string.IsNullOrWhiteSpace(receiptNumber), "Can't print receipt's copy, number is not provided.");

            // These are copied from the settings on every call, just before printing, so the
            // provider prints with the values the settings hold at that moment.
            _receiptPrinterProvider.ReceiptPrefix = _epsonPrinterSettings.ReceiptNumberPrefix;
            _receiptPrinterProvider.NumberOfCopies = _epsonPrinterSettings.NumberOfCopies;

            return _receiptPrinterProvider.PrintReceipt(0, printReceipt);
        }

        public ReceiptResultDto PrintRefund(PrintReceiptDto printRefundReceipt)
        {
            // Refunds go through the same steps as receipts: printer lookup, the copy check and
            // the settings copy.
            return PrintReceipt(printRefundReceipt);
        }

        /// <summary>
        /// No repair is attempted; only the transaction id from the request is echoed back.
        /// </summary>
        public RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto dto)
        {
            return new RepairReceiptResponseDto
            {
                TransactionId = dto.TransactionId
            };
        }

        public ReportResultDto PrintUserConfirmation(ReportDto report)
        {
            if (string.IsNullOrWhiteSpace(_receiptPrinterProvider.ReceiptPrinterName))
            {
                _receiptPrinterProvider.ReceiptPrinterName = ChosePrinter();
            }

            return _receiptPrinterProvider.PrintUserConfirmation(0, report);
        }

        public bool Initialize()
        {
            return true;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Picks the first installed printer whose name contains SelectedWindowsPrinter as a
        /// substring. For example, the setting "Front" matches "Front Desk Receipt". If nothing
        /// matches and the folder settings give no usable name, the result is null or blank, so the
        /// provider's name stays unset and the next operation searches again.
        /// </summary>
        private string ChosePrinter()
        {
            var printerName = _systemPrinterProvider.TryGetAllInstalledPrintersOrDefault()
                .FirstOrDefault(x => x.Contains(_epsonPrinterSettings.SelectedWindowsPrinter));

            if (!string.IsNullOrWhiteSpace(printerName)) return printerName;

            var printerSetting = new PrintFolderPrinterSettings();
            // The folder settings are used only when they are both marked default and valid;
            // otherwise the empty result of the search is returned.
            if (!printerSetting.IsDefaultPrinter || !printerSetting.IsValid) return printerName;

            printerName = printerSetting.PrinterName;

            return printerName;
        }

        /// <summary>
        /// A status message takes precedence when a status object exists, even if that message is
        /// null and ErrorCode is set.
        /// </summary>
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
