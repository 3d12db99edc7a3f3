/*
 * Card entry modes reported by Worldpay.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses.Enums;

public enum PosEntryMode
{
    XZReportAndTransactionTypeCancel = 0,
    KeyedTransaction = 1,
    StripeTransaction = 2,
    ChipTransaction = 5,
    CashTransaction = 21,
    CardHolderNotPresent = 81,
    /// <summary>
    /// This member is listed out of numeric order: its value of 7 falls between 5 and 21.
    /// </summary>
    ContactlessChipTransaction = 7,
    ContactlessStripeTransaction = 91,
    ContactlessOnDeviceTransaction = 92
}
