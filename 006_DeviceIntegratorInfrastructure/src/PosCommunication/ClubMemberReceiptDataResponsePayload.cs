#nullable enable

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// PosWebApi response schema for the club member receipt data.
    /// </summary>
    public sealed class ClubMemberReceiptDataResponsePayload
    {
        /// <summary>
        /// The JSON property is ClubMember, not Data.
        /// </summary>
        public ClubMemberReceiptData? ClubMember { get; set; }
    }
}
