/*
 * Maps the terminal's response codes onto the shared transaction status enum.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames
{
    public static class ResponseCodeExtensions
    {
        public static TransactionStatusOut MapToTransactionStatus(this ResponseCode responseCode)
        {

            // Several codes share a result: both network-side errors become ConnectionFailure, and
            // the busy, reversal, card-fail and unavailable cases become NotProcessed. Unlisted
            // codes fall to Unknown, unlike MadaapiResultExtensions, which defaults to
            // NotProcessed.
            switch (responseCode)
            {
                case ResponseCode.Approved: return TransactionStatusOut.Authorised;
                // A voice referral is reported as UnableToProcess rather than as a decline.
                case ResponseCode.VoiceReferral: return TransactionStatusOut.UnableToProcess;
                case ResponseCode.Declined: return TransactionStatusOut.NotAuthorised;
                case ResponseCode.DestinationError:
                case ResponseCode.NetworkRequestError: return TransactionStatusOut.ConnectionFailure;
                case ResponseCode.TimeoutError: return TransactionStatusOut.TimeoutReached;
                case ResponseCode.TransactionNotAvailable: return TransactionStatusOut.NotProcessed;
                case ResponseCode.Cancelled: return TransactionStatusOut.Cancelled;
                case ResponseCode.TerminalBusy:
                case ResponseCode.ReversalInProgress:
                case ResponseCode.CardFail:
                case ResponseCode.LineBusy: return TransactionStatusOut.NotProcessed;

                default: return TransactionStatusOut.Unknown;

            }
        }
    }
    
}
