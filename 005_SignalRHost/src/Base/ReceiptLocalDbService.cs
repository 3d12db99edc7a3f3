/*
 * Implements the receipt database contract over two repositories: receipt info rows are read by
 * transaction ID, while print and cash-register results are written as new operation rows. The
 * lookups map the stored row into ReceiptInfoDto or its additional data, and the reprint check
 * throws a device error when a print time is already stored. Both save methods build an operation
 * with status Created, insert it and save at once. Any exception is logged and swallowed, so
 * callers are not told whether the row was stored. TransactionLocalDbService later finds these
 * Created rows through ExValue0, ExValue1 and Kind.
 */
namespace SignalRHost.Base;

using System;
using System.Collections.Generic;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.LocalDB;
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using NLog;

[DependencyAttribute]
public class ReceiptLocalDbService : IReceiptDbService
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IRepository<Operation> _operationRepository;
    private readonly IRepository<ReceiptInfo> _receiptInfoRepository;

    public ReceiptLocalDbService(
        IRepository<Operation> operationRepository,
        IRepository<ReceiptInfo> receiptInfoRepository)
    {
        _operationRepository = operationRepository;
        _receiptInfoRepository = receiptInfoRepository;
    }

    public ReceiptInfoDto GetReceiptInfo(string transationId)
    {
        var receiptInfo = _receiptInfoRepository.Find(x => transationId.Equals(x.TransactionId));
        // Returns null when no row matches, so callers must handle a missing receipt.
        return receiptInfo == null ? null : new ReceiptInfoDto(
            receiptInfo.TransactionId, 
            receiptInfo.ParamNum1, 
            receiptInfo.ParamNum2, 
            receiptInfo.DeviceIdentity, 
            receiptInfo.Status, 
            receiptInfo.PrintRequestTime, 
            receiptInfo.PrintTime, 
            receiptInfo.ConfirmTime);
    }

    public ICollection<KeyValueStruct> GetAdditionalDataByTransactionId(string transactionId)
    {
        var receiptInfo = _receiptInfoRepository.Find(x => transactionId.Equals(x.TransactionId));
        // A missing row gives an empty list instead of null, and so does a null from
        // GetAdditionalData, so callers can enumerate the result directly.
        return receiptInfo?.GetAdditionalData() ?? new List<KeyValueStruct>();
    }

    public void ValidateIfPrintReceiptOperationExistsInLocalDb(string transactionId)
    {
        // Only the PrintTime of the matching row matters; a row without one, or no row at all,
        // passes the check.
        var operation = _receiptInfoRepository.Find(x => x.TransactionId.Equals(transactionId))?.PrintTime;
        // A PrintTime equal to DateTime.MinValue counts as not printed; any later value means the
        // receipt is already printed and the call throws.
        if (operation != null && operation.Value > DateTime.MinValue)
        {
            Logger.Error("ReceiptLocalDbService.ValidateIfPrintReceiptOperationExistsInLocalDb:: The receipt for the transaction's ID has been already printed.");
            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ThermalPrinterErrorCodeEnum.AlreadyPrinted));
        }
    }

    public void SaveNewPrintReceiptOperationInLocalDb(PrintReceiptDto receiptDto, ReceiptResultDto result)
    {
        try
        {
            // ExValue0 holds the receipt number and ExValue1 the transaction ID, the pair that
            // MarkOperationAsProcessedByReceiptNumber matches together with Kind ReceiptPrint; the
            // print time is stored as 24-hour text.
            Operation operation = new Operation
            {
                ExValue0 = result.ReceiptNumber,
                ExValue1 = receiptDto.TransactionId,
                ExValue2 = result.DeviceIdentity,
                ExValue3 = result.PrintTime.ToString("yyyy-MM-dd HH:mm:ss"),
                Status = (short)OperationStatus.Created,
                Kind = (short)OperationKind.ReceiptPrint,
                Created = DateTime.Now
            };
            _operationRepository.Insert(operation);
            _operationRepository.Save();
        }
        catch (Exception e)
        {
            Logger.Error(e, "IReceiptLocalDbService.SaveNewPrintReceiptOperationInLocalDb.");
        }
    }

    public void SaveNewCashRegisterOperationInLocalDb(ReportDto report, ReportResultDto result)
    {
        try
        {
            // The amount goes into ExValue0, where print operations keep the receipt number;
            // MarkOperationAsProcessedForCashRegister ignores ExValue0 and matches only ExValue1
            // and Kind CashRegister.
            var operation = new Operation
            {
                ExValue0 = report.Amount.ToString(),
                ExValue1 = report.TransactionId,
                ExValue2 = result.DeviceIdentity,
                ExValue3 = result.PrintTime.ToString("yyyy-MM-dd HH:mm:ss"),
                Status = (short)OperationStatus.Created,
                Kind = (short)OperationKind.CashRegister,
                Created = DateTime.Now
            };

            _operationRepository.Insert(operation);
            _operationRepository.Save();
        }
        catch (Exception e)
        {
            Logger.Error(e, "IReceiptLocalDbService.SaveNewCashRegisterOperationInLocalDb.");
        }
    }
}
