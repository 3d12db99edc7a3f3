/*
 * Status values 0 to 9, where 0 is OK and each nonzero value names a distinct unavailable,
 * unsupported or invalid case.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum StatusCode
    {
        OK = 0,
        NoData = 1,
        UnsupportedFeature = 2,
        UnsupportedCommand = 3,
        PSPServiceUnavailable = 4,
        TerminalOffline = 5,
        UnsupportedIssuer = 6,
        InvalidCard = 7,
        SingleAppExcludeIssuer = 8,
        RequestNotValid = 9,
    }
}
