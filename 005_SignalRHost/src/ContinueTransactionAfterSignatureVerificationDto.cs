namespace SignalRHost
{
    /// <summary>
    /// Input to ContinueTransactionAfterSignatureVerification; a null object is rejected with
    /// WrongArgumentsNull.
    /// </summary>
    public class ContinueTransactionAfterSignatureVerificationDto
    {
        /// <summary>
        /// Signature is valid
        /// </summary>
        public bool IsValid { set; get; }
    }
}
