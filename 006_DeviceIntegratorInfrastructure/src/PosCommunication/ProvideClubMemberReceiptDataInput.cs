#nullable enable

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Input parameters for the club member receipt data request.
    /// </summary>
    public sealed class ProvideClubMemberReceiptDataInput
    {
        /// <summary>
        /// Sent as userNumber, together with language.
        /// </summary>
        public string? UserNumber { get; set; }

        public string? Language { get; set; }
    }
}
