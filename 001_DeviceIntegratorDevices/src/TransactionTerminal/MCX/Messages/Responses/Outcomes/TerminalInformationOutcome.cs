/*
 * Holds terminal information from a reply: a joined address line, merchant and terminal
 * identifiers and an application version, on top of the base status outcome's function and return
 * code. The short constructor leaves the four strings null, and the long one stores them as given.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes
{
    public sealed class TerminalInformationOutcome : StatusOutcome
    {
        public string Address { get; private set; }
        public string MerchantIdentifier { get; private set; }
        public string TerminalIdentifier { get; private set; }
        public string ApplicationVersion { get; private set; }

        public TerminalInformationOutcome(FunctionIdentifiers function, ResponseCode returnCode) : base(function, returnCode)
        {
        }

        public TerminalInformationOutcome(FunctionIdentifiers function, ResponseCode returnCode, string address, string merchantIdentifier, string terminalIdentifier, string applicationVersion) : base(function, returnCode)
        {
            Address = address;
            MerchantIdentifier = merchantIdentifier;
            TerminalIdentifier = terminalIdentifier;
            ApplicationVersion = applicationVersion;
        }
    }
}
