namespace SignalRHost
{
    /// <summary>
    /// Parametr do kontynuacji transakcji
    /// </summary>
    public sealed class ContinueWithCustomerConfirmationDto
    {
        /// <summary>
        /// Tells the handler whether to print when the transaction continues after customer
        /// confirmation.
        /// </summary>
        public bool ShouldPrint { set; get; }
    }
}
