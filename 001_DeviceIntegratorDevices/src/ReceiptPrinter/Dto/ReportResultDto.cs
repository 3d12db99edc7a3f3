/*
 * Result of printing a report, with validation, printer status, device identity and print time.
 */
using System;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public class ReportResultDto
    {
        public bool ErrorOccurred { get; set; }
        public bool OtherOperationInProgress { get; set; }
        public ReportValidationDto Validation { get; set; }
        public PrinterStatusDto PrinterStatus { get; set; }
        public string DeviceIdentity { get; set; }
        public DateTime PrintTime { get; set; }

        /// <summary>
        /// Success is simply the absence of ErrorOccurred.
        /// </summary>
        public bool IsSuccess => !this.ErrorOccurred;
    }
}
