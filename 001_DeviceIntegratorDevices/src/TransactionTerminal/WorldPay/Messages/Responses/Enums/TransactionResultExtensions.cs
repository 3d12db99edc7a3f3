/*
 * Maps the terminal's detailed TransactionResult codes onto the coarser TransactionStatusOut
 * categories. Approvals and completed pre-sales become Authorised. Declines, card mismatches and
 * invalid-operation results become NotAuthorised. Cancellations, aborts and captured cards become
 * Cancelled, and two further codes become Unknown.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses.Enums;

public static class TransactionResultExtensions
{
    public static TransactionStatusOut ToTransactionStatusOut(this TransactionResult result)
    {
        // Any code not listed, StatusNotBusy among them, falls through to UnableToAuthorise. A new
        // enum value added without its own branch is classified the same way.
        return result switch
        {
            //authorised
            TransactionResult.ApprovedOnline or
            TransactionResult.ApprovedOffline or
            TransactionResult.ApprovedManual or
            TransactionResult.PreSalesCompleted
                => TransactionStatusOut.Authorised,

            //not authorised
            TransactionResult.DeclinedOnline or
            TransactionResult.DeclinedOffline or
            TransactionResult.PreSalesRejected or
            TransactionResult.CardNumberNotMatched or
            TransactionResult.ExpiryDateNotMatched or
            TransactionResult.TransactionNotValidForRequestedOperation or
            TransactionResult.CardNotAccepted or
            TransactionResult.PreValidCard
                => TransactionStatusOut.NotAuthorised,

            //cancelled
            TransactionResult.Cancelled or
            TransactionResult.CaptureCardDeclinedOnline or
            TransactionResult.TransactionAborted
                => TransactionStatusOut.Cancelled,

            //unknown
            TransactionResult.TransactionPerformed1 or
            TransactionResult.InvalidTransactionState
                => TransactionStatusOut.Unknown,

            //unable to authorize
            _ => TransactionStatusOut.UnableToAuthorise
        };
    }
}
