/*
 * Worldpay request transaction codes, whose numbers are not contiguous.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Request.Enums;

public enum TransactionType
{
    /// <summary>
    /// Values skip 4 to 7, 9 to 11 and others, so members cannot be renumbered by their position.
    /// </summary>
    Sale = 0,
    PreAuth = 1,
    PreSalesCompletion = 2,
    CancelTransaction = 3,
    TaxFreeVoucher = 8,
    SaleWithToken = 12,
    RefundWithToken = 13,
    GetTerritory = 15,
    Returns = 20,
    PrintingDuplicateMerchantReceipt = 22,
    PrintingDuplicateCustomerReceipt = 23,
    CheckPinpadConnection = 24,
    GetTotalNumberOfOfflineStoredTransactions = 25,
    GetSerialNumberOfConnectedPinpad = 26,
    CheckCard = 30,

    /// from doc: Can be used to test if APACS is running and responsive.
    CheckStatus = 34,
    LastTransactionResult = 35,
    XReport = 36,
    ZReport = 37,
    /// <summary>
    /// Values 90, 91 and 99 sit apart from the transaction codes below 40.
    /// </summary>
    HideIpcWindow = 90,
    ShowIpcWindow = 91,
    CloseIpcApplication = 99
}
