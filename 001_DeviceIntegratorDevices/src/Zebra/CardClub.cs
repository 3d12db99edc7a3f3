/*
 * Holds a club's name, address and contact details as plain settable strings; ZebraPrinter binds
 * an instance as the CardClub data source of the card report.
 */
namespace DeviceIntegrator.Devices.Zebra
{
    public class CardClub
    {
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string Street { get; set; }
        public string SecondAddressLine { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string WebsiteUrl { get; set; }
        public string Email { get; set; }
        public string ClubType { get; set; }
        public string ClubName { get; set; }
    }
}
