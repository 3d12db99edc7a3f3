/*
 * Two-valued validation outcome: 0 for OK and 1 for failed.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum CardValidation
    {
        ValidationOK = 0,
        ValidationFailed = 1,
    }
}
