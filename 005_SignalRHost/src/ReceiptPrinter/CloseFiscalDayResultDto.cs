/*
 * Builds a day-close result by copying the status, validation, identity and print-time values from
 * an existing report result and adding one boolean flag that the caller supplies.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace SignalRHost.ReceiptPrinter;

public class CloseFiscalDayResultDto : ReportResultDto
{
    public CloseFiscalDayResultDto(ReportResultDto data, Boolean elavonPackageSent)
    {
        ErrorOccurred = data.ErrorOccurred;
        OtherOperationInProgress = data.OtherOperationInProgress;
        Validation = data.Validation;
        PrinterStatus = data.PrinterStatus;
        DeviceIdentity = data.DeviceIdentity;
        PrintTime = data.PrintTime;
        ElavonPackageSent = elavonPackageSent;
    }
    
    public Boolean ElavonPackageSent { get; private set; }
}
