/*
 * Keeps the cash register statistics and the document journal in the store's cached
 * ReceiptPrinterData up to date. Each method changes the object returned by _store.Current and
 * then calls _store.Write to save it. Receipts add payments to the day, shift and total statistics
 * and add item amounts to VAT groups keyed by symbol. Reports take a snapshot of those statistics
 * as a document, and day and shift reports then reset them. Only NextDocumentNumber advances
 * LastDocument.Number; the other writers use GetDocumentNumber.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter
{
    [DependencyAttribute]
    public class ReceiptCashManager : IReceiptCashManager
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IPrinterStore _store;
        private readonly ISaleServiceSettings _saleServiceSettings;
        private readonly IReceiptCashManagerNumberParser _receiptNumberParser;

        public ReceiptCashManager(IPrinterStore store, ISaleServiceSettings saleServiceSettings, IReceiptCashManagerNumberParser receiptNumberParser)
        {
            _store = store;
            _saleServiceSettings = saleServiceSettings;
            _receiptNumberParser = receiptNumberParser;
        }

        /// <summary>
        /// Advances the per-period number and the running total, saves, and returns the new number,
        /// e.g. 41 becomes 42. WriteReceipt later expects a receipt carrying this number unless
        /// custom numbering is on.
        /// </summary>
        public long NextDocumentNumber()
        {
            try
            {
                _store.Current.LastDocument.Number++;
                _store.Current.LastDocument.TotalNumber++;
                _store.Current.LastDocument.Date = DateTime.Now;
                _store.Write();
                return _store.Current.LastDocument.Number;
            }
            catch (global::System.Exception ex)
            {
                Logger.Error(ex, "Failed to get next document number");

                throw;
            }
        }

        /// <summary>
        /// Counts the document in TotalNumber and stamps the date but leaves Number unchanged, and
        /// returns 0 each time, so reports and register transactions are built with document number
        /// 0.
        /// </summary>
        public long GetDocumentNumber()
        {
            try
            {
                _store.Current.LastDocument.TotalNumber++;
                _store.Current.LastDocument.Date = DateTime.Now;
                _store.Write();
                return 0;
            }
            catch (global::System.Exception ex)
            {
                Logger.Error(ex, "Failed to get the document number");

                throw;
            }
        }

        /// <summary>
        /// Combines the day statistics and the total cash into the report and copies the current
        /// VAT groups into it.
        /// </summary>
        public DayReport WriteDayReport(string employeeName, bool clearStore = true)
        {
            var documentNumber = GetDocumentNumber();
            var report = new DayReport(documentNumber,
                                            _store.Current.Total.CashSum.Value,
                                            _store.Current.Day.CashSum.Value,
                                            _store.Current.Day.CardSum.Value,
                                            _store.Current.Day.OtherSum.Value,
                                            _store.Current.Day.Income.Value,
                                            _store.Current.Day.Outcome.Value,
                                            _store.Current.Day.CashSum.Count,
                                            _store.Current.Day.CardSum.Count,
                                            _store.Current.Day.OtherSum.Count,
                                            _store.Current.Day.Income.Count,
                                            _store.Current.Day.Outcome.Count,
                                            employeeName);

            report.VatGroups.AddRange(_store.Current.VatGroups);
            _store.Current.Documents.Add(report);
            // Saved before Clear, so the file Clear archives already contains this report, even
            // though Clear then empties Documents. With clearStore false, the day statistics keep
            // accumulating.
            _store.Write();
            if (clearStore)
            {
                _store.Clear();
            }

            return report;
        }

        public StateReport WriteStateReport(string employeeName)
        {
            long documentNumber = GetDocumentNumber();
            var report = new StateReport(documentNumber,
                                       employeeName);

            // Holds only the day's cash sum; nothing is reset.
            report.Value = _store.Current.Day.CashSum.Value;
            _store.Current.Documents.Add(report);
            _store.Write();

            return report;
        }

        public ShiftReport WriteShiftReport(string employeeName)
        {
            var documentNumber = GetDocumentNumber();
            var report = new ShiftReport(_store.Current.Shift,
                                                      documentNumber,
                                                      _store.Current.Total.CashSum.Value,
                                                      employeeName);
            _store.Current.Documents.Add(report);
            // The report keeps the old Shift object, and later sales go into this fresh one.
            _store.Current.Shift = new ReceiptStat();
            _store.Write();

            return report;
        }

        public CashRegisterTransaction WriteRegisterTransaction(decimal value)
        {
            long documentNumber = GetDocumentNumber();
            var result = new CashRegisterTransaction(documentNumber, value);
            // A positive value is a deposit and is added as income to all three periods; zero or a
            // negative value is a withdrawal.
            if (value > 0)
            {
                _store.Current.Day.AddIncome(value);
                _store.Current.Shift.AddIncome(value);
                _store.Current.Total.AddIncome(value);
            }
            else
            {
                // A withdrawal is capped at the cash held in Total: with 300 in cash and value
                // -500, Min(300, 500) gives 300, so value and result.Value become -300 and an
                // outcome of 300 is recorded.
                result.Value = value = -(Math.Min(_store.Current.Total.CashSum.Value, -value));

                _store.Current.Day.AddOutcome(-value);
                _store.Current.Shift.AddOutcome(-value);
                _store.Current.Total.AddOutcome(-value);
            }

            _store.Current.Documents.Add(result);
            _store.Write();

            return result;
        }

        public ReceiptInfo WriteReceipt(ReceiptInfo receipt)
        {
            try
            {
                var currentReceiptStore = _store.Current;
                ContractValidation.IsNotNull(currentReceiptStore, $@"Current receipt's store is null");

                var receiptNumberInString = _receiptNumberParser.Parse(receipt);
                Logger.Info("Receipt number to save: {0}", receiptNumberInString);

                var isCustomReceiptNumberingActive = _saleServiceSettings.UserReceiptNumberCustomGenerator;

                // TryParse fails on an empty digit string and leaves the out value at 0, so the
                // number check is skipped; with custom numbering the saved receipt number is then
                // 0.
                if (long.TryParse(receiptNumberInString, out var receiptNumberInLongWithoutPrefix))
                {
                    // Without custom numbering, the receipt must carry exactly the number last
                    // returned by NextDocumentNumber.
                    ContractValidation.Validate(
                        () => isCustomReceiptNumberingActive || receiptNumberInLongWithoutPrefix == currentReceiptStore.LastDocument.Number,
                        $@"Received receipt's number is not valid for the current store."
                        );
                }

                AddReceiptPayments(currentReceiptStore, receipt);

                AddReceiptItems(currentReceiptStore, receipt);

                Logger.Info("Save start");
                // With custom numbering the parsed receipt number is stored; otherwise the store's
                // own document number is used.
                currentReceiptStore.LastReceipt.Number = isCustomReceiptNumberingActive
                    ? receiptNumberInLongWithoutPrefix
                    : currentReceiptStore.LastDocument.Number;
                currentReceiptStore.LastReceipt.TotalNumber++;
                currentReceiptStore.LastReceipt.Date = DateTime.Now;
                currentReceiptStore.Documents.Add(receipt);

                // Count tracks the number of receipts in each period, separate from the payment
                // sums.
                currentReceiptStore.Day.Count++;
                currentReceiptStore.Shift.Count++;
                currentReceiptStore.Total.Count++;

                _store.Write();
                Logger.Info("Save end");

                return receipt;
            }
            catch (global::System.Exception ex)
            {
                Logger.Error(ex, "An error occurred during write receipt");
                throw;
            }
        }

        private static void AddReceiptPayments(ReceiptPrinterData currentReceiptStore, ReceiptInfo receipt)
        {
            Logger.Info("Add payment phase");

            foreach (var payment in receipt.Payment)
            {
                // A refund reverses the sign, so a refund payment of 100 subtracts 100 from each
                // period under its payment type.
                var paymentValue = payment.Value * (receipt.IsRefund ? -1 : 1);
                currentReceiptStore.Day.Add(payment.Type, paymentValue);
                currentReceiptStore.Shift.Add(payment.Type, paymentValue);
                currentReceiptStore.Total.Add(payment.Type, paymentValue);
            }
        }

        private static void AddReceiptItems(ReceiptPrinterData currentReceiptStore, ReceiptInfo receipt)
        {
            Logger.Info("Add receipt items phase");

            foreach (var pi in receipt.Items)
            {
                // Groups are matched by symbol only; the first item with a symbol sets the rate of
                // the new group, and later items with that symbol add to it whatever their rate.
                var group = currentReceiptStore.VatGroups.FirstOrDefault(x => x.Symbol == pi.VatSymbol);

                if (group == null)
                {
                    group = new VatGroup(pi.VatRate, pi.VatSymbol);
                    currentReceiptStore.VatGroups.Add(group);
                }

                // Adds the item's netto, brutto and VAT amounts to the group through TaxedMoney's
                // + operator.
                group.Value += new TaxedMoney(pi.TotalNetto, pi.TotalBrutto, pi.TotalVat);
            }
        }
    }
}
