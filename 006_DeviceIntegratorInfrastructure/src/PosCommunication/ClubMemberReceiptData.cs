/*
 * Holds the member fields that the receipt data provider reads from the ClubMember object of the
 * PosWebApi response; any field absent from the JSON stays null.
 */
#nullable enable

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Club member data printed on a receipt.
    /// </summary>
    public sealed class ClubMemberReceiptData
    {
        public string? MemberNo { get; set; }

        public string? FullName { get; set; }

        public string? Address { get; set; }

        public string? Street { get; set; }

        public string? StreetAdditionalLine { get; set; }

        public string? PostalCode { get; set; }

        public string? City { get; set; }

        public string? PersonalId { get; set; }

        public string? Phone { get; set; }

        public string? Email { get; set; }
    }
}
