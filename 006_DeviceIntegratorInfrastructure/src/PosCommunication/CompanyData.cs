#nullable enable

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Company data printed on receipts and sent to fiscal printers and payment terminals.
    /// </summary>
    public sealed class CompanyData
    {
        public string? Name { get; set; }

        public string? ClubNumber { get; set; }

        public string? TaxId { get; set; }

        public string? Street { get; set; }

        public string? PostalCode { get; set; }

        public string? City { get; set; }

        public string? State { get; set; }

        public string? Country { get; set; }

        public string? Phone { get; set; }

        public string? IsoCurrencySymbol { get; set; }
    }
}
