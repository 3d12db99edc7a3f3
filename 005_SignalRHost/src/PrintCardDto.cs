/*
 * Flat data for printing a member card: club contact details, the member's personal and plan data,
 * contract dates and the card number. Most fields are strings and the optional dates are nullable,
 * while the user id and the two user flags are value types that read 0 or false when not assigned.
 */
using System;

namespace SignalRHost
{
    public class PrintCardDto
    {
        public string ClubName { get; set; }
        public string ClubShortName { get; set; }
        public string ClubStreet { get; set; }
        public string ClubSecondAddressLine { get; set; }
        public string ClubPostalCode { get; set; }
        public string ClubCity { get; set; }
        public string ClubCountry { get; set; }
        public string ClubPhone { get; set; }
        public string ClubWebsiteUrl { get; set; }
        public string ClubEmail { get; set; }
        public string ClubType { get; set; }

        public long UserId { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserNumber { get; set; }
        public DateTime? UserBirthDate { get; set; }
        public string UserEmail { get; set; }
        public string UserPhone { get; set; }
        public string UserStreet { get; set; }
        public string UserSecondAddressLine { get; set; }
        public string UserPostalCode { get; set; }
        public string UserCity { get; set; }
        public string UserCountry { get; set; }
        public string UserSex { get; set; }
        public string UserMembershipName { get; set; }
        public string UserPaymentPlanName { get; set; }
        /// <summary>
        /// Raw image bytes, null unless assigned.
        /// </summary>
        public byte[] UserImage { get; set; }
        public DateTime? UserSignUpDate { get; set; }
        public bool UserIsCorporate { get; set; }
        public bool UserHasTowel { get; set; }

        /// <summary>
        /// Three contract dates, each null when not set.
        /// </summary>
        public DateTime? ContractStartDate { get; set; }
        public DateTime? ContractSignUpDate { get; set; }
        public DateTime? ContractEndDate { get; set; }

        public string CardNumber { get; set; }
    }
}
