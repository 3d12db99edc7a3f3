/*
 * Transaction outcome codes 0 to 9. Only 0 is named as accepted, while 1 to 9 name refusal,
 * connection, PIN, card, funds, user and timeout failures.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums
{
    public enum TransactionResultCode
    {
        TransactionAccepted = 0,
        TransactionRefused = 1,
        NoConnection = 2,
        WrongPIN = 3,
        CardNotSupported = 4,
        NoSufficientFunds = 5,
        CardNotValid = 6,
        TransactionInterruptedByUser = 7,
        TimeoutExceeded = 8,
        Rejected = 9
    }
}
