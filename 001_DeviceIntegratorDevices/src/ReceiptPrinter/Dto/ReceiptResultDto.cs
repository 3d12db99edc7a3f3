/*
 * Outcome of a receipt print: success and busy flags, receipt number, device, time, validation and
 * printer status.
 */
using System;
using System.Collections.Generic;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto;
using DeviceIntegrator.Infrastructure;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public class ReceiptResultDto
    {
        public ReceiptResultDto()
        {
            // Starts with an empty list so callers can add entries without a null check.
            this.AdditionalData = new List<KeyValueStruct>();
        }
        
        public bool IsSuccess { get; set; }
        public bool OtherOperationInProgress { get; set; }
        public string ReceiptNumber { get; set; }
        public string DeviceIdentity { get; set; }
        public DateTime PrintTime { get; set; }
        public ReceiptValidationDto ValidationResult { get; set; }
        public PrinterStatusDto PrinterStatusDto { get; set; }
        public string TransactionId { get; set; }
        public string ErrorCode { get; set; }
        public long? UserCompanyId { get; set; }
        public List<KeyValueStruct> AdditionalData { get; set; }
    }
}
