#nullable enable

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Input parameters for the card public data request.
    /// </summary>
    public sealed class ProvideCardPublicDataInput
    {
        /// <summary>
        /// Sent as the paymentKey query parameter.
        /// </summary>
        public string? TransactionId { get; set; }
    }
}
