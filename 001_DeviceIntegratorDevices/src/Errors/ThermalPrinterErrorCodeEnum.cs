/*
 * Thermal printer error codes: device-specific codes 1 to 15, plus Unknown at 100 and
 * DeviceNotAvailable at 97, which match the ErrorCodeEnum values.
 */
namespace DeviceIntegrator.Devices.Errors;

public enum ThermalPrinterErrorCodeEnum
{
    Unknown = 100,
    DeviceNotAvailable = 97,
    /// <summary>
    /// Printer-specific codes start at 1 and run without gaps.
    /// </summary>
    InvalidTillName = 1,
    InvalidCashier = 2,
    InvalidShiftName = 3,
    InvalidAmount = 4,
    InvalidEnqStatus = 5,
    EndOfPaper = 6,
    PrinterOffline = 7,
    DriverError = 8,
    InvalidSystemNumber = 9,
    InvalidPositions = 10,
    NotProcessed = 11,
    AlreadyPrinted = 12,
    DeviceNotFiscalized = 13,
    ReceiptNotFiscalized = 14,
    PrintCopyNotAvailable = 15
}
