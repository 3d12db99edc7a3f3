/*
 * Terminal transaction states: 0 to 16 are progress steps, and 128 and 255 are error states.
 * Undefined is 256, one past the largest byte value, so it cannot collide with any status that
 * fits in a byte.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums
{
    public enum TransactionStatus
    {
        Idle = 0,
        WaitCard = 1,
        WaitPin = 2,
        WaitEMVApp = 3,
        WaitHost = 4,
        WaitSign = 5,
        WaitTrEnd = 6,
        WaitNoCard = 7,
        WaitBusy = 8,
        InProgress = 9,
        WaitCopy = 10,
        WaitAuthCode = 11,
        WaitAction = 12,
        BatchCompleted = 13,
        DCCCurrency = 14,
        CashBackAmount = 15,
        CheckCardCompleted = 16,

        ErrorState = 128,
        UnknownError = 255,

        Undefined = 256
    }
}
