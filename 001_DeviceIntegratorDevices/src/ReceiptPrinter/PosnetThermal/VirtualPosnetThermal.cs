/*
 * Implements the Posnet thermal printer interface without touching any hardware. Each receipt,
 * refund, report and cash-drawer call returns success at once, with Ok statuses and passing
 * validation, and the input is ignored. The only dependency is ITime, which stamps print times.
 * Reports share one result builder. Of the two repair methods, the one-argument form echoes the
 * transaction id, and the port-based form also reports failure.
 */
using System;
using System.Collections.Generic;
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Wrappers;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    [Device(DeviceKind.ReceiptPrinter, "VirtualPosnetThermal", "Virtual Posnet Thermal")]
    public class VirtualPosnetThermal : IPosnetThermalPrinter, IPrintableRefund
    {
        /// <summary>
        /// The only dependency; print times on every result come from it.
        /// </summary>
        private readonly ITime _time;

        public VirtualPosnetThermal(ITime time)
        {
            _time = time;
        }

        /// <summary>
        /// Returns the same instance, so callers asking for the virtual device get this object.
        /// </summary>
        public IPosnetThermalPrinter GetVirtualDevice()
        {
            return this;
        }

        public RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto dto)
        {
            return new RepairReceiptResponseDto
            {
                TransactionId = dto.TransactionId
            };
        }

        public bool CanPrintCopy => true;

        public bool GetIsFiscalized()
        {
            return true;
        }

        public bool Initialize()
        {
            return true;
        }

        public void Dispose()
        {
        }

        public string GetDeviceIdentity()
        {
            // The same text is placed in receipt results and, through CreateReportResult, in
            // report results.
            return "VirtualPosnetThermal";
        }

        /// <summary>
        /// Each call gets a fresh Guid as the transaction id, so results can be told apart; the
        /// receipt number is always "000000". The validation flags are all true and the list is
        /// empty, so ValidationResult.IsValid is true.
        /// </summary>
        public ReceiptResultDto PrintReceipt(PrintReceiptDto printReceipt)
        {
            return new ReceiptResultDto
            {
                DeviceIdentity = "VirtualPosnetThermal",
                IsSuccess = true,
                OtherOperationInProgress = false,
                PrinterStatusDto = new PrinterStatusDto
                {
                    DleStatus = DleStatus.Ok,
                    EnqStatus = EnqStatus.Ok
                },
                PrintTime = GetPrintTime(),
                ReceiptNumber = "000000",
                TransactionId = Guid.NewGuid().ToString(),
                ValidationResult = new ReceiptValidationDto
                {
                    InvalidPositions = new List<string>(),
                    IsEmployeeNameValid = true,
                    IsSystemNumberValid = true,
                    IsTillNameValid = true
                }
            };
        }

        /// <summary>
        /// Unlike the one-argument overload, this one sets IsSuccess to false explicitly; the port,
        /// configuration and openPort arguments are ignored.
        /// </summary>
        public RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto dto, int port, IList<DeviceConfig> deviceConfig, bool openPort = true)
        {
            return new RepairReceiptResponseDto
            {
                IsSuccess = false,
                TransactionId = dto.TransactionId
            };
        }

        public ReportResultDto PrintDayReport(ReportDto report)
        {
            return CreateReportResult();
        }

        public ReportResultDto PrintShiftReport(ReportDto report)
        {
            return CreateReportResult();
        }

        public ReportResultDto PrintUserConfirmation(ReportDto report)
        {
            return CreateReportResult();
        }

        public ReportResultDto PrintCashState(ReportDto report)
        {
            return CreateReportResult();
        }

        public ReportResultDto PrintCashDeposit(ReportDto report)
        {
            return CreateReportResult();
        }

        public ReportResultDto PrintCashWithdraw(ReportDto report)
        {
            return CreateReportResult();
        }

        public bool OpenCashDrawer()
        {
            return true;
        }

        /// <summary>
        /// The arguments are ignored and null is returned.
        /// </summary>
        public object DoAction(params object[] args)
        {
            return null;
        }

        /// <summary>
        /// Used by all six report methods: ErrorOccurred is false, both statuses are Ok and all
        /// four validation fields are Ok.
        /// </summary>
        private ReportResultDto CreateReportResult()
        {
            return new ReportResultDto
            {
                DeviceIdentity = GetDeviceIdentity(),
                PrintTime = GetPrintTime(),
                ErrorOccurred = false,
                OtherOperationInProgress = false,
                PrinterStatus = new PrinterStatusDto { DleStatus = DleStatus.Ok, EnqStatus = EnqStatus.Ok },
                Validation = new ReportValidationDto
                {
                    Amount = DeviceIntegrator.Devices.ReceiptPrinter.Dto.ValidationResult.Ok,
                    Cashier = DeviceIntegrator.Devices.ReceiptPrinter.Dto.ValidationResult.Ok,
                    ShiftName = DeviceIntegrator.Devices.ReceiptPrinter.Dto.ValidationResult.Ok,
                    TillName = DeviceIntegrator.Devices.ReceiptPrinter.Dto.ValidationResult.Ok
                }
            };
        }

        private DateTime GetPrintTime()
        {
            // Because the time comes from the injected ITime rather than the system clock, whoever
            // supplies ITime controls the print times.
            return _time.Now().ToUnspecified();
        }

        public string CreateErrorCodeFromReceiptResult(ReceiptResultDto result)
        {
            // The same rule as the Epson device: a status message takes precedence whenever a
            // status object exists.
            if (result.PrinterStatusDto == null)
            {
                return result.ErrorCode;
            }
            return result.PrinterStatusDto.ErrorMessage;
        }

        public ReceiptResultDto PrintRefund(PrintReceiptDto printRefundReceipt)
        {
            // Refunds return the same successful receipt result as sales.
            return PrintReceipt(printRefundReceipt);
        }
    }
}
