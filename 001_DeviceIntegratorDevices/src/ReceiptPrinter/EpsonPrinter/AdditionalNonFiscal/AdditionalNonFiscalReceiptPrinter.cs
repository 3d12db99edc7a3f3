/*
 * Implements a non-fiscal receipt printer that hands every print, identity and cash-drawer call to
 * an Epson printer provider, always with printer index 0 and false for the remaining flag
 * arguments. Each print method first calls CheckPrinter. CheckPrinter fills in the provider's
 * printer name if it is empty and resets its copy count to 1. PrintReceipt then replaces that
 * count with the configured number of copies, and PrintRefund goes through PrintReceipt.
 * Initialize and Dispose do no work, and TryRepairReceipt only echoes the transaction id back.
 */
using System.Linq;
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.Wrappers;
using System;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.AdditionalNonFiscal
{
    [Device(DeviceKind.NonFiscalReceiptPrinter,
        "AdditionalNonFiscalReceiptPrinter", "Additional non-fiscal receipt printer",
        typeof(IAdditionalNonFiscalReceiptPrinterSettings))]
    public class AdditionalNonFiscalReceiptPrinter : IAdditionalNonFiscalReceiptPrinter, IPrintableRefund
    {
        /// <summary>
        /// The provider carries state that this class changes before each print: ReceiptPrinterName
        /// and NumberOfCopies.
        /// </summary>
        private readonly IEpsonPrinterProvider _receiptPrinterProvider;
        private readonly ISystemPrinterProvider _systemPrinterProvider;
        private readonly IAdditionalNonFiscalReceiptPrinterSettings _settings;

        public AdditionalNonFiscalReceiptPrinter(IEpsonPrinterProvider receiptPrinterProvider, ISystemPrinterProvider systemPrinterProvider,
            IAdditionalNonFiscalReceiptPrinterSettings settings)
        {
            _receiptPrinterProvider = receiptPrinterProvider;
            _systemPrinterProvider = systemPrinterProvider;
            _settings = settings;
        }
        

        public bool CanPrintCopy => true;

        public string GetDeviceIdentity()
        {
            return _receiptPrinterProvider.GetDeviceIdentity(0);
        }

        public bool GetIsFiscalized()
        {
            return _receiptPrinterProvider.GetIsFiscalized(0);
        }

        public bool OpenCashDrawer()
        {
            return _receiptPrinterProvider.OpenCashDrawer(0, false);
        }

        public ReportResultDto PrintCashDeposit(ReportDto report)
        {
            CheckPrinter();
            return _receiptPrinterProvider.PrintCashDeposit(0, report, false);
        }

        public ReportResultDto PrintCashState(ReportDto report)
        {
            CheckPrinter();
            return _receiptPrinterProvider.PrintCashState(0, report, false);
        }

        public ReportResultDto PrintCashWithdraw(ReportDto report)
        {
            CheckPrinter();
            return _receiptPrinterProvider.PrintCashWithdraw(0, report, false);
        }

        public ReportResultDto PrintDayReport(ReportDto report)
        {
            CheckPrinter();
            return _receiptPrinterProvider.PrintDayReport(0, report, false);
        }

        public ReceiptResultDto PrintReceipt(PrintReceiptDto printReceipt)
        {
            CheckPrinter();
            var copies = _settings.NumberOfCopies;
            // The configured count is set after CheckPrinter on purpose. CheckPrinter forces the
            // count to 1, so setting it earlier would be overwritten and only one copy would
            // print.
            _receiptPrinterProvider.NumberOfCopies = copies;
            return _receiptPrinterProvider.PrintReceipt(0, printReceipt, false, false);
        }

        public ReportResultDto PrintShiftReport(ReportDto report)
        {
            CheckPrinter();
            return _receiptPrinterProvider.PrintShiftReport(0, report, false);
        }

        public ReportResultDto PrintUserConfirmation(ReportDto report)
        {
            CheckPrinter();
            return _receiptPrinterProvider.PrintUserConfirmation(0, report, false);
        }


        /// <summary>
        /// The response carries only the request's TransactionId, with no other result fields set.
        /// </summary>
        public RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto dto)
        {
            //brak obstugi
            return new RepairReceiptResponseDto() { TransactionId = dto.TransactionId };
        }

        public void Dispose()
        {
        }

        public bool Initialize()
        {
            return true;
        }

        /// <summary>
        /// The printer name is chosen once and then reused. If ChosePrinter returns null or blank,
        /// the next print tries again. Resetting copies to 1 keeps reports at a single copy, even
        /// after an earlier receipt raised the count.
        /// </summary>
        private void CheckPrinter()
        {
            if (string.IsNullOrWhiteSpace(_receiptPrinterProvider.ReceiptPrinterName))
            {
                _receiptPrinterProvider.ReceiptPrinterName = ChosePrinter();
            }

            _receiptPrinterProvider.NumberOfCopies = 1;
        }

        private string ChosePrinter()
        {
            // The first installed printer whose name contains the configured Name wins, using an
            // ordinal, case-sensitive match. For example, Name "Kitchen" matches "Kitchen Printer
            // 2".
            var printerName = _systemPrinterProvider.TryGetAllInstalledPrintersOrDefault()
                .FirstOrDefault(x => x.Contains(_settings.Name));

            if (string.IsNullOrWhiteSpace(printerName))
            {
                // A new PrintFolderPrinterSettings starts out pointing at the default printer, so
                // IsDefaultPrinter and IsValid check that default.
                var settings = new RdlcPrinting.PrintFolderPrinterSettings();

                // If the default printer is not valid, printerName keeps its null or blank value
                // and that value is returned.
                if (settings.IsDefaultPrinter && settings.IsValid)
                {
                    printerName = settings.PrinterName;
                }
            }

            return printerName;
        }

        /// <summary>
        /// A printer status message takes precedence over the plain error code whenever a status
        /// object is present.
        /// </summary>
        public string CreateErrorCodeFromReceiptResult(ReceiptResultDto result)
        {
            if (result.PrinterStatusDto == null)
            {
                return result.ErrorCode;
            }
            else
            {
                return result.PrinterStatusDto.ErrorMessage;
            }
        }


        /// <summary>
        /// A refund prints exactly like a receipt, including the configured number of copies.
        /// </summary>
        public ReceiptResultDto PrintRefund(PrintReceiptDto printRefundReceipt)
        {
            return PrintReceipt(printRefundReceipt);
        }
    }
}
