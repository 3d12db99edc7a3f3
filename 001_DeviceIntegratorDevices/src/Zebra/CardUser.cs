/*
 * Holds the member data printed on a card. ZebraPrinter binds it as the CardUser data source of
 * the report and fills in Image and Barcode itself when they are null or empty, writing both back
 * into this object.
 */
using System;

namespace DeviceIntegrator.Devices.Zebra
{
    public class CardUser
    {
        public long Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string UserNumber { get; set; }
        public DateTime? BirthDate { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Street { get; set; }
        public string SecondAddressLine { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Sex { get; set; }
        public string MembershipName { get; set; }
        public string PaymentPlanName { get; set; }
        /// <summary>
        /// Photo bytes; when empty, ZebraPrinter decodes one from the avatar provider, keyed by Id.
        /// </summary>
        public byte[] Image { get; set; }
        public DateTime? SignUpDate { get; set; }
        public bool IsCorporate { get; set; }
        /// <summary>
        /// PNG barcode bytes, generated from UserNumber when empty and left null if generation
        /// fails.
        /// </summary>
        public byte[] Barcode { get; set; }
        public bool HasTowel { get; set; }
        public DateTime? ContractStartDate { get; set; }
        public DateTime? ContractSignUpDate { get; set; }
        public DateTime? ContractEndDate { get; set; }
        public string CardNumber { get; set; }
    }
}
