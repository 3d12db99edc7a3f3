/*
 * Stores card payment results as operation rows and later moves matching rows from Created to
 * Processed when a payment confirmation arrives. A confirmation runs three lookups in a fixed
 * order, one each for card payments, receipt prints and cash-register operations. These use the
 * payment number, the receipt number and the transaction ID carried in the confirmation. The
 * lookups only change the rows they find, and nothing is stored until the single Save at the end.
 */
namespace SignalRHost.Base;

using System;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.LocalDB;
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using NLog;

[Dependency]
public class TransactionLocalDbService : ITransactionLocalDbService
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IRepository<Operation> _operationRepository;

    public TransactionLocalDbService(IRepository<Operation> operationRepository)
    {
        _operationRepository = operationRepository;
    }

    public void SaveNewOperationIntoLocalDb(TransactionTerminalResponse toReturn, CardPaymentDtoEx cardPaymentDto)
    {
        try
        {
            // ExValue0 keeps the payment number and ExValue1 the transaction ID;
            // MarkOperationAsProcessedByPaymentNumber later searches for this pair.
            var operation = new Operation
            {
                ExValue0 = toReturn.PaymentNumber,
                ExValue1 = cardPaymentDto.TransactionId,
                ExValue2 = toReturn.CollectedAmount.ToString(),
                ExValue3 = toReturn.TransactionStatus.ToString(),
                Status = (short)OperationStatus.Created,
                Kind = (short)OperationKind.CardPayment,
                CreatorId = cardPaymentDto.UserId,
                Created = DateTime.Now
            };

            _operationRepository.Insert(operation);
            _operationRepository.Save();
        }
        catch (Exception e)
        {
            // Errors are logged and swallowed, so after a failed insert the payment has no
            // operation row and the caller is not told.
            Logger.Error(e, e.Message);
        }
    }

    /// <summary>
    /// Each helper returns early when its key is blank, so a confirmation can carry any mix of
    /// numbers; for example, one with only a transaction ID passes the first two steps untouched
    /// and reaches just the cash-register step.
    /// </summary>
    public void MarkOperationAsProceed(ConfirmPaymentDto confirmPaymentDto)
    {
        MarkOperationAsProcessedByPaymentNumber(confirmPaymentDto);
        MarkOperationAsProcessedByReceiptNumber(confirmPaymentDto);
        MarkOperationAsProcessedForCashRegister(confirmPaymentDto);
        _operationRepository.Save();
    }

    private void MarkOperationAsProcessedByPaymentNumber(ConfirmPaymentDto confirmPaymentDto)
    {
        if (string.IsNullOrWhiteSpace(confirmPaymentDto.PaymentNumber))
        {
            return;
        }

        // Find gives back one row, so if several card payments share both values, only that one
        // row is marked.
        var operation = _operationRepository.Find(o => confirmPaymentDto.PaymentNumber.Equals(o.ExValue0)
                                                       && confirmPaymentDto.TransactionId.Equals(o.ExValue1)
                                                       && o.Kind == (short)OperationKind.CardPayment);
        if (operation != null)
        {
            operation.Status = (short)OperationStatus.Processed;
        }
    }

    private void MarkOperationAsProcessedByReceiptNumber(ConfirmPaymentDto confirmPaymentDto)
    {
        if (string.IsNullOrWhiteSpace(confirmPaymentDto.ReceiptNumber))
        {
            return;
        }

        var operation = _operationRepository.Find(o => confirmPaymentDto.ReceiptNumber.Equals(o.ExValue0)
                                                       && confirmPaymentDto.TransactionId.Equals(o.ExValue1)
                                                       && o.Kind == (short)OperationKind.ReceiptPrint);
        if (operation != null)
        {
            operation.Status = (short)OperationStatus.Processed;
        }
    }

    private void MarkOperationAsProcessedForCashRegister
        (ConfirmPaymentDto confirmPaymentDto)
    {
        // Runs only for a confirmation that names a transaction but neither a payment number nor a
        // receipt number, so a card or receipt confirmation never also marks a cash-register row.
        if (string.IsNullOrWhiteSpace(confirmPaymentDto.TransactionId)
            || !string.IsNullOrWhiteSpace(confirmPaymentDto.PaymentNumber)
            || !string.IsNullOrWhiteSpace(confirmPaymentDto.ReceiptNumber))
        {
            return;
        }

        var operation = _operationRepository.Find(o => confirmPaymentDto.TransactionId.Equals(o.ExValue1)
                                                       && o.Kind ==  (short)OperationKind.CashRegister);
        if (operation != null)
        {
            operation.Status = (short)OperationStatus.Processed;
        }
    }
}
