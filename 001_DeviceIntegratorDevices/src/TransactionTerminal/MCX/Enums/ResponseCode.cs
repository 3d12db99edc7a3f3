/*
 * Response codes from the terminal, contiguous from 0 to 12. Zero is success, and every nonzero
 * value names a problem condition.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums
{
    public enum ResponseCode
    {
        Success = 0,
        GenericError = 1,
        UnknownCode = 2,
        WrongArguments = 3,
        SecurityBreach = 4,
        TryAgain = 5,
        IncorrectCashRegisterNumber = 6,
        NotPossibleToCallInCurrentTerminalState = 7,
        RequestedDataNotAvailable = 8,
        NotEnoughMemory = 9,
        ChoiceUnsuccessful = 10,
        LowBattery = 11,
        ErrorState = 12
    }
}
