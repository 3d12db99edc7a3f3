/*
 * Writes the progress of one print job into its ReceiptInfo row. The row is set either by
 * CreateReceipt, which inserts and saves a new one, or by SetReceipt with an existing entity. If
 * neither ran, Write looks the row up by transaction id on first use. Each Write sets one property
 * and saves at once through the shared repository.
 */
using Quaratro.Common;
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using System.Linq.Expressions;
using System.Reflection;

namespace DeviceIntegrator.Infrastructure.LocalDB
{
    public class PrintReceiptLogger
    {
        private readonly IRepository<ReceiptInfo> _receiptRepository;
        private readonly ReceiptLoggerDto _receiptLoggerDto;

        private ReceiptInfo _receiptEntry;
        public PrintReceiptLogger(ReceiptLoggerDto receiptLoggerDto, IRepository<ReceiptInfo> receiptRepository)
        {
            _receiptLoggerDto = receiptLoggerDto;
            _receiptRepository = receiptRepository;
        }

        public void CreateReceipt()
        {
            _receiptEntry = new ReceiptInfo
            {
                Status = 0,
                DeviceIdentity = _receiptLoggerDto.DeviceIdentity,
                PrintRequestTime = _receiptLoggerDto.PrintRequestTime,
                TransactionId = _receiptLoggerDto.TransactionId
            };

            // AdditionalData must not be null. When it is empty, the collection property stays
            // null and no extra rows are inserted.
            if (_receiptLoggerDto.AdditionalData.Count > 0)
            {
                _receiptEntry.ReceiptInfoAdditionalData = new List<ReceiptInfoAdditionalData>();
                foreach (var keyValue in _receiptLoggerDto.AdditionalData)
                {
                    _receiptEntry.ReceiptInfoAdditionalData.Add(new ReceiptInfoAdditionalData
                    {
                        Key = keyValue.Key,
                        Value = keyValue.Value,
                    });
                }
            }

            _receiptRepository.Insert(_receiptEntry);
            _receiptRepository.Save();
        }

        public void SetReceipt(ReceiptInfo receipt)
        {
            _receiptEntry = receipt;
        }

        public void Write<T>(Expression<Func<ReceiptInfo, T>> selector, T value)
        {
            // Only a direct property access such as x => x.PrintTime is accepted. Any other
            // selector makes Write return without doing anything.
            if (selector.Body is not MemberExpression { Member: PropertyInfo propertyInfo })
                return;

            if (_receiptEntry == null)
            {
                _receiptEntry = _receiptRepository.Find(x => x.TransactionId == _receiptLoggerDto.TransactionId);
                // If no row is stored for this transaction, the value is dropped silently.
                if (_receiptEntry == null)
                    return;
            }

            propertyInfo.SetValue(_receiptEntry, value);
            ActionRepeater.RepeatOnError(() =>
            {
                _receiptRepository.Save();
            });
        }

    }
}
