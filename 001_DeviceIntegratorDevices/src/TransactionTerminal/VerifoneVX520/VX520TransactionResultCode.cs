/*
 * VX520 transaction outcome codes.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520;

public enum VX520TransactionResultCode
{
    /// <summary>
    /// OK is 0, and each failure reason takes a consecutive value from 1 to 10.
    /// </summary>
    OK = 0,
    NotOk = 1,
    CurrencyWrong = 2,
    ProductInfoWrong = 3,
    PriceRateCheckFailed = 4,
    TotalAmountNotEqualToSumSubtotals = 5,
    SyntaxErrorTransactionFailed = 6,
    AmountNotAllowed = 7,
    AmountTooHigh = 8,
    InvalidMessageVersionNumber = 9,
    TerminalBusy = 10
}
