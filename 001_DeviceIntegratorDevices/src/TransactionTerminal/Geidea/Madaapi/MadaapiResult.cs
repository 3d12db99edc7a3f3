/*
 * Outcome of a call into the terminal library. Zero is success. Negative values cover library,
 * port, reply and acknowledgement failures, and positive values 1 to 14 cover terminal-side
 * conditions such as card, amount, cancel or paper problems.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi
{
    public enum MadaapiResult
    {
        Success = 0,
        LibraryFailed = -1,
        NoResponseReceived = -2,
        NotAbleToOpenPort = -3,
        AcknowledgementFailed = -4,

        TerminalTmsNotLoaded = 1,
        BlockedCard = 2,
        NoActiveApplicationFound = 3,
        CardReadError = 4,
        InsertCardOnly = 5,
        MaximumAmountLimitExceeded = 6,
        PinQuit = 7,
        UserCancelledOrTimeout = 8,
        CardSchemeNotSupported = 9,
        TerminalBusy = 10,
        PaperOut = 11,
        NonReconcilationRecordFound = 12,
        TransactionCancelled = 13,
        DeSafProcessing = 14
    }
}
