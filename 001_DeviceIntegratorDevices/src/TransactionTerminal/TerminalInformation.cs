/*
 * Holds descriptive terminal details as settable strings, with no parsing or validation. MID and
 * TID are stored exactly as given.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public class TerminalInformation
    {
        public string Club { get; set; }
        public string City { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string MID { get; set; }
        public string TID { get; set; }
        public string ApplicationVersion { get; set; }
    }
}
