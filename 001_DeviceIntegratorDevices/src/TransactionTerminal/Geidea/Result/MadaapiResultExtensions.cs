/*
 * Maps the library call result onto the shared transaction status enum.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Result;

public static class MadaapiResultExtensions
{
    public static TransactionStatusOut ToTransactionStatus(this MadaapiResult result)
    {
        // Card and limit errors become NotAuthorised, the three cancel reasons become Cancelled,
        // and any unlisted value becomes NotProcessed. The provider later folds every status
        // except Authorised and Cancelled into NotAuthorised.
        return result switch
        {
            MadaapiResult.Success => TransactionStatusOut.Authorised,
            MadaapiResult.NoResponseReceived => TransactionStatusOut.TimeoutReached,
            MadaapiResult.NotAbleToOpenPort => TransactionStatusOut.UnableToConnect,
            MadaapiResult.BlockedCard => TransactionStatusOut.NotAuthorised,
            MadaapiResult.CardReadError => TransactionStatusOut.NotAuthorised,
            MadaapiResult.MaximumAmountLimitExceeded => TransactionStatusOut.NotAuthorised,
            MadaapiResult.PinQuit => TransactionStatusOut.Cancelled,
            MadaapiResult.UserCancelledOrTimeout => TransactionStatusOut.Cancelled,
            MadaapiResult.TransactionCancelled => TransactionStatusOut.Cancelled,
            _ => TransactionStatusOut.NotProcessed
        };
    }
}
