/*
 * Lists the tokenization results; NotProcessed is 0, so an unset value defaults to it.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.SmartlinkPro
{
    public enum TokenizationStatus
    {
        NotProcessed = 0,
        Successful = 1,
        SystemUnavailable= 2,
        InvalidTokenRequestData = 3,
        TokenisationError = 4,
    }
}
