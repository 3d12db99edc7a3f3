/*
 * Keeps the local receipt log consistent with printing. CreateLogger hands out a
 * PrintReceiptLogger bound to the transaction's receipt row, reusing one that is not yet marked
 * printed. ValidateReceipts and ValidateConcreteReceipt run the validator on the newest receipt or
 * a named one. When a receipt fails, they pass it with the serial port to the caller's
 * repairAction. On a confirmed repair they mark the row printed and add an Operation record
 * through FinishPrintReceipt. SetReceiptInfoAsNotFinished reopens a receipt.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;

namespace DeviceIntegrator.Infrastructure.LocalDB
{
    [Dependency(LifetimeScope = LifetimeScope.Singleton)]
    public class PrintReceiptDbService : IPrintReceiptDbService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IDataContextFactory _dataContextFactory;
        private readonly IRepository<ReceiptInfo> _receiptRepository;
        private readonly IRepository<Operation> _operationRepository;
        private readonly IEnsureReceiptInfoTableExists _ensureReceiptInfoTableExists;
        private readonly IEnsureReceiptInfoAdditionalDataTableExists _ensureReceiptInfoAdditionalDataTableExists;
        private readonly IReceiptValidator _validator;

        public PrintReceiptDbService(IDataContextFactory dataContextFactory
            , IRepository<ReceiptInfo> receiptRepository
            , IRepository<Operation> operationRepository
            , IEnsureReceiptInfoTableExists ensureReceiptInfoTableExists
            , IEnsureReceiptInfoAdditionalDataTableExists ensureReceiptInfoAdditionalDataTableExists
            , IReceiptValidator validator)
        {
            _dataContextFactory = dataContextFactory;
            _receiptRepository = receiptRepository;
            _operationRepository = operationRepository;
            _ensureReceiptInfoTableExists = ensureReceiptInfoTableExists;
            _ensureReceiptInfoAdditionalDataTableExists = ensureReceiptInfoAdditionalDataTableExists;
            _validator = validator;
        }

        public PrintReceiptLogger CreateLogger(ReceiptLoggerDto receiptLoggerDto)
        {
            var logger = new PrintReceiptLogger(receiptLoggerDto, _receiptRepository);

            // Rows with Status 1 are skipped, so a transaction already printed successfully gets a
            // fresh row from CreateReceipt. An open or failed row is reused, and its existing
            // values are kept.
            var existingReceipt = _receiptRepository.Find(x => x.TransactionId == receiptLoggerDto.TransactionId && x.Status != 1);
            if (existingReceipt == null)
            {
                logger.CreateReceipt();
            }
            else
            {
                logger.SetReceipt(existingReceipt);
            }

            return logger;
        }

        public ReceiptInfo ValidateReceipts(ISerialPort port, Func<ReceiptInfo, ISerialPort, RepairActionResultDto> repairAction)
        {
            var badReceiptValidation = false;
            // The highest Id is the most recently inserted row, and All reads the whole table to
            // find it. MaxBy returns null on an empty table, which LoadRelatedEntities and the
            // check below both tolerate.
            var lastReceipt = _receiptRepository.All().MaxBy(x => x.Id);
            _receiptRepository.LoadRelatedEntities(lastReceipt);

            if (lastReceipt != null && !_validator.CheckIfReceiptPrintedCorrectly(lastReceipt))
            {
                Logger.Error("INVALID RECEIPT ENTRY IN DEVICE INTEGRATOR LOCAL DATABASE! RECEIPT ID: {0}", lastReceipt.Id);


                // The caller decides how to repair. When the result is not confirmed, the row is
                // left unchanged and returned as it was.
                var actionResult = repairAction(lastReceipt, port);
                if (actionResult.Confirmed)
                {
                    lastReceipt.PrintTime = actionResult.PrintTime;
                    lastReceipt.ConfirmTime = DateTime.Now;
                    lastReceipt.DeviceIdentity = actionResult.PrinterSerialNumber;
                    lastReceipt.ParamNum2 = actionResult.Param2;
                    // Status 1 marks the row printed, so CreateLogger will no longer reuse it for
                    // this transaction.
                    lastReceipt.Status = 1;
                    _receiptRepository.Save();

                    badReceiptValidation = true;
                }

            }

            if (badReceiptValidation)
            {
                // The Operation is recorded only after a confirmed repair has been saved, so its
                // fields carry the repaired values.
                FinishPrintReceipt(lastReceipt);
            }

            return lastReceipt;
        }

        public ReceiptInfo ValidateConcreteReceipt(string paymentId, ISerialPort port, Func<ReceiptInfo, ISerialPort, RepairActionResultDto> repairAction)
        {
            var badReceiptValidation = false;
            // Matches the first row with this transaction id whatever its status. Find has already
            // loaded its related collections.
            var receipt = _receiptRepository.Find(x => x.TransactionId == paymentId);

            if (receipt != null && !_validator.CheckIfReceiptPrintedCorrectly(receipt))
            {
                Logger.Error("INVALID RECEIPT ENTRY IN DEVICE INTEGRATOR LOCAL DATABASE! RECEIPT ID: {0}", receipt.Id);

                var actionResult = repairAction(receipt, port);
                if (actionResult.Confirmed)
                {
                    receipt.PrintTime = actionResult.PrintTime;
                    receipt.ConfirmTime = DateTime.Now;
                    receipt.DeviceIdentity = actionResult.PrinterSerialNumber;
                    receipt.ParamNum2 = actionResult.Param2;
                    receipt.Status = 1;
                    _receiptRepository.Save();

                    badReceiptValidation = true;
                }
            }

            if (badReceiptValidation)
            {
                FinishPrintReceipt(receipt);
            }

            return receipt;
        }

        public ReceiptInfo SetReceiptInfoAsNotFinished(string paymentId)
        {
            var receipt = _receiptRepository.Find(x => x.TransactionId == paymentId);
            if (receipt == null)
            {
                return null;
            }

            // With ParamNum2 cleared, a receipt that has a PrintTime fails the validator. The next
            // ValidateConcreteReceipt for this payment then hands it to the repair action again.
            receipt.ParamNum2 = null;
            receipt.Status = 0;
            _receiptRepository.Save();

            return receipt;
        }

        private void FinishPrintReceipt(ReceiptInfo? receiptInto)
        {
            if (receiptInto == null)
            {
                return;
            }
            try
            {

                // PrintTime is required here. If it is null, the access throws inside the try and
                // the failure is only logged, while the receipt update stays saved.
                var newOperation = new Operation
                {
                    ExValue0 = receiptInto.ParamNum2,
                    ExValue1 = receiptInto.TransactionId,
                    ExValue2 = receiptInto.DeviceIdentity,
                    ExValue3 = receiptInto.PrintTime!.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                    Status = 1,
                    Kind = 1,
                    Created = DateTime.Now
                };
                _operationRepository.Insert(newOperation);
                _operationRepository.Save();


            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to save receipt printing operation to local database.");
            }

        }
    }
}
