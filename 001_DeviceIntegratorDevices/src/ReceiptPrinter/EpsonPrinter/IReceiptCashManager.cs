/*
 * Issues document numbers and writes receipts, register transactions and day, state and shift
 * reports, each returning the record it wrote.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter
{
    public interface IReceiptCashManager
    {
        long NextDocumentNumber();
        /// <summary>
        /// clearStore defaults to true when the caller omits it.
        /// </summary>
        DayReport WriteDayReport(string employeName, bool clearStore = true);
        StateReport WriteStateReport(string employeeName);
        ShiftReport WriteShiftReport(string employeeName);
        ReceiptInfo WriteReceipt(ReceiptInfo receipt);
        /// <summary>
        /// Takes only an amount and returns the transaction that was built from it.
        /// </summary>
        CashRegisterTransaction WriteRegisterTransaction(decimal value);
    }
}
