/*
 * Defines receipt-related local database access: reading a stored receipt record and its extra
 * key/value data by transaction ID, rejecting a second print, and recording print and
 * cash-register results as operations.
 */
namespace SignalRHost.Base;

using System.Collections.Generic;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure;

public interface IReceiptDbService
{
    ReceiptInfoDto GetReceiptInfo(string transationId);
    ICollection<KeyValueStruct> GetAdditionalDataByTransactionId(string transactionId);
    void ValidateIfPrintReceiptOperationExistsInLocalDb(string transactionId);
    void SaveNewPrintReceiptOperationInLocalDb(PrintReceiptDto receiptDto, ReceiptResultDto result);
    void SaveNewCashRegisterOperationInLocalDb(ReportDto report, ReportResultDto result);
}
