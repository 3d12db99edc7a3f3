/*
 * Worldpay transaction outcome codes.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses.Enums;

public enum TransactionResult
{
    /// <summary>
    /// Only values 1 to 3 are named as approvals, and 4, 5 and 16 as declines.
    /// </summary>
    ApprovedOnline = 1,
    ApprovedOffline = 2,
    ApprovedManual = 3,
    DeclinedOnline = 4,
    DeclinedOffline = 5,
    /// <summary>
    /// Values skip 6 to 8, 11 to 15, 17 and 18, 39 to 41, and 46 to 49.
    /// </summary>
    Cancelled = 9,
    TransactionPerformed1 = 10,
    CaptureCardDeclinedOnline = 16,
    TransactionAborted = 19,
    PreSalesCompleted = 20,
    PreSalesRejected = 21,
    CardNumberNotMatched = 22,
    ExpiryDateNotMatched = 23,
    InvalidTransactionState = 24,
    TransactionNotValidForRequestedOperation = 25,
    InvalidPGTR = 26,
    InvalidMerchant = 27,
    InvalidTerminal = 28,
    MerchantStatusIsNotValid = 29,
    InvalidCardNumber = 30,
    ExpiredCard = 31,
    PreValidCard = 32,
    InvalidIssueNumber = 33,
    InvalidCardExpiryDate = 34,
    InvalidStartDate = 35,
    CardNotAccepted = 36,
    TransactionNotAllowed = 37,
    CashBackNotAllowed = 38,
    /// <summary>
    /// StatusBusy and StatusNotBusy, and PinpadIsNotConnected and PinpadIsConnected, form two pairs
    /// of opposite states at 42 to 45.
    /// </summary>
    StatusBusy = 42,
    StatusNotBusy = 43,
    PinpadIsNotConnected = 44,
    PinpadIsConnected = 45,
    AVSDetailsRequired = 50
}
